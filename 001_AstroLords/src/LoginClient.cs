/*
 * Drives the login scene: it picks the mobile or desktop view, wires its buttons, restores saved
 * credentials, and sends the chosen sign-in method to LoginController or ALNetwork. Server replies
 * come back through the static OnLogin and OnServerReady handlers. OnServerReady stores the ready
 * data and loads the start scene after a short delay. Credentials, the login flags and Instance
 * are static, so they outlive the scene object; every static path that reaches the view checks
 * Instance first. StartDownloadingConfigs sets _loginStarted. After that, UpdateProgress runs
 * every frame and turns the config-download and server-ready progress into a bar, an asteroid
 * scale and a percentage label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Managers;
using AstroLords.Graphics;
using AstroLords.Buffs;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System.IO;
using System.IO.Compression;
using System.Net;
using UnityEngine.SceneManagement;

/// <summary>
/// Only one instance is expected at a time. Awake sets Instance, and both OnDestroy and
/// LoadBaseScene clear it.
/// </summary>
public class LoginClient : MonoBehaviour 
{
    //=============================PUBlIC==============================\\
    [SerializeField]
    LoginView _notMobileView;

    [SerializeField]
    LoginView _mobileView;

    /// <summary>
    /// Every view access goes through this property. The inactive view object is disabled in Awake,
    /// so all wiring and reads hit the view that is visible.
    /// </summary>
    public LoginView View { get { return AppGlobalVariables.MobileUI ? _mobileView : _notMobileView; }}
    public static LoginClient Instance;

    static bool _loginSent;
    static bool _readConfigsAndLoadScene;
    static bool _configsDownloadingStarted;

    public static bool ConfigsDownloadingStarted {
        get { return _configsDownloadingStarted; }
    }

    /// <summary>
    /// Name of the scene LoadBaseScene opens once the server reports ready. It is static and
    /// public, so other code can redirect it before login completes.
    /// </summary>
    public static string SceneToStart = "base";
    public static event System.Action OnInited;

    //=============================timeouts===========================\\
    string _referralURL;
    static bool HaveWebRespond;

   	//=============================PRIVATE==============================\\
    static bool _wasLoaded;
    static string _email = string.Empty;
    static string _nickname = string.Empty;
    static string _username = string.Empty;
    static string _password = string.Empty;
    bool _programmaticalChange;
    string uniqSocialId;
    bool autoCreate;
    static bool _loginStarted;
    static bool _debugPauseEnabled;
    /// <summary>
    /// Keeps the last successful server-ready response after this scene is gone, so code running in
    /// the next scene can read it.
    /// </summary>
    public static CommandData ServerReadyData;

    [SerializeField]
    WebLoginReceiver _webLoginListener;
    /// <summary>
    /// The value is held in seconds.
    /// </summary>
    private int socialLoginTimeout = 60;

    /// <summary>
    /// The order matters here. Views are toggled and popups created first, so a settings-triggered
    /// scene reload can return early. That early return leaves Instance unset and no handlers
    /// subscribed. The remaining wiring runs only when the scene stays.
    /// </summary>
    private void Awake()
    {        
        _mobileView.gameObject.SetActive(AppGlobalVariables.MobileUI);
        _notMobileView.gameObject.SetActive(!AppGlobalVariables.MobileUI);

        PopUpController.CreateInstance();
        ProblemLoggerController.Init();
        AppGlobalVariables.ClientLanguage = "EN";
        Debug.Log("LoginClient.Awake");

        QualityResourcesController.OnLoginLoaded();
        NetworkDelayStatisticsLogger.OnLoginSceneLoaded();

        if (!View._utilsScene)
        {
            // A true result means the settings call is about to switch scenes. Finishing the setup
            // would subscribe handlers on an object that is about to be replaced.
            bool reloadAfterSwitchingScene = SettingsController.OnLoginSceneLoaded();

            if (reloadAfterSwitchingScene) {
                return;
            }
        }

        PopUpController.Instance.PopupsInitedNotBetweenScene = true;

        ConfigController.Instance.InitEmbeddedConfigs();

        // Set only after the early-return path, so Instance never points at a scene that is being
        // discarded.
        Instance = this;
        
        if(View._playButton != null)
            View._playButton.onClick += PlayWithLoginPassSelected;

        View._loginViaFacebook.onClick += LoginViaFacebookSelected;
        View._loginViaTwitter.onClick += LoginViaTwitterSelected;
        View._loginViaGoogle.onClick += LoginViaGoogleSelected;
        if (View._loginViaVKButton != null) View._loginViaVKButton.onClick += LoginViaVKSelected;
        View._loginViaApple.onClick += LoginViaAppleSelected;

        if (View._loginViaDeviceId != null) View._loginViaDeviceId.onClick += LoginViaDeviceIdSelected;
        if (View._privacyButton != null) View._privacyButton.onClick += name => URLTools.OpenURL(ConfigGamePortals.GetCurr().PrivacyPolicyURL);
        if (View._supportButton != null) View._supportButton.onClick += name => URLTools.OpenURL(ConfigGamePortals.GetCurr().SupportURL, AstroLordsLocalization.getValue("SUPPORT_TITLE"));
        View._registerButtonParent.SetActive(false);
        View._registerWithRefButtonParent.SetActive(false);
        // Device-ID login and the register button are forced on for mobile builds. On other builds
        // the device-ID button is hidden only if the view has one.
        if (AppGlobalVariables.IsMobile) {
            View._registerButton.gameObject.SetActive(true);
            View._loginViaDeviceId.gameObject.SetActive(true);
        } else if (View._loginViaDeviceId != null) {
            View._loginViaDeviceId.gameObject.SetActive(false);
        }
        View._registerButton.onClick += RegisterSelected;
        View._cancelRegistrationButton.onFinished += OnCancellRegisterCall;

        // LoadUsernamePassword is guarded by the static _wasLoaded, so it reads storage only on
        // the first scene load. ShowUsernamePassword then copies the static values into the
        // current view.
        LoadUsernamePassword();
        ShowUsernamePassword();

        NetworkCommandsProcessor.Instance.OnLogin += OnLogin;
        // OnServerReady is a static method. Removing it before adding it keeps a single
        // subscription when the login scene is loaded again in the same session.
        NetworkCommandsProcessor.Instance.OnServerReady -= OnServerReady;
        NetworkCommandsProcessor.Instance.OnServerReady += OnServerReady;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward += OnActivateExternalInviteAward;

        _configsDownloadingStarted = false;

        // Resets the static login flags and shows the loading content. The login form appears only
        // when a later step calls SwitchToLoginForm.
        SetLoginStartState();
        
        View._serverInfoLable.text = "Server: " + ALNetwork.IP + " (" +ALNetwork.IP + ":" + AppGlobalVariables.Port + ")";
        View._tcpConnectionStateLabel.text = "Tcp Connection State: " + Assets.Scripts.Client.NetworkClient.Instance.IsConnected;

        Buff.Init();

        Localization.InitLocalizationInstance();

        if (OnInited != null)
            OnInited.Invoke();

        QualityResourcesController.Init();
        // On these distribution builds the login popup is hidden from the start, because sign-in
        // does not use the username and password form.
        if (AppGlobalVariables.ForBisbog || AppGlobalVariables.ForGameXP || AppGlobalVariables.ForSteam || AppGlobalVariables.ForRALMETEC)
        {
            TurnOffLoginForm();
        }
        DebugPanel.Init(false);

        // Starts the shared visual progress value fresh on each load. UpdateProgress only raises
        // it toward the computed total.
        LoadingSceneView._visualProgress = new IndissolubleNumber(3.22f);

        if (View._rusLogo != null) View._rusLogo.SetActive(AppGlobalVariables.ClientLanguage == "RU");
        if (View._engLogo != null) View._engLogo.SetActive(AppGlobalVariables.ClientLanguage != "RU");

        // Social buttons stay hidden until the master config is parsed. OnMasterConfigDownloaded
        // then shows the allowed ones.
        InitSocialNetworkHiding();

        ConfigMaster.OnMasterConfigParsed += OnMasterConfigDownloaded;

        LoginController.OnLoginSceneLoaded();
    }

    /// <summary>
    /// Hides every social-login group unconditionally and asks each button table to re-layout.
    /// Hidden entries would otherwise leave gaps in the table.
    /// </summary>
    private void InitSocialNetworkHiding()
    {
        if (View._loginViaSocialMasterConfigHideable != null) View._loginViaSocialMasterConfigHideable.SetActive(false);
        if (View._loginViaVKMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaVKMasterConfigHideable)
            {
                obj.SetActive(false);
            }
        }
        if (View._loginViaTwitterMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaTwitterMasterConfigHideable)
            {
                obj.SetActive(false);
            }
        }
        if (View._loginViaFacebookMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaFacebookMasterConfigHideable)
            {
                obj.SetActive(false);
            }
        }

        if (View._loginViaGooglePlusMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaGooglePlusMasterConfigHideable)
            {
                obj.SetActive(false);
            }
        }

        if (View._socialButtonsTables != null)
        {
            foreach (var table in View._socialButtonsTables)
            {
                table.repositionNow = true;
            }
        }
    }
    /// <summary>
    /// Applies the master config's per-network flags. Null entries in the object arrays are
    /// skipped, unlike in InitSocialNetworkHiding.
    /// </summary>
    private void UnhideSocialNetworksButtons()
    {
        if (View._loginViaSocialMasterConfigHideable != null) View._loginViaSocialMasterConfigHideable.SetActive(ConfigMaster.SocialLoginEnabled);
        if (View._loginViaVKMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaVKMasterConfigHideable)
            {
                if (obj != null)
                {
                    obj.SetActive(ConfigMaster.SocialVKLoginEnabled);
                }
            }
        }
        if (View._loginViaTwitterMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaTwitterMasterConfigHideable)
            {
                if (obj != null)
                {
                    obj.SetActive(ConfigMaster.SocialTwitterLoginEnabled);
                }
            }
        }
        if (View._loginViaFacebookMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaFacebookMasterConfigHideable)
            {
                if (obj != null)
                {
                    obj.SetActive(ConfigMaster.SocialFacebookLoginEnabled);
                }
            }
        }
        if (View._loginViaGooglePlusMasterConfigHideable != null)
        {
            foreach (var obj in View._loginViaGooglePlusMasterConfigHideable)
            {
                if (obj != null)
                {
                    obj.SetActive(ConfigMaster.SocialGooglePlusLoginEnabled);
                }
            }
        }
    }
    /// <summary>
    /// Unsubscribes itself first, so a second parse of the master config does not repeat the button
    /// setup.
    /// </summary>
    private void OnMasterConfigDownloaded()
    {
        ConfigMaster.OnMasterConfigParsed -= OnMasterConfigDownloaded;
        UnhideSocialNetworksButtons();
        VersionController.Instance.OnMasterConfigDownloaded();
        InitRegisterButton();
    }

    /// <summary>
    /// When ShowRegisterButton is true, exactly one register button is shown: the referral one if
    /// RegistrationReferral is set, otherwise the plain one. When it is false, both stay hidden as
    /// set in Awake.
    /// </summary>
    private void InitRegisterButton()
    {
        View._registerButtonParent.SetActive(ConfigMaster.Instance.ShowRegisterButton && !ConfigMaster.Instance.RegistrationReferral);
        View._registerWithRefButtonParent.SetActive(ConfigMaster.Instance.ShowRegisterButton && ConfigMaster.Instance.RegistrationReferral);
        
        if (ConfigMaster.Instance.RegistrationReferral) {
            // The file is read from the application's data folder. If reading fails, the error is
            // logged and _referralURL stays unset, which OnRegisterWithRefPressed reports to the
            // user.
            string filePath = UnityEngine.Application.dataPath + "/Referral.txt";
            try {
                _referralURL = File.ReadAllText(filePath);
            }
            catch {
                Debug.LogError("Referral.txt should exist but not found");
            }
        }
    }

    /// <summary>
    /// There are three outcomes: a non-empty URL containing "astrolords" opens in the browser, any
    /// other non-empty URL shows an alert, and a missing URL shows a different alert.
    /// </summary>
    public void OnRegisterWithRefPressed() {
        Debug.Log("Opening referral url = " + _referralURL);
        if (!string.IsNullOrEmpty(_referralURL) && _referralURL.Contains("astrolords")) {
            Application.OpenURL(_referralURL);
        } else if (!string.IsNullOrEmpty(_referralURL)) {
            PopUpController.Instance.showAlertWithMessageKey("Referral url does not contain astrolords inside");
        } else {
            PopUpController.Instance.showAlertWithMessageKey("Referral url was not found in Referral.txt");
        }
    }

    private IEnumerator WaitWebResponce()
    {
        if (AppGlobalVariables.ForBisbog || AppGlobalVariables.ForGameXP || AppGlobalVariables.ForPlayVision || AppGlobalVariables.ForRALMETEC ||
            AppGlobalVariables.ForVKweb || AppGlobalVariables.ForOKweb || AppGlobalVariables.ForRALMETEC)
        {
            yield return new WaitForSeconds(15);

            if (!HaveWebRespond)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_CONNECTED_TRY_RELOAD");
            }
        }
        else
        {
            yield return new WaitForSeconds(5);

            if (!HaveWebRespond)
            {
                TurnOnLoginForm();
            }
        }
    }

    /// <summary>
    /// Both helpers toggle only the login popup. The loading and login content groups are handled
    /// separately by Switch.
    /// </summary>
    private void TurnOffLoginForm()
    {
        View._loginPopup.gameObject.SetActive(false);
    }

    private void TurnOnLoginForm()
    {
        View._loginPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called from Awake and after a failed login, so the user can start a new attempt.
    /// </summary>
    static void SetLoginStartState()
    {
        _loginSent = false;
        _loginStarted = false;

        if (Instance != null) {
            Instance.SwitchToLoading();
        }

        if (AppGlobalVariables.ForSteam)
        {
            Instance.TurnOffLoginForm();
        }
    }

    void OnDisable()
    {       
        AutoClose.CloseAllertEvent -= AutoCloseOnCloseAllertEvent;
    }

    void OnDestroy()
    {
        Instance = null;
        
        NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
        NetworkCommandsProcessor.Instance.OnServerReady -= OnServerReady;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward -= OnActivateExternalInviteAward;
        
        ConfigMaster.OnMasterConfigParsed -= OnMasterConfigDownloaded;
    }

    /// <summary>
    /// The setter mirrors the value into the login input when a scene instance exists. Static code
    /// such as ClearLoginPassword therefore updates the visible field too.
    /// </summary>
    public static string Username {
        get { return _username; }
        set {
            _username = value;
            if (Instance != null) {
                Instance.View._loginInput.text = _username;
            }
        }
    }

    public static string Password {
        get { return _password;}
        set { 
            _password = value;
            if (Instance  != null) {
                Instance.View._passwordInput.text = _password;
            }
        }
    }

    /// <summary>
    /// The property has a private setter, and nothing shown assigns it.
    /// </summary>
    public static string LastEnteredLogin { get; private set; }

    /// <summary>
    /// Runs at most once per process because of _wasLoaded. Mobile builds read the credentials as
    /// plain PlayerPrefs strings under "overlayMask" and "intensity". Other builds read the same
    /// keys through PlayerPrefsX's encrypted accessor, keyed by the device identifier, so those
    /// values can only be read back on the device that wrote them.
    /// </summary>
    public static void LoadUsernamePassword() {
        if (_wasLoaded) {
            return;
        }
        // Writes the fixed value "hidden" under the "username" and "password" keys. The values
        // actually used come from the other two keys below.
        PlayerPrefs.SetString("username", "hidden");
        PlayerPrefs.SetString("password", "hidden");
        _wasLoaded = true;
        if (AppGlobalVariables.IsMobile) {
            Username = PlayerPrefs.GetString("overlayMask");
            Password = PlayerPrefs.GetString("intensity");
        }
        else
        {
            Username = PlayerPrefsX.GetEncryptedString("overlayMask", SystemInfo.deviceUniqueIdentifier);
            Password = PlayerPrefsX.GetEncryptedString("intensity", SystemInfo.deviceUniqueIdentifier);
        }
    }

    public static void ClearCurrAuthType() {
        PlayerPrefs.DeleteKey("AuthType");
    }

    public static void SaveCurrAuthType() {
        PlayerPrefs.SetInt("AuthType", (int)AppGlobalVariables.authType);
    }

    public static void LoadCurrAuthType() {
        // If nothing was saved, AuthType.UNKNOWN is returned.
        AppGlobalVariables.authType = (AuthType)PlayerPrefs.GetInt("AuthType", (int)AuthType.UNKNOWN);
    
    }

    /// <summary>
    /// The flag is raised while the labels are filled, so OnLoginPassRememberInput ignores any
    /// change events fired by this copy.
    /// </summary>
    void ShowUsernamePassword() {
        _programmaticalChange = true;

        View._loginLabel.text = Username;
        View._passwordLabel.text = Password;

        _programmaticalChange = false;
    }

    /// <summary>
    /// Writes only when the remember-me box is checked, using the same keys and the same mobile or
    /// encrypted split as LoadUsernamePassword. If the box is unchecked, earlier saved values stay
    /// until ClearLoginPassword deletes them.
    /// </summary>
    void SaveLoginPassword() {
        if (View._rememberMeCheckbox.isChecked) {
            if (AppGlobalVariables.IsMobile) {
                PlayerPrefs.SetString("overlayMask", Username);
                PlayerPrefs.SetString("intensity", Password);
            }
            else
            {
                PlayerPrefsX.SetEncryptedString("overlayMask", Username, SystemInfo.deviceUniqueIdentifier);
                PlayerPrefsX.SetEncryptedString("intensity", Password, SystemInfo.deviceUniqueIdentifier);
            }
        }
    }
    /// <summary>
    /// This is a plain DeleteKey on both keys, which covers both the plain and the encrypted
    /// storage paths. The setters then also clear the visible inputs.
    /// </summary>
    public static void ClearLoginPassword() {
        PlayerPrefs.DeleteKey("overlayMask");
        PlayerPrefs.DeleteKey("intensity");
        Username = string.Empty;
        Password = string.Empty;
    }

    void OnLoginPassRememberInput() {
        if (_programmaticalChange) return;

        Username = View._loginInput.text;
        Password = View._passwordInput.text;
    }

    public void OnRememberCheckboxChecked() {
        OnLoginPassRememberInput();
    }

    /// <summary>
    /// Runs every frame. It re-enables password masking on the label, advances the progress
    /// display, handles paste, and submits the form on Enter.
    /// </summary>
    void Update() {
        if(!View._passwordLabel.password)
            View._passwordLabel.password = true;
        UpdateProgress();

        // Either Control key (Windows/Linux) or either Command key (macOS) with V counts as paste.
        // The clipboard text replaces, not inserts into, whichever field is selected.
        if (AstroInput.GetKey(KeyCode.LeftControl) && AstroInput.GetKeyDown(KeyCode.V) 
         || AstroInput.GetKey(KeyCode.RightControl) && AstroInput.GetKeyDown(KeyCode.V)
         || AstroInput.GetKey(KeyCode.LeftCommand) && AstroInput.GetKeyDown(KeyCode.V)
         || AstroInput.GetKey(KeyCode.RightCommand) && AstroInput.GetKeyDown(KeyCode.V)) {
            if(View._loginInput.selected) {
                View._loginInput.text = Clipboard.Value;
                View._loginLabel.text = Clipboard.Value;
            }
            if(View._passwordInput.selected) {
                View._passwordInput.text = Clipboard.Value;
                View._passwordLabel.text = Clipboard.Value;
            }
        }

        // This fires on key release. The login is still gated by
        // LoginController.IsReadyToAuthenticate inside AuthViaLoginPassConfirmed, so pressing
        // Enter while the login is already under way does nothing.
        if (AstroInput.GetKeyUp(KeyCode.Return) || AstroInput.GetKeyUp(KeyCode.KeypadEnter)) {    
			PlayWithLoginPassSelected(null);
        }
    }

    /// <summary>
    /// Both fields must be non-empty. Deselecting them first stops the Enter key from also being
    /// taken as text input.
    /// </summary>
    void OnSubmitPasswordOrLogin(string text) {
	    if(View._loginInput.text != string.Empty && View._passwordInput.text != string.Empty) {
            View._loginInput.selected = false;
            View._passwordInput.selected = false;
		    AuthViaLoginPassConfirmed();
        }
    }

    void PlayWithLoginPassSelected(GameObject sender) {
        AuthViaLoginPassConfirmed();
    }

    /// <summary>
    /// The flag is raised before the normal login path runs, and that path starts an
    /// authentication.
    /// </summary>
    public void ReadConfigsAndLoadScene() {
        _readConfigsAndLoadScene = true;
        PlayWithLoginPassSelected(null);
    }

    /// <summary>
    /// Checks run in this order: readiness, a username of at least 3 characters (a 2-character name
    /// such as "ab" is rejected), then the master config's allow-list. Only after all pass does it
    /// switch to loading, save the credentials and send them. On failure the callback restores the
    /// form and shows the server error.
    /// </summary>
    void AuthViaLoginPassConfirmed() {
        if(!LoginController.IsReadyToAuthenticate) return;

        // Reads the current view through Instance and stores the values in the static properties
        // that SaveLoginPassword and ALNetwork use.
        Username = Instance.View._loginInput.text;
        Password = Instance.View._passwordInput.text;
        if(Username.Length < 3) {
            PopUpController.Instance.showAlertWithMessageKey("ENTER_LOGIN");
            return;
        }

        if (!ConfigMaster.LoginAllowed(Username))
        {
            PopUpController.Instance.showAlertWithMessageKey("Login is not allowed");
            return;
        }
        
        if (Instance != null) {
            Instance.SwitchToLoading();
        }
    
        SaveLoginPassword();
        LoginController.SetAuthType(AuthType.LOGIN);
        ALNetwork.SetLoginPassword(Username, Password, delegate(bool success, string error){
            if(!success) {
                if (Instance != null) {
                    Instance.SwitchToLoginForm();
                }
                PopUpController.Instance.showAlertWithMessageKey(error);
            }
        });
    }

    /// <summary>
    /// The social handlers only record the chosen AuthType with LoginController. No request is sent
    /// from here.
    /// </summary>
    void LoginViaFacebookSelected(GameObject sender) {
	    Debug.Log("LoginViaFacebookSelected");
        LoginController.SetAuthType(AuthType.FACEBOOK);
    }
    
    /// <summary>
    /// CheckRegisterData gives the pass or fail result. The alert then appends one localized field
    /// title for each failing field, using the same tests, so the user sees every field at fault at
    /// once.
    /// </summary>
    void RegisterSelected(GameObject sender) {
        if(!CheckRegisterData()) {
            string alertMessage = AstroLordsLocalization.getValue("REGISTRATION_INVALID_DATA");
            if (View._registrationLoginInput.text.Length < 1) {
                alertMessage += "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_TITLE");
            }
            if (View._registrationPasswordInput.text.Length < 1) {
                alertMessage += "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_PASSWORD_TITLE");
            }
            if (!View._registrationEmailInput.text.Contains("@")|| View._registrationEmailInput.text.Length < 3) {
                alertMessage += "  " +  AstroLordsLocalization.getValue("REGISTRATION_LOGIN_EMAIL_TITLE");
            }
            if (View._registrationNicknameInput.text.Length < 1) {
                alertMessage += "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_NICKNAME_TITLE");
            }
            PopUpController.Instance.showAlertWithMessageKey(alertMessage);
            return;
        }
        SendRegister();
    }

    /// <summary>
    /// A field fails if login, password or nickname is empty, or if the email lacks "@" or is
    /// shorter than 3 characters. "a@b" passes, while "ab" and "abc" fail.
    /// </summary>
    bool CheckRegisterData()
    {
        if(View._registrationLoginInput.text.Length < 1 || View._registrationPasswordInput.text.Length < 1 ||
			!View._registrationEmailInput.text.Contains("@") || View._registrationEmailInput.text.Length < 3 ||
			View._registrationNicknameInput.text.Length < 1) 
		{
			return false;
		}
		return true;
    }

    void LoginViaTwitterSelected(GameObject sender) {
        LoginController.SetAuthType(AuthType.TWITTER);
    }
    
    void LoginViaGoogleSelected(GameObject sender) {
        LoginController.SetAuthType(AuthType.GOOGLE);
    }

    void LoginViaVKSelected(GameObject sender) {
        LoginController.SetAuthType(AuthType.VK);
    }

    void LoginViaAppleSelected(GameObject sender) {
        
    }

    void LoginViaDeviceIdSelected(GameObject sender) {
        Debug.Log("Device identifier: "+SystemInfo.deviceUniqueIdentifier);
        LoginController.SetAuthType(AuthType.DEVICE);
    }

    /// <summary>
    /// autoCreate tells SendServerReadyAfterLogin to attach the email and nickname on the next
    /// server-ready request. Username and Password are also overwritten, so the registration
    /// credentials become the login credentials.
    /// </summary>
    void SendRegister() {
        autoCreate = true;
        Username = View._registrationLoginInput.text;
        Password = View._registrationPasswordInput.text;
        _email = View._registrationEmailInput.text;
        _nickname = View._registrationNicknameInput.text;
        SwitchToLoading();
        LoginController.SetAuthType(AuthType.LOGIN);
        ALNetwork.SetRegistrationParams(Username, Password, _email, _nickname, delegate(bool success, string error){
            if(!success)
            {
                if (Instance != null) {
                    Instance.SwitchToLoginForm();
                }
                PopUpController.Instance.showAlertWithMessageKey(error);
            }
        });
    }

    /// <summary>
    /// Closing the registration panel clears autoCreate, so a later plain login does not send stale
    /// registration data.
    /// </summary>
    void OnCancellRegisterCall(UITweener tween)
    {
        autoCreate = false;
    }

    void ReloadWebClient(bool agree)
    {
        
    }

    /// <summary>
    /// Static handler for the server's login reply. On success it unsubscribes itself, reads the
    /// client role and id from the reply and refreshes progress. On failure, GameXP builds show a
    /// popup that returns to the launch point and keep the current state, while Steam builds
    /// request a new auth key. Every failure except GameXP then resets to the start state.
    /// </summary>
    static void OnLogin(CommandData data) {
		Debug.Log("LoginClient.OnLogin");
	    
        bool success = data.GetBool("success");
        string error = NetworkCommandsProcessor.GetError(data);

		if(success) {
			NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
            Assets.Scripts.Base.Logic.BaseModel.DeserializeClientRoleAndId(data);
            
            UpdateProgress();
        }
        else
        {
            Debug.Log("***************LOGIN ERROR*****************");
            
            if (AppGlobalVariables.ForGameXP) {
                AgreePopUP.Show(()=>{GameXPAuthManager.OpenGamexpLaunchPoint();}, AstroLordsLocalization.getValue(error),"AGREEPOPUP", "SHOP_BTN_OK");
                return;
            } else if (AppGlobalVariables.ForSteam) {
                SteamController.GetAuthKeyAfterInitialized(null);
            }

		    SetLoginStartState();
		}
	}

    /// <summary>
    /// Builds the server-ready command and attaches registration data only when autoCreate is set,
    /// clearing it so the data is sent once. The callback reports success as "no error text".
    /// Instance must exist here because autoCreate is an instance field.
    /// </summary>
    public static void SendServerReadyAfterLogin(Action<bool,string> onResponse) {
        CommandData sendServerReadyCommand = NetworkCommandsProcessor.GetSendServerReadyCommand();
        if (Instance.autoCreate) {
            sendServerReadyCommand.SetString("email", _email);
            sendServerReadyCommand.SetString("name", _nickname);
            Instance.autoCreate = false;
        }
        NetworkCommandsProcessor.SendToServer(sendServerReadyCommand, delegate(CommandData responseData, CommandData requestData) {
                string error = NetworkCommandsProcessor.GetError(responseData);
                if (onResponse != null) {
                    onResponse(string.IsNullOrEmpty(error), error);
                }
            });
    }

    /// <summary>
    /// Replies marked "quick" are ignored, and so is everything once LoginController is stopped. On
    /// success, an invite award is requested for newly created accounts, the data is saved, and the
    /// scene switch is scheduled.
    /// </summary>
    static void OnServerReady(CommandData data) {
        if(data.ContainsKey("quick"))
            return;
        if (LoginController.Stopped) {
            return;
        }

        if(data.GetBool("success")) {
            if (ALNetwork.HasLoginCreatedAccount) {
                NetworkCommandsProcessor.Instance.ActivateExternalInviteAward(AppGlobalVariables.authType);
            }
            ServerReadyData = data;
            UpdateProgress();
            LoadBaseScene();
        }
    }

    static void StartDemoBattleResponce(CommandData responseData, CommandData requestData)
    {
        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
        {
            return;
        }
    }
    
    /// <summary>
    /// Unsubscribes on the first call, so only one award reply is logged per subscription.
    /// </summary>
    void OnActivateExternalInviteAward(CommandData data) {
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward -= OnActivateExternalInviteAward;   

        Debug.Log("OnActivateExternalInviteAward: "+data.ToJson());
    }
    
    /// <summary>
    /// Raising _loginStarted makes UpdateProgress start showing the loading label. The coroutine
    /// runs on MonoBehaviourInstance rather than this object, while the method itself is taken from
    /// Instance, which must be non-null.
    /// </summary>
    public static void StartDownloadingConfigs()
    {
        ConfigController.Instance.SetConfigStructs();

        _loginStarted = true;
        MonoBehaviourInstance.Instance.StartCoroutine(Instance.ProcessConfigsDownload());
    }

    /// <summary>
    /// The assert requires the actual config version to be known. Waiting for the end of the frame
    /// means the download starts only after the current frame finishes. _configsDownloadingStarted
    /// is set just before DownloadConfigs.
    /// </summary>
    IEnumerator ProcessConfigsDownload() {
        AppUtils.Assert(!ConfigController.ActualConfigVersionUnknown, "Cant download configs while ActualConfigVersionUnknown");
        Debug.Log("Start configs downloading");
        yield return new WaitForEndOfFrame();
        _configsDownloadingStarted = true;
        ConfigController.Instance.DownloadConfigs();
        
        if(_debugPauseEnabled) {
            _debugPauseEnabled = false;
            yield return new WaitForSeconds(0.3f);
            Debug.Log("SHOWING IOS ALERT");
            MonoBehaviourInstance.DebugPause();
        }
    }

    bool CheckIfConnectionAllRight()
    {
        WebClient webClient = null;
        Stream stream = null;
        try
        {
            webClient = new WebClient();
            stream = webClient.OpenRead("http://www.google.ru");

            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            if (webClient != null)
                webClient.Dispose();

            if (stream != null)
                stream.Dispose();
        }
    }

    /// <summary>
    /// The progress is the lower of the config-zip progress and the server-ready progress. The
    /// server-ready part is 0 when not waiting, so the bar stays at 0 until the wait begins. For
    /// example, with a wait of 5 per try and 6 tries the maximum is 30; 15 ticks into the wait
    /// gives 0.5. With the zip at 0.8 the result is 0.5, scaled to 0.45, shown as "45%".
    /// </summary>
    static void UpdateProgress() {
        if(_loginStarted) {
            bool needToSelectServer = false;
            float maxWaitingTime = ConfigGeneralVisualization.WaitingCommandResponse * ConfigMaster.Instance.ServerReadyMaxTriesCount;
            float serverReadyProgress = LoginController.IsWaitingServerReady ? (AppGlobalVariables.ServerTick-LoginController.StartWaitingServerReady)/maxWaitingTime : 0;

                float resultProgress = Mathf.Min(ConfigZipLoader.TotalProgress, serverReadyProgress);
                if(Instance != null) {

                    LoadingSceneView.TotalProgress = CalcTotalProgress(resultProgress);

                    // Only a larger value becomes the new target, so the displayed value never
                    // moves backward when one input drops.
                    if (LoadingSceneView.TotalProgress > LoadingSceneView._visualProgress.FloatValue) {
                        LoadingSceneView._visualProgress.SetTargetValue(LoadingSceneView.TotalProgress);
                    }

                    LoadingSceneView._visualProgress.Update();
                    // The asteroid grows from the view's minimum to its maximum scale as the
                    // visual value goes from 0 to 1.
                    Instance.View._asteroidProgress.localScale = Vector3.one*Mathf.Lerp(Instance.View._minAsterScale, Instance.View._maxAsterScale, LoadingSceneView._visualProgress.FloatValue);

                    Instance.View._loadingLabel.text = string.Format("{0}%", Mathf.RoundToInt(LoadingSceneView._visualProgress.FloatValue * 100));
                    
                    Instance.View._loadingLabel.gameObject.SetActive(true);
                }
        } else if (Instance != null && Instance.View != null ) {
            Instance.View._loadingLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loading is capped at 90% until LoginController reports the base ready to show, and then it
    /// jumps to 100%. Input outside 0..1 is clamped first.
    /// </summary>
    static float CalcTotalProgress(float configsDownloadingProgress) {
        if (LoginController.IsReadyToShowBase) {
            return 1f;
        }
        return Mathf.Clamp01(configsDownloadingProgress)*0.9f;
    }

	/// <summary>
	/// The 0.5-second delay lets the final progress frame show. Stopped is checked again because
	/// login may have been stopped during that delay.
	/// </summary>
	static void LoadBaseScene()
	{
        MonoBehaviourInstance.ExecuteAfterDelay(0.5f, delegate() {
            if (LoginController.Stopped) {
                return;
            }
            Instance = null; // OnDestroy (that sets instance = null) can be not raised correctly due to asynchronous scene loading
            Scene.LoadScene(SceneToStart, true);
        });
	}
	
	/// <summary>
	/// Returns the user to the login form if the scene is still alive.
	/// </summary>
	static void AutoCloseOnCloseAllertEvent() {
        if (Instance != null) {
            Instance.SwitchToLoginForm();
        }
	}

    private string GetLanguage(string[] arguments)
    {
        foreach (var item in arguments)
        {
            if (item.Contains("language="))
            {
                UnityEngine.Debug.Log(item);
                int indexOf = item.LastIndexOf("language=") + "language=".Length;
                return item.Substring(indexOf);
            }
        }
        
        UnityEngine.Debug.Log("We have no language");
        return string.Empty;
    }

    private string DecodeUrlString(string url)
    {
        string newUrl;

        while ((newUrl = Uri.UnescapeDataString(url)) != url)
            url = newUrl;

        return newUrl;
    }

    public void SwitchToLoading() {
        Switch(true);
    }

    public void SwitchToLoginForm() {
        Switch(false);
    }

    /// <summary>
    /// While LoginController is auto-logging in, the loading view is forced on whatever the caller
    /// asks for. Each view piece is optional, so null entries are skipped.
    /// </summary>
    private void Switch(bool isLoadingActive) {
        if (LoginController.AutoLoginning) {
            isLoadingActive = true;
        }

        if (View._loadingContent != null) {
            View._loadingContent.SetActive(isLoadingActive);
        }
        if (View._lightSpeedParticles != null) {
            View._lightSpeedParticles.SetActive(isLoadingActive);
        }
        if (View._loginContent != null) {
            View._loginContent.SetActive(!isLoadingActive);
        }
        if (View._asteroid != null) {
            View._asteroid.SetActive(!isLoadingActive);
        }
    }

    /// <summary>
    /// Called after login completes. It stores the client language under "ClientLang" and the
    /// current auth type so LoadCurrAuthType can restore it.
    /// </summary>
    public static void OnLoggedIn() {
        PlayerPrefs.SetString("ClientLang", AppGlobalVariables.ClientLanguage);
        SaveCurrAuthType();
    }

    /// <summary>
    /// Builds a new manager on every call. The web-based types pass the scene's WebLoginReceiver,
    /// so Instance must exist for them. Any type not listed returns null.
    /// </summary>
    public static AuthTypeManager GetAuthTypeManager(AuthType type) {
        switch (type) {
            case AuthType.RALMETEC:          return new RALMETECAuthManager();
            case AuthType.TWITTER:      return new TwitterAuthManager();
	        case AuthType.VK:           return new VKAuthManager();
            case AuthType.FACEBOOK:     return new FBAuthManager();
            case AuthType.GOOGLE:       return new GoogleAuthManager();
            case AuthType.LOGIN:        return new LoginPassAuthManager();
            case AuthType.DEVICE:       return new DeviceIDAuthManager();
            case AuthType.STEAM:        return new SteamAuthManager();
            case AuthType.BISBOG:       return new BisbogAuthManager(Instance._webLoginListener);
            case AuthType.GAMEXP:       return new GameXPAuthManager(Instance._webLoginListener);
            case AuthType.WEBSESSION:   return new WebSessionAuthManager(AuthType.WEBSESSION, Instance._webLoginListener);
            default:                    return null;
        }
    }

    private enum ReconnectLoginType
    {
        NotSelected,
        EnglishButton,
        RussianButton,
        TurkishButton,
        ViaWebInterface,
        ViaLauncher,
        ViaSteam
    }
}
