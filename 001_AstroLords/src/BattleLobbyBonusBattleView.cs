/*
 * Shows the bonuses a battle type currently gets. The lobby's timed buffs for that type are split
 * into those applying to the reward buffable and those applying to the experience buffable, and
 * each group's shown total goes on a label. The two-slot layout gets each group's visibility from
 * whether that group is empty. The configured alien flag picks the with-aliens or with-lords
 * marker, and the other-modes panel shows only while no battle is joined.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Buffs;
using Arena;
using Assets.Scripts.Common;
using UnityEngine;

public class BattleLobbyBonusBattleView : MonoBehaviour
{
    [SerializeField]
    private TwoButtonsOrOneInCenter _rewardsParent;

    [SerializeField]
    private UILabel _rewardBuffValue;

    [SerializeField]
    private UILabel _expBuffValue;
    [SerializeField]
    private UILabel _battleType;

    [SerializeField]
    private GameObject _otherModesParent;

    [SerializeField]
    private GameObject _vsAliensParent;

    [SerializeField]
    private GameObject _vsLordsParent;

    /// <summary>
    /// Returns without touching the view when the lobby view is absent. A buff that applies to both
    /// buffables counts in both groups.
    /// </summary>
    public void Show(BattleType type)
    {
        if (BattleLobbyView.Instance == null)
            return;

        List<BuffConfig> rewardBuffConfigs = new List<BuffConfig>();
        List<BuffConfig> expBuffConfigs = new List<BuffConfig>();
        IEnumerable<Buff> buffs = BattleLobbyView.Instance.GetTimedBuffsFor(type);
        Buffable rewardBuffable = BattleLobbyView.Instance.GetBonusBattleBuffable(type, true);
        Buffable expBuffable = BattleLobbyView.Instance.GetBonusBattleBuffable(type, false);
        foreach (var buff in buffs)
        {
            if (buff.AppliesTo(rewardBuffable))
                rewardBuffConfigs.Add(buff.Config);

            if (buff.AppliesTo(expBuffable))
                expBuffConfigs.Add(buff.Config);
        }

        _rewardBuffValue.text = BuffConfig.GetShownTotalValue(rewardBuffConfigs);
        _expBuffValue.text = BuffConfig.GetShownTotalValue(expBuffConfigs);

        _rewardsParent.SetVisible(expBuffConfigs.Count > 0, rewardBuffConfigs.Count > 0);
        _battleType.text = AstroLordsLocalization.getValue(BattleLobbyView.GetBattleModeTitleKey(type, ConfigGeneralVisualization.Instance.BonusBattleTypeIsWithAliens));

        _otherModesParent.SetActive(ArenaModel.JoinedBattle == null);
        _vsAliensParent.SetActive(ConfigGeneralVisualization.Instance.BonusBattleTypeIsWithAliens);
        _vsLordsParent.SetActive(!ConfigGeneralVisualization.Instance.BonusBattleTypeIsWithAliens);
    }
}
