/*
 * Shows the play-again button when the saved last-battle parameters match an autojoin config, and
 * names the owner of a matching open invitation; clicking repeats the battle and moves to the
 * lobby on success. It observes ArenaModel while enabled, so invitation changes refresh the view.
 */
using Arena;
using Assets.Scripts.Common;
using System;
using AstroLords.Observers;
using UnityEngine;

public class PlayAgainButtonView : MonoBehaviour, IObserver
{
  [SerializeField]
  private UILabel _invitingPlayer;
  [SerializeField]
  private GameObject _invitingPlayerParent;
  [SerializeField]
  private GameObject _playAgainParent;

  [SerializeField]
  WaitingArrowWithBlackout _waiting;

  #region IObserver implementation
  void IObserver.UpdateData(IObservable data)
  {
    UpdateView();
  }
  #endregion

  void OnEnable()
  {
    UpdateView();
    ArenaModel.ModelObservable.AddObserver(this);
  }

  void OnDisable()
  {
    ArenaModel.ModelObservable.RemoveObserver(this);
  }

  private void UpdateView()
  {
    // Unity's overloaded equality treats a destroyed component as null, so an observer call
    // arriving after destruction does nothing.
    if (this == null)
    {
      return;
    }

    BattleType battleType;
    bool withAliens;
    int betInd;
    long capId;
    LastBattleParamsManager.LoadLastBattleParams(out battleType, out withAliens, out betInd, out capId);

    bool playAgainVisible = true;

    if (battleType == BattleType.None)
    {
      playAgainVisible = false;
    }

    BattleTypeConfig createWithParams = ConfigAutoJoinBattle.GetBattleCreationConfig(withAliens, battleType);

    if (createWithParams == null || betInd < 0 || betInd >= createWithParams.Bets.Count)
    {
      playAgainVisible = false;
    }

    _playAgainParent.SetActive(playAgainVisible);

    if (!playAgainVisible)
      return;

    PresetBattleModel invite = LastBattleParamsManager.GetInvite(battleType, withAliens, betInd);

    _invitingPlayerParent.SetActive(invite != null);
    if (invite != null)
    {      
      _invitingPlayer.text = invite.OwnerName;      
    }
  }

  public void OnClick()
  {
    _waiting.ShowWaiting();

    LastBattleParamsManager.PlayAgain(success =>
    {
      _waiting.Hide();

      // The waiting overlay is hidden in both cases; only success closes the popup, leaves the
      // battle and opens the lobby.
      if (success)
      {
        PopUpController.Instance.closePopup();
        BattleClient.ExitBattle();
        BattleLobbyView.ShowFromPresetBattle();
      }
    });
  }
}
