/*
 * Fills a lobby details panel from ArenaModel.JoinedBattle: title, vs-lords or vs-aliens marker,
 * mode icon, enemy level, arena player counts, up to two rewards, quest goal and remaining time.
 * UpdateView reads the joined battle when called and subscribes to nothing. Update refreshes only
 * the remaining time, every frame. The static helpers build localization keys from a preset name.
 */
using UnityEngine;
using AstroLords.Buildings.View;
using Arena;
using Assets.Scripts.Common;

public class BattleLobbyBattleTypeDetails : MonoBehaviour
{
    [SerializeField]
    private UISprite _PVPIco;

    [SerializeField]
    private UISprite _PVEIco;

    [SerializeField]
    private UISprite _questBattleIco;

    [SerializeField]
    private UISprite _boss1Ico;
    [SerializeField]
    private UISprite _boss2Ico;
    [SerializeField]
    private UISprite _boss3Ico;

    [SerializeField]
    private GameObject _questBattleParent;

    [SerializeField]
    private GameObject _enemyLevelParent;

    [SerializeField]
    private UILabel _enemyLevelLabel;

    [SerializeField]
    private GameObject _playersCountsParent;

    [SerializeField]
    private UILabel _playersOnArenaCount;

    [SerializeField]
    private UILabel _playersWaitingBattleCount;

    [SerializeField]
    private GameObject _singleRewardParent;

    [SerializeField]
    private ProductInfoView _singleReward;

    [SerializeField]
    private GameObject _doubleRewardParent;

    [SerializeField]
    private ProductInfoView _doubleReward1;

    [SerializeField]
    private ProductInfoView _doubleReward2;

    [SerializeField]
    private GameObject _goalsParent;

    [SerializeField]
    private UILabel _goalsText;

    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private GameObject _withAliensParent;

    [SerializeField]
    private GameObject _withLordsParent;

    [SerializeField]
    private UILabel _questBattleTitle;

    [SerializeField]
    private GameObject _remainingTimeParent;

    [SerializeField]
    private UILabel _remainingTime;

    /// <summary>
    /// Expects a joined battle. Only the title, the two mode markers and the quest title check
    /// preset for null; the code from the quest parent on reads it directly.
    /// </summary>
    public void UpdateView()
    {
        PresetBattleModel preset = ArenaModel.JoinedBattle;
        if (_title != null && preset != null)
            _title.text = AstroLordsLocalization.getValue(BattleLobbyView.GetBattleModeTitleKey(preset.Type, preset.VsAlien));
        if (_withLordsParent != null)
            _withLordsParent.SetActive(preset != null && !preset.VsAlien && preset.Type != BattleType.Quest);

        if (_withAliensParent != null)
            _withAliensParent.SetActive(preset != null && preset.VsAlien && preset.Type != BattleType.Quest);

        if (_questBattleTitle != null && preset != null)
            _questBattleTitle.text = preset.LocalizedPresetTitle;

        _questBattleParent.SetActive(preset.Type == BattleType.Quest);

        // At most one mode icon ends up active. PvP is for a non-alien battle that is neither boss
        // nor quest, PvE is for an alien one, and quests get the quest icon. A boss fight gets the
        // icon matching its boss ship type.
        _PVPIco.gameObject.SetActive(!preset.VsAlien && preset.Type != BattleType.BossFight && preset.Type != BattleType.Quest);
        _PVEIco.gameObject.SetActive(preset.VsAlien && preset.Type != BattleType.BossFight && preset.Type != BattleType.Quest);
        _questBattleIco.gameObject.SetActive(preset.Type == BattleType.Quest);

        if (preset.Type == BattleType.Quest)
            _questBattleIco.spriteName = ConfigGeneralVisualization.Instance.GetQuestBattleIco(preset.BattlePresetType);

        // The && short-circuits, so ConfigBoss.BossDictionary is looked up, with LevelEnemy as
        // key, only for boss fights.
        _boss1Ico.gameObject.SetActive(preset.Type == BattleType.BossFight && ConfigBoss.BossDictionary[preset.LevelEnemy].TypeShip == AstroLords.Domain.ShipType.BOSS_FIRST);
        _boss2Ico.gameObject.SetActive(preset.Type == BattleType.BossFight && ConfigBoss.BossDictionary[preset.LevelEnemy].TypeShip == AstroLords.Domain.ShipType.BOSS_SECOND);
        _boss3Ico.gameObject.SetActive(preset.Type == BattleType.BossFight && ConfigBoss.BossDictionary[preset.LevelEnemy].TypeShip == AstroLords.Domain.ShipType.BOSS_THIRD);
        
        // Enemy level shows only in Battle-type lobbies, and a LevelEnemy of -1 hides it.
        if (preset.LevelEnemy != -1 && preset.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
        {
            _enemyLevelParent.SetActive(true);
            _enemyLevelLabel.text = preset.LevelEnemy.ToString();
        }
        else
        {
            _enemyLevelParent.gameObject.SetActive(false);
        }

        // Other lobby types show the total arena count instead. They also show the count waiting
        // for a battle with the same alien flag, credit bet, type and respawn setting.
        if (preset.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle)
        {
            _playersCountsParent.SetActive(true);
            _playersOnArenaCount.text = BattleStatisticManager.ReturnTotalQuantity().ToString();
            _playersWaitingBattleCount.text = BattleStatisticManager.ReturnQuantity(preset.VsAlien, preset.Bet.Credits,
                preset.Type, preset.Respawnable).ToString();
        }
        else
        {
            _playersCountsParent.SetActive(false);
        }
        

        // A single reward type fills the single slot. Otherwise the first Quantities entry, in
        // enumeration order, goes to the first double slot. Every later entry goes to the second
        // slot, so with more than two the last one is shown.
        if (preset.Reward != null && !preset.Reward.IsEmpty)
        {
            if (preset.Reward.Quantities.Count == 1)
            {
                _singleRewardParent.SetActive(true);
                _doubleRewardParent.SetActive(false);
                _singleReward.Init(preset.Reward.ReturnQuantityTypeIfOneKey(), preset.Reward.ReturnQuantityIfOneKey());
            }
            else
            {
                _singleRewardParent.SetActive(false);
                _doubleRewardParent.SetActive(true);
                bool first = true;
                foreach (var kvp in preset.Reward.Quantities)
                {
                    if (first)
                    {
                        _doubleReward1.Init(kvp.Key, kvp.Value);
                    }
                    else
                    {
                        _doubleReward2.Init(kvp.Key, kvp.Value);
                    }

                    first = false;
                }
            }
        }
        else
        {
            _singleRewardParent.SetActive(false);
            _doubleRewardParent.SetActive(false);
        }

        if (preset.Type == BattleType.Quest)
        {
            _goalsParent.SetActive(true);
            // Shows the localized name of the first aim in the preset config for BattlePresetType.
            _goalsText.text = AstroLordsLocalization.getValue(BattlePresetsConfig.BattlePresetConfigsDictionary[preset.BattlePresetType].AimsList[0].AimName);
        }
        else
        {
            _goalsParent.SetActive(false);
        }        
        
        UpdateRemainingTime();
    }

    void Update ()
    {
        UpdateRemainingTime();
    }

    /// <summary>
    /// A joined battle whose EndTime is long.MaxValue hides the panel, the same as having no joined
    /// battle. Otherwise the label shows EndTime minus the server tick: EndTime 500000 and tick
    /// 440000 give 60000, formatted by ToDayHourMinutesSecondsString.
    /// </summary>
    private void UpdateRemainingTime()
    {
        if (_remainingTimeParent != null)
        {
            var endTime = long.MaxValue;
            if (ArenaModel.JoinedBattle != null)
            {
                endTime = ArenaModel.JoinedBattle.EndTime;
            }

            if (endTime == long.MaxValue)
            {
                _remainingTimeParent.SetActive(false);
            }
            else
            {
                _remainingTimeParent.SetActive(true);
                _remainingTime.text =
                    (endTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString();
            }
        }
    }

    /// <summary>
    /// Shows the joined preset's localized title and description in a popup.
    /// </summary>
    private void OnQuestBattleInfoClick()
    {
        DescriptionPopUp.Show(LocalizedPresetTitle(ArenaModel.JoinedBattle.BattlePresetType), LocalizedPresetDescription(ArenaModel.JoinedBattle.BattlePresetType));
    }

    public static string LocalizedPresetTitle(string preset)
    {
        return AstroLordsLocalization.getValue(preset + "_TITLE");
    }

    /// <summary>
    /// Tries PRESET_DESCRIPTION first, then the key without the underscore: for preset X,
    /// X_DESCRIPTION, else XDESCRIPTION. The fallback goes to getValue whether or not that key
    /// exists.
    /// </summary>
    public static string LocalizedPresetDescription(string preset)
    {
        string key = preset + "_DESCRIPTION";

        if (!AstroLordsLocalization.KeyExists(key))
        {
            key = preset + "DESCRIPTION";
        }

        return AstroLordsLocalization.getValue(key);
    }
}
