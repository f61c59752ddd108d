/*
 * Toggles a Facebook login from the account settings screen: a click logs out when the shared
 * FacebookModel reports a logged-in state, and otherwise starts a login. The checkbox mirrors that
 * state. Start wires the click handler once, while OnEnable hides both the button and the checkbox
 * each time the view is shown.
 */
using UnityEngine;
using Jeeves = DependencyInjection.Jeeves;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.UI.CustomNGUI.UndoSystem;
using Astrolords.Datatypes;

// ReSharper disable CheckNamespace
// ReSharper restore CheckNamespace
public class AccountSettingsSocialView : MonoBehaviour {

  [SerializeField]
  private UIEventListener _facebookButton;
  [SerializeField]
  private GameObject _facebookCheckbox;

  private void Start () {
    _facebookButton.onClick = (go) => {
      OnFacebookClicked(go);
    };
  }

  private void OnEnable () {
    _facebookButton.gameObject.SetActive(false);//temporarily disable login button
    _facebookCheckbox.SetActive(false);
  }

  private void OnDisable () {
    FacebookController.LoginSuccessfulEvent -= OnFacebookLogin;
  }

  private void OnFacebookClicked (GameObject go) {
    if (FacebookModel.Instance.IsLoggedIn) {
      FacebookController.Instance.Logout(true);
      // The checkbox is refreshed right after logout; the login branch does not refresh it here.
      UpdateFacebookCheckbox();
    }
    else {
      FacebookController.Instance.Login();
    }
  }

  /// <summary>
  /// The access token is ignored, and only the logged-in flag is re-read.
  /// </summary>
  private void OnFacebookLogin (string accessToken) {
    UpdateFacebookCheckbox();
  }

  private void UpdateFacebookCheckbox () {
    _facebookCheckbox.SetActive(FacebookModel.Instance.IsLoggedIn);
  }
}
