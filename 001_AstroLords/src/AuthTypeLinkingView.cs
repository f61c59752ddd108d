/*
 * Drives one link/unlink row for the serialized AuthType. UpdateView shows the link button when
 * the current player lacks that method and the unlink button when the player has it. Both actions
 * first ask for confirmation, using a text localized by a key suffixed with the enum name. They
 * then call the account settings controller, and when it reports back they show a success or
 * failure alert and re-run UpdateView.
 */
using System;
using AstroLords.AccountSettings;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.UI.SimpleClasses.Confirmation;
using UnityEngine;

/// <summary>
/// Single auth type linking item (link button, unlink button)
/// </summary>
public class AuthTypeLinkingView : MonoBehaviour {

  [SerializeField]
  private AuthType _auth;
  [SerializeField]
  private GameObject _linkButtonParent;
  [SerializeField]
  private GameObject _unlinkButtonParent;

  public AuthType Auth {
    get {
      return _auth;
    }
  }

  public void UpdateView () {
    var linked = AuthMethodsModel.CurrPlayerInstance.AuthorizationMethodExists(_auth);
    _linkButtonParent.SetActive(!linked);
    _unlinkButtonParent.SetActive(linked);
  }

  public void OnLinkPressed () {
    ConfirmationPopup.Show((confirmed) => {
      if (!confirmed) {
        return;
      }
      // The waiting popup is hidden in the callback before any alert, so it closes on failure as
      // well as on success.
      WaitingTimerPopup.Show();
      AccountSettingsController.LinkAuth(_auth, (success) => {
        WaitingTimerPopup.Hide();
        if (success) {
          PopUpController.Instance.showAlertWithMessageKey("AUTH_LINKING_SUCCESS");
        }
        else {
          PopUpController.Instance.showAlertWithMessageKey("AUTH_LINKING_FAIL");
        }
        UpdateView();
      });
    }, AstroLordsLocalization.getValue("AUTH_LINKING_CONFIRMATION_" + _auth.ToString()));
  }

  public void OnUnlinkPressed () {
    ConfirmationPopup.Show((confirmed) => {
      if (!confirmed) {
        return;
      }
      Action<bool> callback = (success) => {
        if (success) {
          PopUpController.Instance.showAlertWithMessageKey("AUTH_UNLINKING_SUCCESS");
        }
        else {
          PopUpController.Instance.showAlertWithMessageKey("AUTH_UNLINKING_FAIL");
        }
        UpdateView();
      };
      // Only STEAM has an unlink call here. For any other type, the confirmation ends in a logged
      // error with no alert and no view refresh.
      switch (_auth) {
        case AuthType.STEAM:
          AccountSettingsController.UnlinkSteamAuth(callback);
          break;
        default:
          Debug.LogError("Unlinking is not implemented for " + _auth.ToString());
          break;
      }
    }, AstroLordsLocalization.getValue("AUTH_UNLINKING_CONFIRMATION_" + _auth.ToString()));
  }

}
