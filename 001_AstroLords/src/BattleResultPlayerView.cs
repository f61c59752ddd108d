/*
 * Fills one player row of the battle result screen from a BattleResultPlayerModel. It picks the
 * avatar and title by kind of player, writes stat labels, and resizes a pooled set of reward cells
 * to the reward count. It then toggles team markers and schedules table repositioning after short
 * delays. The model is kept so the spent-shells button can open a per-weapon breakdown.
 */
using System.Collections.Generic;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using UnityEngine;
using AstroLords.Base.Buildings;

public class BattleResultPlayerView : MonoBehaviour
{
    [SerializeField] private AvatarView _avatar;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _frags;
    [SerializeField] private UILabel _deaths;
    [SerializeField] private UILabel _spentShells;
    [SerializeField] private UILabel _damageReceived;
    [SerializeField] private UILabel _damageDealed;
    [SerializeField] private UILabel _surprizesPicked;
    [SerializeField] private UILabel _exp;
    [SerializeField] private UITable _rewardTable;
    [SerializeField] private CenterGameObject _rewardCentering;
    [SerializeField] private UITable _table;
    [SerializeField] private ProductInfoView _rewardPrefab;
    [SerializeField] private GameObject _noRewardsParent;
    [SerializeField] private GameObject _alphaTeamParent;
    [SerializeField] private GameObject _betaTeamParent;

    /// <summary>
    /// Null until Show runs, so OnSpentShellsPressed depends on Show having been called first.
    /// </summary>
    private BattleResultController.BattleResultPlayerModel _model;

    /// <summary>
    /// Reused across Show calls; AdjustViewsCount grows or shrinks it to match the current reward
    /// count.
    /// </summary>
    private List<ProductInfoView> _shownRewards = new List<ProductInfoView>();

    public void Show(BattleResultController.BattleResultPlayerModel model)
    {
        _model = model;
        // Bot visuals are looked up by captain name and used only in the preset branch.
        BotPresetVisualization preset = BattleVisualizationConfig.Instance.GetBotPresetVisualization(model.CapName);
        // Branch order decides the kind: preset bot first, then starbase, boss, arena alien, and
        // finally a human. A preset bot is never shown as a boss.
        if (_avatar != null && _name != null)
        {
            if (!string.IsNullOrEmpty(model.ShipPreset))
            {
                if (preset != null && !string.IsNullOrEmpty(preset.AvatarSpriteName))
                    _avatar.SetOverridenUsernameSprite(string.Empty, preset.AvatarSpriteName);
				else
					_avatar.SetUser("1");
                _name.text = AstroLordsLocalization.getValue(model.ShipPreset);
            }
            else if (StarbaseModel.IsStarbase(model.CapType))
            {
                var type = model.CapType;
                var level = model.Level;
                _avatar.SetOverridenUsernameSprite(string.Empty, AtlasManager.GetBuildingPictureName(type, level));
                // Arguments are placed out of order: name in grey, level in brackets, then the
                // starbase title and base name on a second line, e.g. "NAME (5)" over "Starbase
                // Home".
                _name.text = string.Format("[CCCCCC]{0}[-] ({2})\n{1} {3}", model.LordName, AstroLordsLocalization.getValue("BASE_STARBASE_TITLE"), model.Level, model.StarbaseBaseName);
            }
            else if (model.IsBoss)
            {
                _avatar.SetOverridenUsernameSprite(string.Empty, AtlasManager.GetEntityPicName(EntityType.Boss));
                _name.text = string.Format("{0} ({1})", AstroLordsLocalization.getValue("GAME_BOSS"), model.Level);
            }
            else if (model.IsArenaAlien)
            {
				_avatar.SetUser("1");
                _name.text = string.Format("{0} ({1})", AstroLordsLocalization.getValue("GAME_ALIEN"), model.Level);
            }
            else
            {
                _avatar.SetUser(model.LordName);
                _name.text = string.Format("[CCCCCC]{0}[-]\n{1} ({2}) {3} {4}", model.LordName, model.StarbaseBaseName, model.Level, model.CapName, LordInfo.GetLocalizedTypeName(model.CapType));
            }
        }
        if (_frags != null)
            _frags.text = model.Frags.ToString();
        if (_deaths != null)
            _deaths.text = model.DeathCount.ToString();
        // Move, Shield and Bazooka uses are left out of the total, so {Laser: 3, Shield: 2} shows
        // 3.
        int totalSpent = 0;
        foreach (KeyValuePair<EntityType, int> cur in model.SpentShells)
        {
            if (cur.Key == EntityType.Move || cur.Key == EntityType.Shield || cur.Key == EntityType.Bazooka)
                continue;
            totalSpent += cur.Value;
        }
        // Unlike most labels, these two are written without a null check and must be assigned.
        _spentShells.text = totalSpent.ToString();
        _damageReceived.text = model.DamageReceived.ToString();
        if (_damageDealed != null)
            _damageDealed.text = model.DamageDealed.ToString();
        if (_surprizesPicked != null)
            _surprizesPicked.text = model.SurprisesPicked.ToString();
        if (_exp != null)
        {
            // With a factor away from 1, the base experience and factor are shown, e.g. 400 exp at
            // factor 2 gives "200X2". Factors within 0.01 of 1 show the plain amount.
            if (Mathf.Abs(model.ExpFactor - 1f) > 0.01f)
                _exp.text = string.Format("{0}X{1}", Mathf.RoundToInt(model.AddedExp / model.ExpFactor), Mathf.RoundToInt(model.ExpFactor));
            else
                _exp.text = model.AddedExp.ToString();
        }

        // The template stays hidden so only its spawned copies appear.
        _rewardPrefab.gameObject.SetActive(false);
        AppUtils.AdjustViewsCount(_shownRewards, _rewardTable.gameObject, _rewardPrefab, model.Reward.Quantities.Count, true, 0);
        if (_noRewardsParent != null)
            _noRewardsParent.SetActive(model.Reward.Quantities.Count == 0);
        int i = 0;
        foreach (var reward in model.Reward.Quantities)
        {
            // Indexing is valid because AdjustViewsCount just made the list as long as the reward
            // count.
            _shownRewards[i].Init(reward.Key, reward.Value);
            i++;
        }

        if (_alphaTeamParent != null)
        {
            // Only the alpha marker is null-checked; the beta marker must be assigned whenever the
            // alpha one is.
            _alphaTeamParent.SetActive(model.Team == global::Assets.Scripts.AstroLords.Config.AppGlobalConstants.UserTeam.Alpha);
            _betaTeamParent.SetActive(model.Team == global::Assets.Scripts.AstroLords.Config.AppGlobalConstants.UserTeam.Beta);
        }

        // Delays let the new content settle before the tables reposition; centering waits a
        // further 0.03 seconds after the reward table moves.
        if (_table != null)
            MonoBehaviourInstance.ExecuteAfterDelay(0.06f, () => { MonoBehaviourInstance.RepositionAfterSmallDelay(_table); });
        if (_rewardTable != null)
            MonoBehaviourInstance.ExecuteAfterDelay(0.06f, () =>
            {
                MonoBehaviourInstance.RepositionAfterSmallDelay(_rewardTable);
                if (_rewardCentering != null)
                    MonoBehaviourInstance.ExecuteAfterDelay(0.03f, () => { _rewardCentering.StartCenterTableAlign(); });
            });
    }

    /// <summary>
    /// Builds a localization key from the enum member name of the starbase type.
    /// </summary>
    public static string GetStarbaseName(EntityType capType)
    {
        return string.Format("CURRENTBUILDING_{0}_TITLE", capType.ToString());
    }

    public void OnSpentShellsPressed()
    {
        // Opens the breakdown with every spent entry, including the types left out of the
        // displayed total.
        UsedWeaponsPopup.Show(new EntityContainer(_model.SpentShells), true);
    }
}
