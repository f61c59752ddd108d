/*
 * Displays one lobby player's row: avatar, status markers, captain controls, kick countdown and
 * position in the ready queue. UpdateView recomputes every flag from a BattleLobbyPlayerModel and
 * keeps that model for the kick button and its response. Update refreshes only the kick countdown,
 * and only while the kick indicator is active. Each serialized reference is optional and is
 * checked for null before use.
 */
using Arena;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Player;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BattleLobbyPlayerView : MonoBehaviour
{
    #region Variables

    [SerializeField]
    AvatarView _playerView;
    [SerializeField]
    GameObject _kickButtonParent;
    [SerializeField]
    GameObject _selectCaptainButtonsParent;
    [SerializeField]
    GameObject _playerIsReadyParent;
    [SerializeField]
    GameObject _playerIsDeadParent;
    [SerializeField]
    GameObject _playerIsInBattleParent;
    [SerializeField]
    GameObject _playerIsWaitingParent;
    [SerializeField]
    GameObject _waitingCaptainParent;
    [SerializeField]
    BattleLobbyCaptainView _captainView;
    [SerializeField]
    GameObject _kickingProcessParent;
    [SerializeField]
    WaitingArrowWithBlackout _kickingWaiting;
    [SerializeField]
    UILabel _kickingTimer;
    [SerializeField]
    GameObject _isOwner;
    [SerializeField]
    GameObject _isCurrent;
    [SerializeField]
    GameObject _orderInQueueParent;
    [SerializeField]
    UILabel _orderInQueue;

    /// <summary>
    /// Moment the kick countdown reaches zero, in the same units as AppGlobalVariables.ServerTick.
    /// It is set only by UpdateView, and only when _kickingProcessParent is assigned.
    /// </summary>
    long _kickingEndTime;

    private BattleLobbyPlayerModel _shownPlayer;

    #endregion

    #region Methods

    /// <summary>
    /// A null model is stored but draws nothing, so the previous visuals stay on screen. A later
    /// kick press then reads UserName from that null.
    /// </summary>
    public void UpdateView(BattleLobbyPlayerModel shownPlayer)
    {
        _shownPlayer = shownPlayer;
        if (shownPlayer == null)
        {
            return;
        }
            

        if (_playerView != null)
        {
            _playerView.SetUser(shownPlayer.UserName, shownPlayer.AvatarUrl);
        }
        if (_isOwner != null)
        {
            _isOwner.SetActive(shownPlayer.IsOwner);
        }
        if (_isCurrent != null)
        {
            // Compared by user name against the local player, while the captain buttons below use
            // the model's IsCurrent flag.
            _isCurrent.SetActive(shownPlayer.UserName == PlayerModel.CurrPlayer.Name);
        }

        if (_kickButtonParent != null)
        {
            _kickButtonParent.SetActive(ArenaController.CanKickFromCurrBattle(shownPlayer.UserName));
        }
        if (_playerIsReadyParent != null)
        {
            _playerIsReadyParent.SetActive(shownPlayer.IsReady && !shownPlayer.InBattle);
        }
        if (_playerIsDeadParent != null)
        {
            _playerIsDeadParent.SetActive(shownPlayer.ShipStateInBattle == ShipState.LeftFromBattle);
        }
        if (_playerIsInBattleParent != null)
        {
            _playerIsInBattleParent.SetActive(shownPlayer.InBattle);
        }
        if (_playerIsWaitingParent != null)
        {
            _playerIsWaitingParent.SetActive(false);
        }
        if (_selectCaptainButtonsParent != null)
        {
            // Captain switching is offered only to the local user, before they are ready or in
            // battle, and only when they own more than one general.
            _selectCaptainButtonsParent.SetActive(
                !shownPlayer.IsReady &&
                !shownPlayer.InBattle &&
                shownPlayer.IsCurrent &&
                PlayerModel.CurrPlayer.GeneralsCount > 1);
        }
        if (_waitingCaptainParent != null)
        {
            _waitingCaptainParent.SetActive(
                !shownPlayer.IsCurrent &&
                !shownPlayer.IsReady &&
                !shownPlayer.Destroyed &&
                !shownPlayer.InBattle);
        }
        // This is the exact negation of the waiting-captain condition above. When both views are
        // assigned, exactly one of them is active.
        var showCaptain = shownPlayer.IsReady || 
            shownPlayer.IsCurrent || 
            shownPlayer.Destroyed ||
            shownPlayer.InBattle;
        if (_captainView != null)
        {
            _captainView.gameObject.SetActive(showCaptain);
            if (showCaptain)
            {
                _captainView.UpdateView(shownPlayer);
            }
        }

        if (_kickingProcessParent != null)
        {
            _kickingProcessParent.SetActive(shownPlayer.Kicked);
            // The end time is recomputed on every refresh from the server's KickedAt stamp, so the
            // countdown stays consistent across redraws.
            _kickingEndTime = shownPlayer.KickedAt + ArenaController.KickingTimeout;
        }
        UpdateKickingTimer();

        if (_orderInQueueParent != null)
        {
            // The queue number is shown only for Ready players, and only once someone is already
            // in battle or destroyed.
            if (_shownPlayer.Status != BattleLobbyPlayerModel.StatusInBattle.Ready)
            {
                _orderInQueueParent.gameObject.SetActive(false);
            }
            else
            {
                var hasCaptainsOnTheirPlaces = false;
                foreach (var player in ArenaModel.Players)
                {
                    if (player.Destroyed || player.InBattle)
                    {
                        hasCaptainsOnTheirPlaces = true;
                        break;
                    }
                }
                if (!hasCaptainsOnTheirPlaces)
                {
                    _orderInQueueParent.gameObject.SetActive(false);
                }
                else
                {
                    _orderInQueueParent.gameObject.SetActive(true);
                    // This is the 1-based rank among Ready players in ArenaModel.Players order,
                    // counting up to and including the shown player. For example, with [A in
                    // battle, B Ready, C not ready, D Ready], D gets 2.
                    var orderInQueue = 0;
                    foreach (var player in ArenaModel.Players)
                    {
                        if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Ready)
                        {
                            orderInQueue++;
                        }
                        if (player == _shownPlayer)
                        {
                            break;
                        }
                    }
                    _orderInQueue.text = orderInQueue.ToString();
                }
            }
        }
    }

    void OnDisable()
    {
    }

    public void OnKickPressed()
    {
        if (_kickingWaiting != null)
        {
            _kickingWaiting.ShowWaiting();
        }
        // The view redraws from the stored model when the server answers.
        ArenaController.Kick(_shownPlayer.UserName, OnKickResponse);
    }

    /// <summary>
    /// The success flag is not used. The row is simply redrawn from the stored model.
    /// </summary>
    void OnKickResponse(bool success)
    {
        if (_kickingWaiting != null)
        {
            _kickingWaiting.Hide();
        }
        UpdateView(_shownPlayer);
    }

    void UpdateKickingTimer()
    {
        if (_kickingTimer != null)
        {
            // The remaining time is floored at zero and integer-divided by 1000. For example, an
            // end of 40000 with a tick of 25500 leaves 14500, which shows as 14.
            _kickingTimer.text = (MathHlp.Max(0L, _kickingEndTime - AppGlobalVariables.ServerTick) / 1000).ToString();
        }
    }

    void Update()
    {
        if (_kickingProcessParent != null && _kickingProcessParent.activeSelf)
        {
            UpdateKickingTimer();
        }
    }

    public void OnPrevCaptainPressed()
    {
        // The row itself does not track which captain is selected. BattleLobbyView is told to move
        // one step back or forward.
        BattleLobbyView.ShiftCaptain(-1);
    }

    public void OnNextCaptainPressed()
    {
        BattleLobbyView.ShiftCaptain(+1);
    }

    #endregion
}
