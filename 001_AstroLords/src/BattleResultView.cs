/*
 * Opens the battle result popup and fills it: the header shows victory or defeat by comparing the
 * winning team with the current player's team, and the table gets one row per participant, drawn
 * from the views kept in _shownPlayers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result screen after a battle or a replay: victory or defeat of the player's team and one
/// row per participant.
/// </summary>
public class BattleResultView : MonoBehaviour
{
    [SerializeField] private GameObject _victoryParent;
    [SerializeField] private GameObject _defeatParent;
    [SerializeField] private BattleResultPlayerView _playerPrefab;
    [SerializeField] private UITable _playersTable;

    private readonly List<BattleResultPlayerView> _shownPlayers = new List<BattleResultPlayerView>();

    public static void Show(BattleResultController.BattleResultModel model)
    {
        BattleResultView view = PopUpController.Instance.showPopUp("Battle/BattleResultPopup").GetComponent<BattleResultView>();
        view.Init(model);
    }

    private void Init(BattleResultController.BattleResultModel model)
    {
        // Only an exact team match counts as victory; every other case shows the defeat header.
        bool victory = model.WinnerTeam == model.CurrPlayerTeam;
        _victoryParent.SetActive(victory);
        _defeatParent.SetActive(!victory);

        // The loop below indexes _shownPlayers up to Players.Count - 1, so this call must leave at
        // least that many row views in the list.
        AppUtils.AdjustViewsCount(_shownPlayers, _playersTable.gameObject, _playerPrefab, model.Players.Count);
        for (int i = 0; i < model.Players.Count; i++)
        {
            _shownPlayers[i].Show(model.Players[i]);
        }
        // The table is repositioned once, after all the rows are filled.
        _playersTable.RepositionAfterSmallDelay();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
