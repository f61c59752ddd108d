/*
 * Shows one incoming clan invitation and sends the player's accept or reject to the server. Show
 * decides which of the two state groups is visible and stores the clan name in the label. The
 * accept and reject handlers later read that name back from the label, so Show must run before
 * either button is pressed. Each request shows its own waiting arrow until the callback hides it.
 */
using System;
using AstroLords.Clans;
using UnityEngine;

namespace AstroLords.Clans {
    public class ClanInvitationView : MonoBehaviour {
        [SerializeField] private UILabel _clanName;
        [SerializeField] private WaitingArrowWithBlackout _acceptWaiting;
        [SerializeField] private WaitingArrowWithBlackout _rejectWaiting;

        [SerializeField] private GameObject _decisionMadeParent;
        [SerializeField] private GameObject _desizionWaitingParent;

        public void Show(string clanName) {
            // A name still in InvitesIncoming means no answer has been given yet, so the decision
            // buttons are shown; otherwise the "decision made" state is shown.
            var waitingForResponce = ClansModel.Instance.InvitesIncoming.Contains(clanName);
            _decisionMadeParent   .SetActive(!waitingForResponce);
            _desizionWaitingParent.SetActive(waitingForResponce);
            // Both arrows are hidden because a reused row may still show one from a request made
            // for an earlier invitation.
            _acceptWaiting.Hide();
            _rejectWaiting.Hide();
            _clanName.text = clanName;
        }

        public void OnAcceptPressed() {
            _acceptWaiting.ShowWaiting();
            // The clan name is taken from the label text that Show set.
            ClanController.SendInviteAccept(_clanName.text, OnInviteAcceptResponse);
        }

        private void OnInviteAcceptResponse(bool success) {
            _acceptWaiting.Hide();
            if (success) {
                // On success every popup is closed before the alert is shown; on failure the row
                // stays as it was.
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_INVITE_ACCEPTED");
            }
        }

        public void OnRejectPressed() {
            _rejectWaiting.ShowWaiting();
            ClanController.SendInviteReject(_clanName.text, OnInviteRejectResponse);
        }

        private void OnInviteRejectResponse(bool success) {
            _rejectWaiting.Hide();
            if (success) {
                // A successful reject switches the row to the "decision made" state in place
                // instead of closing anything.
                _decisionMadeParent   .SetActive(true);
                _desizionWaitingParent.SetActive(false);
            }
        }
    }
}
