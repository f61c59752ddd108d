/*
 * Opens the clan creation popup only when the science requirements in ClanConfig are met, and
 * otherwise shows an alert. Creating a clan first shows a spending confirmation with the creation
 * price. Once confirmed, the typed name is sent to the server while a waiting arrow is shown.
 */
using AstroLords.Clans;
using UnityEngine;

namespace AstroLords.Clans {
    public class CreateClanView : MonoBehaviour {
        [SerializeField] private UIInput _name;
        [SerializeField] private WaitingArrowWithBlackout _waiting;

        public static void Show() {
            if (ScienceRequirements.Satisfied(ClanConfig.Instance.CreationRequirements)) {
                var popup = PopUpController.Instance.showPopUp("Clan/ClanCreationPopup").GetComponent<CreateClanView>();
            } else {
                PopUpController.Instance.showAlertWithMessageKey("CLAN_CREATION_REQUIREMENTS_NOT_FULFILLED");
            }
        }

        public void OnCreatePressed() {
            SpendingConfirmationPopup.Show(OnClanCreateConfirmed, AstroLordsLocalization.getValue("CLAN_CREATE_CONFIRMATION"), ClanConfig.Instance.CreationPrice);
        }

        private void OnEnable() {
            // The placeholder text is set again each time the popup is enabled.
            _name.defaultText = AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE");
        }

        private void OnClanCreateConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            _waiting.ShowWaiting();
            // The name is sent exactly as typed.
            ClanController.SendCreate(_name.text, OnClanCreateResponse);
        }

        private void OnClanCreateResponse(bool success) {
            _waiting.Hide();
            // On failure only the waiting arrow is hidden, and the popup stays open so the player
            // can try again.
            if (success) {
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_CREATED");
            }
        }

        public void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }
    }
}
