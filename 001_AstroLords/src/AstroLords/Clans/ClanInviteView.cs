/*
 * Shows one outgoing clan invitation as a row, and withdraws the invitation after the player
 * confirms. The player name stored by Show is the one sent to the server.
 */
using AstroLords.Clans;
using UnityEngine;

namespace AstroLords.Clans {
    public class ClanInviteView : MonoBehaviour {
        [SerializeField] private AvatarView _avatar;
        [SerializeField] private GameObject _backOdd;
        [SerializeField] private GameObject _backEven;
        [SerializeField] private WaitingArrowWithBlackout _waiting;

        private string _playerName;

        public void Show(string playerName, int ind) {
            _playerName = playerName;
            if (_avatar    != null) _avatar.SetUser(_playerName);
            // The row index chooses the striped background: index 3 shows _backOdd and index 4
            // shows _backEven.
            if (_backOdd   != null) _backOdd  .SetActive(ind % 2 == 1);
            if (_backEven  != null) _backEven .SetActive(ind % 2 == 0);
        }

        private void OnWithdrawPressed() {
            ConfirmationPopup.Show(OnWithdrawConfirmed, AstroLordsLocalization.getValue("WITHDRAW_INVITE_CONFIRMATION"));
        }

        private void OnWithdrawConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            // The waiting arrow is hidden whether or not the withdraw request succeeds.
            _waiting.ShowWaiting();
            ClanController.SendInviteWithdraw(_playerName, (success) => {
                _waiting.Hide();
            });
        }
    }
}
