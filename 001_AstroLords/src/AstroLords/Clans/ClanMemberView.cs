/*
 * Shows one clan member, either as a numbered row in a list or inside a popup opened through
 * ShowInfo. The buttons use the member stored by Show to open the profile, write mail or expel the
 * player. Expelling asks for confirmation first and then sends a kick request.
 */
using AstroLords.Clans;
using AstroLords.InternalMail;
using UnityEngine;

namespace AstroLords.Clans {
    public class ClanMemberView : MonoBehaviour {
        [SerializeField] private UILabel   _number;
        [SerializeField] private AvatarView _avatar;
        [SerializeField] private UILabel   _rank;
        [SerializeField] private GameObject _backOdd;
        [SerializeField] private GameObject _backEven;

        private ClanMemberModel _member;

        public void Show(ClanMemberModel clanMemberModel, int ind) {
            _member = clanMemberModel;
            // Rows are numbered from 1 by ClanView. ShowInfo passes -1, so the label then reads
            // "-1".
            if (_number != null) _number.text = ind.ToString();
            if (_avatar != null) _avatar.SetUser(clanMemberModel.Name);
            if (_rank != null) _rank.text = clanMemberModel.LocalizedRole;
            // In C#, -1 % 2 is -1, so the popup opened with index -1 shows neither background.
            if (_backOdd  != null) _backOdd .SetActive(ind % 2 == 1);
            if (_backEven != null) _backEven.SetActive(ind % 2 == 0);
        }
        
        public static void ShowInfo(ClanMemberModel clanMemberModel) {
            var popup = PopUpController.Instance.showPopUp("Clan/ClanMemberPopup").GetComponent<ClanMemberView>();
            // -1 marks the popup case, where no row number or stripe applies.
            popup.Show(clanMemberModel, -1);
        }

        private void OnInfoPressed() {
            ShowInfo(_member);
        }

        private void OnProfilePressed() {
            ProfileView2.Show(_member.Name);
        }

        private void OnMessagePressed() {
            MailPopupView.ShowMessageTo(_member.Name);
        }

        private void OnExpellPressed() {
            ConfirmationPopup.Show(OnConfirmPressed, AstroLordsLocalization.getValue("EXPELL_CONFIRMATION"));
        }

        private void OnConfirmPressed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            // The popup is closed right after the request is sent. OnKickResponse calls closePopup
            // again when the reply arrives, whatever the result.
            ClanController.SendKick(_member.Name, OnKickResponse);
            OnClosePressed();
        }

        private void OnKickResponse(bool success) {
            OnClosePressed();
        }

        private void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }
    }
}
