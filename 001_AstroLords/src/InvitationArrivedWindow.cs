/*
 * Pops up an arena battle invitation and uses InvintationItem to draw it. A static Instance, which
 * OnDisable clears, keeps at most one such popup open. Show does nothing during a live battle,
 * though a replay still lets it through. Accepting joins the invited battle. The arena button
 * loads the fight scene, or leaves the current battle when already in it.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using Arena;
using AstroLords.Domain;
using AstroLords.UI;
using Assets.Scripts.Common;
using AstroLords.Player;
using AstroLords.UI.TheBattle;
using Battle;

public class InvitationArrivedWindow : MonoBehaviour
{
    [SerializeField]
    private InvintationItem _invitationView;
    [SerializeField]
    private TwoButtonsOrOneInCenter _buttons;

    private PresetBattleModel _invitation;

    [SerializeField]
    private UILabel _invitationsCount;

    private static InvitationArrivedWindow Instance;

    public static void Show(PresetBattleModel invitation)
    {
        if (BattleClient.BattleEntered && !BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }

        // Any open invitation popup is closed first, so the new one replaces it.
        if (Instance != null)
        {
            PopUpController.Instance.closePopup();
        }

        Instance = PopUpController.Instance.showPopUp("Arena/InviteConfirmationPopup").GetComponent<InvitationArrivedWindow>();
        // The second flag is true outside the fight scene or while a replay plays, and false for a
        // live fight scene.
        Instance._buttons.SetVisible(true, Scene.CurrentSceneName != "fight" || BattleRepeatController.ReplayIsPlaying);

        Instance._invitationView.SetInfoInRow(invitation);
        Instance._invitation = invitation;

        if (Instance._invitationsCount != null)
        {
            // Shows the total pending invitation count from ArenaModel, not just this invitation.
            Instance._invitationsCount.text = ArenaModel.InvitationsCount.ToString();
        }
    }

    private void OnDisable()
    {
        Instance = null;
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnGoToArenaPressed()
    {
        PopUpController.Instance.closePopup();
        if (Scene.CurrentSceneName != "fight")
        {
            Scene.LoadScene("fight", false);
            // If another player's base is shown when the fight scene loads, the view switches back
            // to the current player's first base (index 0).
            if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
            {
                BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            }
        }
        else
        {
            BattleClient.ExitBattle();
        }
    }

    public void OnAcceptPressed()
    {
        PopUpController.Instance.closePopup();
        // The lobby is opened only on success, as in InvitationItem, which returns
        // early on failure.
        ArenaController.JoinBattle(_invitation.ExistingId,
            delegate(bool success)
            {
                if (!success)
                {
                    return;
                }
                BattleLobbyView.ShowFromPresetBattle();
            });
    }
}
