/*
 * Fills the starbase upgrade panel with HP, ammo, radar and cannon counts and the cannon damage
 * buffs for the current level and the next one. The current values come from the starbase's own
 * building type. The next-level values come from the branch picked in Init, so either branch can
 * be previewed. Next-level values are filled in only while the next level is within that branch's
 * max level. The static helpers work out next-level HP and ammo. They build a BuffableInt from the
 * ship config base value, then apply the next level's buffs and the negated current-level buffs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Base.Buildings;
using AstroLords.Player;

namespace AstroLords.Buildings.View
{
    public class UpgradeStarbaseView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _hpCurrentLevelLabel;

        [SerializeField]
        private UILabel _hpNextLevelLabel;

        [SerializeField]
        private UILabel _ammoCurrentLevelLabel;

        [SerializeField]
        private UILabel _ammoNextLevelLabel;

        [SerializeField]
        private UILabel _radarCurrentCountLevelLabel;

        [SerializeField]
        private UILabel _cannonCurrentCountLevelLabel;

        [SerializeField]
        private UILabel _radarNextCountLevelLabel;

        [SerializeField]
        private UILabel _cannonNextCountLevelLabel;

        [SerializeField]
        private UILabel _currentLabel;

        [SerializeField]
        private UILabel _nextLabel;

        [SerializeField]
        private GameObject _cannonDamageFactorBuffPrefab;

        [SerializeField]
        private UIGrid _currCannonsBuffsGrid;

        [SerializeField]
        private UIGrid _nextCannonsBuffsGrid;

        private IReadonlyStarbaseModel _starbase;

        private EntityType _selectedBranch;

        /// <summary>
        /// The base model is looked up on the shown player by the starbase's BaseId. It is used for
        /// the current HP, ammo and cannon buffs.
        /// </summary>
        private AstroLords.Base.IReadonlyBaseModel ShownBase
        {
            get
            { 
                return BaseView2.ShownPlayer.GetBaseModel(_starbase.BaseId);
            }
        }

        public void Init(IReadonlyStarbaseModel starbase, EntityType selectedBranch)
        {
            // A null starbase leaves the view unchanged, keeping whatever was shown before.
            if (starbase == null)
                return;

            // Any branch other than StarbasePremium is treated as the plain Starbase branch, so
            // the config lookups below only ever use these two.
            if (selectedBranch == EntityType.StarbasePremium)
                _selectedBranch = EntityType.StarbasePremium;
            else
                _selectedBranch = EntityType.Starbase;                

            _starbase = starbase;

            SetLevelLabels();
            SetCannonsBuffs();
        }

        private void SetLevelLabels()
        {
            _currentLabel.text = _starbase.Level.ToString();

            // Example: level 5 on a branch whose max level is 5 gives 6 > 5, so the next-level
            // labels are not written here.
            if (_starbase.Level + 1 <= BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch).MaxLevel)
            {
                _nextLabel.text = (_starbase.Level + 1).ToString();
                _cannonNextCountLevelLabel.text = global::Battle.StarbaseBase.GetStarbaseWeaponsCountByLevel(_starbase.Level + 1, _selectedBranch).ToString();
                _radarNextCountLevelLabel.text = global::Battle.StarbaseBase.GetStarbaseRadarCountByLevel(_starbase.Level + 1, _selectedBranch).ToString();
                _hpNextLevelLabel.text = GetNextLevelHp(_starbase, _selectedBranch).ToString();
                _ammoNextLevelLabel.text = GetNextLevelAmmo(_starbase, _selectedBranch).ToString();
            }

            // Current HP and ammo come from StarBaseInfo for the shown base and player, not from
            // the buff calculation used for the next level.
            _hpCurrentLevelLabel.text = AstroLords.Domain.Hangar.Starbase.StarBaseInfo.CalcStarbaseHealthLimit(ShownBase.Id, BaseView2.ShownPlayer.Id).ToString();
            _ammoCurrentLevelLabel.text = AstroLords.Domain.Hangar.Starbase.StarBaseInfo.CalcStarbaseShellsLimit(ShownBase.Id, BaseView2.ShownPlayer.Id).ToString();
            // Current counts use the starbase's actual BuildingType. The next-level counts above
            // use _selectedBranch.
            _cannonCurrentCountLevelLabel.text = global::Battle.StarbaseBase.GetStarbaseWeaponsCountByLevel(_starbase.Level, _starbase.BuildingType).ToString();
            _radarCurrentCountLevelLabel.text = global::Battle.StarbaseBase.GetStarbaseRadarCountByLevel(_starbase.Level, _starbase.BuildingType).ToString();
        }

        private void SetCannonsBuffs()
        {
            // Children are deactivated before Destroy because Destroy only takes effect at the end
            // of the frame. Until then they stay hidden.
            foreach (Transform child in _currCannonsBuffsGrid.transform)
            {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
            foreach (Transform child in _nextCannonsBuffsGrid.transform)
            {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }

            foreach (BuffConfig buffConfig in ShownBase.Starbase.CurrLevelConfig.BuffConfigs())
            {
                // Only DAMAGE_FACTOR buffs that carry a weapon sector index are shown as cannon
                // buffs; all others are skipped.
                if (buffConfig.Name != "DAMAGE_FACTOR"
                    || !buffConfig.MacrosPredicates.Contains(BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX))
                {
                    continue;
                }
                AddBuff(buffConfig, _currCannonsBuffsGrid.gameObject);
            }

            // The next level is read from the selected branch, so it is only read below the
            // branch's max level; at max level the next grid stays empty.
            if (ShownBase.Starbase.Level + 1 <= BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch).MaxLevel)
            foreach (BuffConfig buffConfig in BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch).GetLevelConfig(ShownBase.Starbase.Level + 1).BuffConfigs())
            {
                // The same filter as for the current level, so both grids list comparable
                // per-cannon buffs.
                if (buffConfig.Name != "DAMAGE_FACTOR"
                    || !buffConfig.MacrosPredicates.Contains(BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX))
                {
                    continue;
                }
                AddBuff(buffConfig, _nextCannonsBuffsGrid.gameObject);
            }
            // Both grids are laid out again after their children change.
            _currCannonsBuffsGrid.Reposition();
            _nextCannonsBuffsGrid.Reposition();
        }

        private void AddBuff(BuffConfig buffConfig, GameObject parent)
        {
            // A copy of the prefab is added under the grid and activated.
            GameObject newBuff = NGUITools.AddChild(parent, _cannonDamageFactorBuffPrefab, false);
            newBuff.SetActive(true);

            UISprite icon = newBuff.GetComponentInChildren<UISprite>();
            // The icon name holds the buff's weapon sector index, so index 2 gives "cannon2_icon".
            // It is then sized to pixel-perfect and clamped to 35 by 35.
            icon.spriteName = string.Format("cannon{0}_icon", buffConfig.GetConstantValue(BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX));
            icon.MakePixelPerfect();
            NGUIUtils.ClampSpriteScaleRelatively(icon, 35f, 35f, false);

            newBuff.GetComponentInChildren<UILabel>().text = buffConfig.GetBuffValue;
        }

        public static int GetNextLevelHp(IReadonlyStarbaseModel starbaseModel, EntityType selectedBranch)
        {
            // The base value is the STARBASE ship health from the ships config, buffed under the
            // HEALTH_LIMIT buffable.
            int starbaseInitialHp = Configs.ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].Health;
            return GetBuffableAtNextLevel(starbaseInitialHp, "HEALTH_LIMIT", starbaseModel, selectedBranch);
        }

        public static int GetNextLevelAmmo(IReadonlyStarbaseModel starbaseModel, EntityType selectedBranch)
        {
            // The base value is the STARBASE weapon limit, buffed under the WEAPON_LIMIT buffable.
            int starbaseInitialAmmo = Configs.ConfigController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].WeaponLimit;
            return GetBuffableAtNextLevel(starbaseInitialAmmo, "WEAPON_LIMIT", starbaseModel, selectedBranch);
        }

        private static int GetBuffableAtNextLevel(int initial, string buffableName, IReadonlyStarbaseModel starbaseModel, EntityType selectedBranch)
        {
            long starbaseId = starbaseModel.BaseId;

            // The same id is given as both the base id and the lord id. The lord type is the
            // selected branch, so buffs aimed at that branch's starbase ship apply.
            var result = new BuffableInt(initial, buffableName, BaseView2.ShownPlayer.Id, new PredicatesCollection()
                .AddBaseId(starbaseId)
                .AddLordId(starbaseId)
                .AddLordType(selectedBranch)
                .AddShipType(ShipType.STARBASE));

            var buffsForNextLevel = new List<Buff>();

            // Next-level buffs come from the selected branch at Level + 1 in the NORMAL process,
            // with BASE_ID and LORD_ID both set to the base id.
            foreach (var buffConfig in BaseLogic.BuildingConfig.GetLevelConfigForProcess(selectedBranch, starbaseModel.Level + 1, Assets.Scripts.Datatypes.ProcessType.NORMAL).GetBuffConfigsCopy())
            {
                var dict = new Dictionary<BuffConfig.MacrosPredicate, long>();
                dict.Add(BuffConfig.MacrosPredicate.BASE_ID, starbaseId);
                dict.Add(BuffConfig.MacrosPredicate.LORD_ID, starbaseId);
                var buff = new Buff(buffConfig, dict, null);

                buffsForNextLevel.Add(buff);
            }
            // Current-level buffs come from the actual building type at the current Level and are
            // negated before being added. The custom buffs therefore add up to the next level's
            // buffs minus the current level's buffs. Example: a current +100 and a next +150 give
            // a net +50.
            foreach (var buffConfig in BaseLogic.BuildingConfig.GetLevelConfigForProcess(starbaseModel.BuildingType, starbaseModel.Level, Assets.Scripts.Datatypes.ProcessType.NORMAL).GetBuffConfigsCopy())
            {
                var dict = new Dictionary<BuffConfig.MacrosPredicate, long>();
                dict.Add(BuffConfig.MacrosPredicate.BASE_ID, starbaseId);
                dict.Add(BuffConfig.MacrosPredicate.LORD_ID, starbaseId);
                var buff = new Buff(buffConfig, dict, null);
                buff.Config.Negate();
                buffsForNextLevel.Add(buff);
            }

            result.AddCustomBuffs(buffsForNextLevel);

            // The value is read before Destroy, because the BuffableInt is not used after it is
            // destroyed.
            int resultVal = result.Value;
            result.Destroy();
            return resultVal;
        }
    }
}
