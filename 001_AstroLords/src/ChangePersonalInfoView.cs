/*
 * Drives the account settings panel, where a ContentSlider switches between an overview and pages
 * for setting a login, changing the password and changing the email. The enum values are passed as
 * the slider's content indices, so their order must match the slider's contents. The overview
 * shows the login and email blocks only when the master config enables them, fetching auth methods
 * from the server when they are not loaded yet. Each action checks input locally, shows a waiting
 * arrow during the request and returns to the overview. The static login setter and password check
 * are shared with the forced login popup.
 */
using System.Text.RegularExpressions;
using AstroLords.AccountSettings;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Player;
using UnityEngine;

public class ChangePersonalInfoView : MonoBehaviour
{
    enum ContentTypes
    {
        Overview,
        SetLogin,
        ChangePass,
        ChangeMail
    }

    [SerializeField]
    ContentSlider _contentSlider;

    [SerializeField]
    GameObject _loginPassShownParent;
    [SerializeField]
    GameObject _emailShownParent;
    
    [SerializeField]
    GameObject _loginExistsParent;
    [SerializeField]
    GameObject _loginNotExistsParent;
    [SerializeField]
    WaitingArrowWithBlackout _authTypesWaitingParent; //OverView content
        
    [SerializeField]
    UILabel _login;
    [SerializeField]
    UILabel _email;

    [SerializeField]
    UIInput _loginInput; //SetLogin content
    [SerializeField]
    UIInput _currPassSettingInput;
    [SerializeField]
    UIInput _currPassSettingInput2;
    [SerializeField]
    WaitingArrowWithBlackout _setLoginWaiting;

    [SerializeField]
    UIInput _currPassChangingInput; //ChangePassword content
    [SerializeField]
    UIInput _nextPassChangingInput;
    [SerializeField]
    UIInput _nextPassChangingInput2;
    [SerializeField]
    WaitingArrowWithBlackout _changePassWaiting;

    [SerializeField]
    UIInput _mailInput; //Change Email content
    [SerializeField]
    WaitingArrowWithBlackout _changeMailWaiting; //Change Email content
    
    void OnEnable()
    {
        UpdateView();
    }

    void UpdateView()
    {
        // Every refresh jumps straight back to the overview page.
        _contentSlider.ShowContentInstantly((int)ContentTypes.Overview);
        
        _loginPassShownParent.SetActive(ConfigMaster.AccountLoginPasswordModifyingEnabled);
        // When auth methods are not loaded, the login block waits for SendGetAuthMethods; success
        // reruns UpdateView to fill it, and failure hides the whole login and password block.
        if (ConfigMaster.AccountLoginPasswordModifyingEnabled && !AuthMethodsModel.CurrPlayerInstance.Inited)
        {
            _authTypesWaitingParent.ShowWaiting();
            AccountSettingsController.SendGetAuthMethods(success =>
            {
                _authTypesWaitingParent.Hide();
                if (success) //We request only login if needed
                    UpdateView();
                else
                    _loginPassShownParent.SetActive(false);
            });
        }
        else
        {
            // Shows either the current login or the prompt to set one, depending on whether a
            // LOGIN auth method exists.
            var loginExist = AuthMethodsModel.CurrPlayerInstance.AuthorizationMethodExists(AuthType.LOGIN);
            _loginExistsParent.SetActive(loginExist);
            _loginNotExistsParent.SetActive(!loginExist);

            if (loginExist)
                _login.text = AuthMethodsModel.CurrPlayerInstance.GetAuthorizationMethodIdentifier(AuthType.LOGIN); //We won't handle the situation when there was simpleaccount which becomes login, It doesn't exist anymore
        }


        _emailShownParent.SetActive(ConfigMaster.AccountEmailModifyingEnabled);
        if (ConfigMaster.AccountEmailModifyingEnabled)
        {
            // Reads the email from the cached profile and shows a localized prompt in its place
            // when it is empty.
            string email = ProfileModel.GetCached(PlayerModel.CurrPlayerName).PersonalData.Email;
            if (string.IsNullOrEmpty(email))
                email = AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE");
            _email.text = email;
        }
    }

    public void OnShowSetLoginPressed()
    {
        _contentSlider.ShowContent((int)ContentTypes.SetLogin, true);
    }

    public void OnShowChangePassPressed()
    {
        _contentSlider.ShowContent((int)ContentTypes.ChangePass, true);
    }

    public void OnShowChangeEmailPressed()
    {
        _contentSlider.ShowContent((int)ContentTypes.ChangeMail, true);
    }

    public void OnBackPressed()
    {
        _contentSlider.ShowContent((int)ContentTypes.Overview, false);
    }

    public void OnSetLoginPressed()
    {
        OnSetLoginPasswordPressed(_loginInput, _currPassSettingInput, _currPassSettingInput2, _setLoginWaiting,
        success =>
        {
            if (!success)
                return;
            _contentSlider.ShowContent((int)ContentTypes.Overview, false);
            UpdateView();
        });
    }

    public static void OnSetLoginPasswordPressed(UIInput loginInput, UIInput passInput1, UIInput passInput2, WaitingArrowWithBlackout waiting, System.Action<bool> onResponse)
    {
        // A mismatch shows its alert and reports false at once, without showing the waiting arrow
        // or contacting the server.
        if (!PasswordConfirmation(passInput1.text, passInput2.text))
        {
            onResponse?.Invoke(false);
            return;
        }

        waiting.ShowWaiting();
        AccountSettingsController.SendSetLogin(loginInput.text, passInput1.text, (success) =>
        {
            waiting.Hide();
            onResponse?.Invoke(success);
        });
    }
    
    public static bool PasswordConfirmation(string pass1, string pass2)
    {
        // Compares the two entries exactly, so a difference in case or spaces fails.
        if (pass1 != pass2)
        {
            PopUpController.Instance.showAlertWithMessageKey("GAME_PASS_CONFIRMATION_FAILED");
            return false;
        }
        return true;
    }

    public void OnChangePassPressed()
    {
        if (!PasswordConfirmation(_nextPassChangingInput.text, _nextPassChangingInput2.text))
            return;
        _changePassWaiting.ShowWaiting();
        // The slider returns to the overview whether or not the change succeeded, and the view is
        // not refreshed.
        AccountSettingsController.SendChangePlayerPassword(_currPassChangingInput.text, _nextPassChangingInput.text, (success) =>
        {
            _changePassWaiting.Hide();
            _contentSlider.ShowContent((int)ContentTypes.Overview, false);
        });
    }

    public void OnChangeEmailPressed()
    {
        if (!EmailValid(_mailInput.text))
        {
            PopUpController.Instance.showAlertWithMessageKey("PROFILE_ALERTS_WRONG_EMAIL");
            return;
        }

        _changeMailWaiting.ShowWaiting();
        // Returns to the overview and refreshes after any reply, so the shown email reflects the
        // cached profile at that moment.
        AccountSettingsController.SendChangeEmail(_mailInput.text, (success) =>
        {
            _changeMailWaiting.Hide();
            _contentSlider.ShowContent((int)ContentTypes.Overview, false);
            UpdateView();
        });
    }

    static bool EmailValid(string email)
    {
        // Regex.Match succeeds on a match anywhere in the text unless the configured pattern is
        // anchored.
        return Regex.Match(email, ConfigController.Instance.getConfig<ProfileConfig>().emailPattern).Success;
    }
}
