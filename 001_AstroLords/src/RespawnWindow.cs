/*
 * Respawn popup that shows the player's battle captain and counts down BattleConfig's respawn
 * wait, closing itself when the time runs out. Respawning sends a network request and closes the
 * popup when the reply arrives, whatever its result.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using Battle;
using UnityEngine;
using static AppFacade;
using AstroLords.UI;

public class RespawnWindow : MonoBehaviour
{
    [SerializeField]
    private CaptainView _capView;
    [SerializeField]
    private UILabel _remainingTimeLabel;
    [SerializeField]
    private WaitingArrowWithBlackout _respawnWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _leaveWaiting;

    private float _remainingTime;

    public static void Show()
    {
        PopUpController.Instance.showPopUp("Battle/RespawnPopup");
    }

    public static bool RespawnInProcess
    {
        get
        {
            return BattleInstance.CurrentShip != null && BattleInstance.CurrentShip.CanBeRespawned;
        }
    }

    void OnEnable()
    {
        // Asserts that the current player owns the general chosen for this battle.
        var captain = PlayerModel.CurrPlayer.GetGeneralById(BattleClient.CurrentGeneralIdForBattle);
        AppUtils.Assert(captain != null, "Cant find captain to respawn");
        _capView.SetObservedCaptain(captain);

        _remainingTime = BattleConfig.Instance.WaitingForRespawnTime;
    }

    void Update()
    {
        _remainingTime -= Time.deltaTime;
        // Convert.ToInt32 rounds to the nearest integer, with halves going to even: 4.6 shows 5
        // and 2.5 shows 2.
        _remainingTimeLabel.text =  System.Convert.ToInt32(_remainingTime).ToString() + " " + AstroLordsLocalization.getValue("ARENA_SECONDS");

        if(_remainingTime < 0.0f)
        {
            // Uses the same path as the leave button once the countdown passes zero.
            OnLeavePressed();
        }
    }

    public void OnLeavePressed()
    {
        _leaveWaiting.ShowWaiting();
        _leaveWaiting.Hide();
        AppFacade.PopUpController.closePopup();
    }

    void OnRespawnPressed()
    {
        _respawnWaiting.ShowWaiting();

        NetworkCommandsProcessor.Instance.SendRespawnInBattle(
            success =>
            {
                _respawnWaiting.Hide();
                AppFacade.PopUpController.closePopup();
            });
    }
}
