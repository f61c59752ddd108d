/*
 * Concrete ship whose stats are buffable values. Each limit or combat value starts from the ship
 * type's entry in ShipsConfig and is built with a stat key, the player id and predicates on base,
 * lord, lord type and ship type. Construction parses server command data into weapon and preset
 * lists, and InitBuffables must run after _shipType is set because every stat reads its base value
 * and predicates from it. ChangeShipType, SetWeapon and UpdateWeaponPreset notify observers.
 * Minibot counts act as hit points, with display helpers computing damage state, fill ratios and
 * overcharge. SetCustomBuffs switches all ten stats to one shared custom buff list.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.Common;
using Battle;

namespace AstroLords.Domain
{
    public sealed partial class ShipModel : ShipInfo
    {
        public ShipType _shipType = ShipType.SCOUT;
        /// <summary>
        /// Minibots aboard; this can exceed minibotLimit, and the display helpers clamp it or place
        /// it in the band between the limits.
        /// </summary>
        public int _totalMinibotsInShip;
        /// <summary>
        /// Backs minibotLimit: the ship's hit-point cap is expressed in minibots.
        /// </summary>
        private BuffableInt _maxShipHP;
        private BuffableInt _minibotsReservePlusHPCapacity; // forced overcharge by bonus
        private BuffableInt _weaponLimit;
        private BuffableInt _energyLimit;
        private BuffableInt _energyRestoringSpeed;
        private BuffableInt _shield;
        private BuffableFloat _resistance;
        private BuffableFloat _shieldResistance;
        private BuffableInt _ramDamage;
        private BuffableInt _droneLimit;
        /// <summary>
        /// One entry per occupied slot; SetWeapon appends, so list order is not slot order.
        /// </summary>
        public List<ShipWeaponInfo> _weapons;

        /// <summary>
        /// Ids and lord type are kept so ChangeShipType can rebuild every stat with the same
        /// predicates; -1 and None mean unset.
        /// </summary>
        private long _baseId = -1;
        private long _lordId = -1;
        private long _playerId = -1;
        private EntityType _lordType = EntityType.None;
        /// <summary>
        /// Stays null until SetCustomBuffs; Clone does not carry it over.
        /// </summary>
        private List<Buff> _customBuffs = null;
        private List<ShipWeaponInfo> _weaponPreset;

        /// <summary>
        /// Leaves the ids at -1, the type at SCOUT and both weapon lists null.
        /// </summary>
        public ShipModel()
        {
            InitBuffables();
        }

        /// <summary>
        /// Reads shipType and minibotCurrent from data and parses the weapon lists from both
        /// payloads before chaining to the main constructor. It then notifies observers once the
        /// model is complete.
        /// </summary>
        public ShipModel(CommandData data, CommandData weaponPresetData, long baseId, long lordId, long playerId, EntityType lordType) : this(
            (ShipType) data.GetInt("shipType"),
            baseId,
            lordId,
            playerId,
            lordType,
            data.GetInt("minibotCurrent"),
            ParseWeapons(data),
            ParseWeaponPreset(weaponPresetData)
        )
        {
            ParseWeaponPreset(weaponPresetData);
            NotifyObservers();
        }

        /// <summary>
        /// Stores the given lists by reference, without copying. _shipType is assigned before
        /// InitBuffables because every stat looks up its config value and predicate by ship type.
        /// </summary>
        public ShipModel(ShipType shipType, long baseId, long lordId, long playerId, EntityType lordType,
            int minibotCurrent, List<ShipWeaponInfo> weapons, List<ShipWeaponInfo> weaponPreset)
        {
            _totalMinibotsInShip = minibotCurrent;
            _shipType = shipType;
            _weapons = weapons;
            InitBuffables(baseId, lordId, playerId, lordType);
            _weaponPreset = weaponPreset;
        }

        public override ShipType shipType { get { return _shipType; } }

        public override int minibotCurrent { get { return _totalMinibotsInShip; } }

        public override IEnumerable<ShipWeaponInfo> weapons { get { return _weapons; } }
        /// <summary>
        /// Linear scan by slotIndex. An empty slot yields a new placeholder with type None and
        /// quantity 0 that is not added to _weapons, so callers get a usable object instead of
        /// null.
        /// </summary>
        public override ShipWeaponInfo GetWeapon(int slotInd)
        {
            foreach (ShipWeaponInfo weapon in _weapons)
            {
                if (weapon.slotIndex == slotInd)
                {
                    return weapon;
                }
            }
            return new ShipWeaponInfo(EntityType.None, slotInd, 0);
        }

        /// <summary>
        /// An empty slot reports 0 through the placeholder's quantity.
        /// </summary>
        public override int GetWeaponQuantity(int slotInd)
        {
            ShipWeaponInfo weapon = GetWeapon(slotInd);
            return weapon == null ? 0 : weapon.quantity;
        }

        /// <summary>
        /// Drops any entry for the slot, then appends the new one, which keeps one entry per slot.
        /// For an empty slot, GetWeapon returns a placeholder that was never in the list.
        /// </summary>
        public void SetWeapon(int slotInd, EntityType shellType, int quantity)
        {
            ShipWeaponInfo weapon = GetWeapon(slotInd);
            if (weapon != null)
            {
                _weapons.Remove(weapon);
            }
            weapon = new ShipWeaponInfo(shellType, slotInd, quantity);
            _weapons.Add(weapon);
            NotifyObservers();
        }

        /// <summary>
        /// Premium types return at once. Otherwise the first PILOT-category skill whose
        /// DefaultShipType matches supplies the premium type. If nothing matches, an error is
        /// logged and the type stays unchanged.
        /// </summary>
        public void MakePremium()
        {
            if (ShipsConfig.ShipConfig.IsShipPremium(_shipType))
                return;
            
            foreach (var skill in SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT).skillConfigs)
            {
                if (skill.Value.ShipConfig.DefaultShipType == _shipType)
                {
                    _shipType = skill.Value.ShipConfig.PremiumShipType;
                    return;
                }
            }

            UnityEngine.Debug.LogError("Premium ship not found in config");
        }

        /// <summary>
        /// A payload without a weapons key yields an empty list, never null.
        /// </summary>
        private static List<ShipWeaponInfo> ParseWeapons(CommandData data)
        {
            var weapons = new List<ShipWeaponInfo>();
            if (data.ContainsKey("weapons"))
            {
                foreach (CommandData weaponData in data.GetArray("weapons"))
                {
                    weapons.Add(new ShipWeaponInfo(weaponData));
                }
            }
            return weapons;
        }

        /// <summary>
        /// Rebuilds all stats from the new type's config with the stored ids, so limits and values
        /// follow the new hull before observers hear of it.
        /// </summary>
        public void ChangeShipType(ShipType newShipType)
        {
            _shipType = newShipType;
            InitBuffables(_baseId, _lordId, _playerId, _lordType);
            NotifyObservers();
        }

        /// <summary>
        /// Deep-copies both weapon lists through ShipWeaponInfo.Clone and builds the copy with the
        /// main constructor. The copy's stats are therefore rebuilt from config, and its custom
        /// buffs start null.
        /// </summary>
        public ShipModel Clone()
        {
            List<ShipWeaponInfo> weapons = new List<ShipWeaponInfo>();
            foreach (ShipWeaponInfo weapon in _weapons)
            {
                weapons.Add(weapon.Clone());
            }

            List<ShipWeaponInfo> weaponsPreset = new List<ShipWeaponInfo>();
            foreach (ShipWeaponInfo weapon in _weaponPreset)
            {
                weaponsPreset.Add(weapon.Clone());
            }

            return new ShipModel(shipType, _baseId, _lordId, _playerId,
                _lordType, _totalMinibotsInShip, weapons, weaponsPreset);
        }

        /// <summary>
        /// Each stat reads its buffable's Value on every access; nothing is cached in this class.
        /// </summary>
        public override int minibotLimit { get { return _maxShipHP.Value; } }
        public override int minibotOverlimit { get { return _minibotsReservePlusHPCapacity.Value; } }
        public override int weaponLimit { get { return _weaponLimit.Value; } }
        public override int EnergyLimit { get { return _energyLimit.Value; } }
        public override int EnergyRestoringSpeed { get { return _energyRestoringSpeed.Value; } }
        public override int Shield { get { return _shield.Value; } }
        public override float Resistance { get { return _resistance.Value; } }
        public override float ShieldResistance { get { return _shieldResistance.Value; } }
        public override int RamDamage { get { return _ramDamage.Value; } }
        public override int DroneLimit { get { return _droneLimit.Value; } }

        public override long PlayerId { get { return _playerId; } }

        public override long CaptainId { get { return _lordId; } }

        /// <summary>
        /// Looked up on each access: first the player by PlayerId, then that player's general whose
        /// id is CaptainId.
        /// </summary>
        public override LordInfo Owner { get { return PlayerModel.GetPlayer(PlayerId).GetGeneralById(CaptainId, false); } }

        /// <summary>
        /// Three checks in order. A type that always has slot 13 returns true, and a type that
        /// cannot gain it returns false. Otherwise the owner must hold a card that activates it,
        /// and a missing owner returns false.
        /// </summary>
        public override bool HasSlot13 
        { 
            get
            {
                if (ConfigSlot13.ShipHasSlot(shipType))
                    return true;

                if (!ConfigSlot13.ShipHasSlotWithImprove(shipType))
                    return false;

                LordInfo owner = Owner;
                if (owner == null)
                    return false;

                foreach (var card in owner.CardsHolder)
                    if (ConfigSlot13.CardActivates(card.name))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Stores the ids, then builds each of the ten stats by passing CreateOrUpdate the existing
        /// buffable, the ship type's config value, a stat key and the player id. Predicates cover
        /// base, lord, lord type and ship type. The defaults leave every id at -1 and the lord type
        /// None.
        /// </summary>
        private void InitBuffables(
            long baseId = -1,
            long lordId = -1,
            long playerId = -1,
            EntityType lordType = EntityType.None)
        {
            _baseId = baseId;
            _lordId = lordId;
            _playerId = playerId;
            _lordType = lordType;
            _maxShipHP  = BuffableInt.CreateOrUpdate(_maxShipHP, ShipsConfig.Instance.GetShipConfig(_shipType).Health, "HEALTH_LIMIT", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _minibotsReservePlusHPCapacity = BuffableInt.CreateOrUpdate(_minibotsReservePlusHPCapacity, ShipsConfig.Instance.GetShipConfig(_shipType).HealthOverlimit, "HEALTH_OVER_LIMIT", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _weaponLimit = BuffableInt.CreateOrUpdate(_weaponLimit, ShipsConfig.Instance.GetShipConfig(_shipType).WeaponLimit, "WEAPON_LIMIT", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _energyLimit = BuffableInt.CreateOrUpdate(_energyLimit, ShipsConfig.Instance.GetShipConfig(_shipType).Energy, "ENERGY", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _energyRestoringSpeed = BuffableInt.CreateOrUpdate(_energyRestoringSpeed, ShipsConfig.Instance.GetShipConfig(_shipType).EnergyRestoringSpeed, "ENERGY_RESTORING_SPEED", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _shield = BuffableInt.CreateOrUpdate(_shield, ShipsConfig.Instance.GetShipConfig(_shipType).Shield, "SHIELD", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _resistance = BuffableFloat.CreateOrUpdate(_resistance, ShipsConfig.Instance.GetShipConfig(_shipType).Resistance, "RESISTANCE", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _shieldResistance = BuffableFloat.CreateOrUpdate(_shieldResistance, ShipsConfig.Instance.GetShipConfig(_shipType).ShieldResistance, "SHIELD_RESISTANCE", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            // RamDamage takes its base value from the config's Damage entry under the DAMAGE key.
            _ramDamage = BuffableInt.CreateOrUpdate(_ramDamage, ShipsConfig.Instance.GetShipConfig(_shipType).Damage, "DAMAGE", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));

            _droneLimit = BuffableInt.CreateOrUpdate(_droneLimit, ShipsConfig.Instance.GetShipConfig(_shipType).DroneLimit, "DRONE_LIMIT", playerId,
                new PredicatesCollection().AddBaseId(baseId).AddLordId(lordId).AddLordType(lordType).AddShipType(_shipType));
        }

        public override List<Buff> CustomBuffs { get { return _customBuffs; } }

        /// <summary>
        /// Stores the list and gives every stat the same three steps in order: switch to
        /// custom-only buffs, clear earlier custom buffs, then add this list. All ten stats share
        /// this one list object.
        /// </summary>
        public void SetCustomBuffs(List<Buff> buffs)
        {
            _customBuffs = buffs;

            _maxShipHP.SetUseOnlyCustomBuffs(true);
            _minibotsReservePlusHPCapacity.SetUseOnlyCustomBuffs(true);
            _weaponLimit.SetUseOnlyCustomBuffs(true);
            _energyLimit.SetUseOnlyCustomBuffs(true);
            _energyRestoringSpeed.SetUseOnlyCustomBuffs(true);
            _shield.SetUseOnlyCustomBuffs(true);
            _resistance.SetUseOnlyCustomBuffs(true);
            _shieldResistance.SetUseOnlyCustomBuffs(true);
            _ramDamage.SetUseOnlyCustomBuffs(true);
            _droneLimit.SetUseOnlyCustomBuffs(true);

            _maxShipHP.ClearCustomBuffs();
            _minibotsReservePlusHPCapacity.ClearCustomBuffs();
            _weaponLimit.ClearCustomBuffs();
            _energyLimit.ClearCustomBuffs();
            _energyRestoringSpeed.ClearCustomBuffs();
            _shield.ClearCustomBuffs();
            _resistance.ClearCustomBuffs();
            _shieldResistance.ClearCustomBuffs();
            _ramDamage.ClearCustomBuffs();
            _droneLimit.ClearCustomBuffs();

            _maxShipHP.AddCustomBuffs(buffs);
            _minibotsReservePlusHPCapacity.AddCustomBuffs(buffs);
            _weaponLimit.AddCustomBuffs(buffs);
            _energyLimit.AddCustomBuffs(buffs);
            _energyRestoringSpeed.AddCustomBuffs(buffs);
            _shield.AddCustomBuffs(buffs);
            _resistance.AddCustomBuffs(buffs);
            _shieldResistance.AddCustomBuffs(buffs);
            _ramDamage.AddCustomBuffs(buffs);
            _droneLimit.AddCustomBuffs(buffs);
        }

        /// <summary>
        /// Declared without override, so it hides the base property. Callers typed as ShipInfo get
        /// the base version, which formats the same key from shipType.
        /// </summary>
        public string GetLocalizatedShipType { get { return AstroLordsLocalization.getFormat("ships_{0}_description", _shipType); } }

        /// <summary>
        /// Caps the count at the limit: 120 aboard with a limit of 100 shows 100.
        /// </summary>
        public override int getMinibotCurrent { get { return UnityEngine.Mathf.Min(minibotCurrent, minibotLimit); } }
        public override int getMinibotLimit { get { return minibotLimit; } }
        public override string getMinibotCurrentAndLimit { get { return UnityEngine.Mathf.Min(minibotCurrent, minibotLimit) + "/" + minibotLimit; } }
        /// <summary>
        /// Fill ratio of the normal range, or 0 when the limit is 0: 50 of 200 gives 0.25.
        /// </summary>
        public override float getMinibotCurrentLoadedPercent { get { return getMinibotLimit == 0 ? 0 : (float)getMinibotCurrent / getMinibotLimit; } }
        /// <summary>
        /// Position within the overcharge band between minibotLimit and minibotOverlimit. With
        /// limit 100 and overlimit 150, 125 aboard gives 25/50 = 0.5, 90 aboard is negative and
        /// becomes 0, and 200 aboard gives 2 and clamps to 1. With both limits and the count equal,
        /// 0/0 is NaN and maps to 0.
        /// </summary>
        public override float getMinibotLoadedPercent
        {
            get
            {
                float percent = (minibotCurrent - minibotLimit) / (float)(minibotOverlimit - minibotLimit);
                percent = float.IsNaN(percent) || percent < 0 ? 0 : percent;
                return UnityEngine.Mathf.Clamp01(percent);
            }
        }

        public override string getLocalizationMinibotCurrent
        {
            get
            {
                // The colour prefix uses the warning style only while damaged, and the count shown
                // is capped at the limit.
                return (healthState == ShipHealthState.Damaged ? TextColorsConstants.kWarningText : TextColorsConstants.kNormalText) + getMinibotCurrent;
            }
        }

        /// <summary>
        /// Damaged only below the limit; full and overcharged ships are both Normal.
        /// </summary>
        public override ShipHealthState healthState { get { return minibotCurrent < minibotLimit ? ShipHealthState.Damaged : ShipHealthState.Normal; } }
        public override string GetLocalizationHealthState { get { return healthState == ShipHealthState.Damaged ? AstroLordsLocalization.getValue("SHIP_IS_DAMAGED") : AstroLordsLocalization.getValue("SHIP_IS_FIXED"); } }
        public override string LocalizedShipTitle { get { return AstroLordsLocalization.getFormat("SHIPS_{0}_DESCRIPTION", shipType.ToString()); } }

        /// <summary>
        /// Warns when fewer weapons are loaded than the configured share of the limit: with a limit
        /// of 10 and a share of 0.5, 4 loaded warns and 5 does not.
        /// </summary>
        public override bool WeaponNotLoadedWarning { get { return getCurrentWeaponsCount < weaponLimit * ConfigGeneralVisualization.Instance.WeaponNotLoadedWarningPercent; } }
        public override string getLocalizationWeaponLimit { get { return string.Format("{0} / {1}", getCurrentWeaponsCount, weaponLimit); } }

        /// <summary>
        /// Unlike getMinibotCurrentAndLimit, this shows the raw count, so an overcharged ship can
        /// read 120 / 100.
        /// </summary>
        public override string getFormatedMinibotsLimit { get { return string.Format("{0} / {1}", minibotCurrent, minibotLimit); } }

        /// <summary>
        /// True for bosses and starbases.
        /// </summary>
        public static bool IsBossOnMinimap(ShipType type)
        {
            return ShipBase.IsBoss(type) || ShipBase.IsStarbase(type);
        }

        /// <summary>
        /// In quest battles, a visualization entry for presetName decides. Without one, or outside
        /// quests, every type except drones is shown.
        /// </summary>
        public static bool IsShownOnMinimap(ShipType type, string presetName)
        {
            if (BattleInstance.Instance != null && BattleInstance.Instance.Type == BattleType.Quest)
            {
                BotPresetVisualization visualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(presetName);
                if(visualization != null)
                {
                    return visualization.ShownOnMinimap;
                }
            }
            return !ShipBase.IsDrone(type);
        }

        /// <summary>
        /// Reads the hangarPresetWeapons array; a missing key gives an empty list.
        /// </summary>
        private static List<ShipWeaponInfo> ParseWeaponPreset(CommandData data)
        {
            var weapons = new List<ShipWeaponInfo>();
            if (data.ContainsKey("hangarPresetWeapons"))
            {
                foreach (CommandData weaponData in data.GetArray("hangarPresetWeapons"))
                {
                    weapons.Add(new ShipWeaponInfo(weaponData));
                }
            }
            return weapons;
        }

        /// <summary>
        /// Holding Left Shift makes UpdateWeaponPreset return without changing the preset.
        /// </summary>
        public static bool DebugUpdatePresetBlocker { get { return AstroInput.GetKey(UnityEngine.KeyCode.LeftShift); } }
        /// <summary>
        /// Refills the existing preset list in place with clones of the current weapons, so the
        /// preset shares no weapon objects with _weapons.
        /// </summary>
        public void UpdateWeaponPreset()
        {
            if (DebugUpdatePresetBlocker)
                return;

            _weaponPreset.Clear();
            foreach (ShipWeaponInfo weapon in this.weapons)
            {
                _weaponPreset.Add(weapon.Clone());
            }
            NotifyObservers();
        }

        public override IEnumerable<ShipWeaponInfo> WeaponPreset { get { return _weaponPreset; } }
    }
}
