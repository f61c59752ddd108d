/*
 * Holds inspector references for the login scene: credential and registration inputs, social and
 * device login buttons, loading visuals, logos, version alerts and the groups that master-config
 * settings can hide. It declares only fields and no methods, so every behavior tied to these
 * objects lives in code that reads them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginView : MonoBehaviour
{
    /// <summary>
    /// Unity serializes public fields by name, so renaming any of these, misspellings such as
    /// _errorLable included, drops the references already set in the scene.
    /// </summary>
    [SerializeField]
    public GUIText _errorLable;

    [SerializeField]
    public UILabel _loginLabel, _passwordLabel;
    [SerializeField]
    public UIEventListener _playButton;
    [SerializeField]
    public UICheckbox _rememberMeCheckbox;

    [SerializeField]
    public UILabel _serverInfoLable, _tcpConnectionStateLabel, _downloadedConfigsCountLabel;

    [SerializeField]
    public GameObject _loginContent;
    [SerializeField]
    public GameObject _loadingContent;
    [SerializeField]
    public GameObject _lightSpeedParticles;
    [SerializeField]
    public GameObject _asteroid;
    [SerializeField]
    public UILabel _loadingLabel;
    [SerializeField]
    public Transform _asteroidProgress;
    /// <summary>
    /// Defaults of 1 and 10 apply only until the inspector stores its own values.
    /// </summary>
    [SerializeField]
    public float _minAsterScale = 1f, _maxAsterScale = 10f;
    [SerializeField]
    public GameObject _engLogo, _rusLogo;

    [SerializeField]
    public UIInput _loginInput, _passwordInput;

    [SerializeField]
    public UIEventListener _loginViaFacebook, _loginViaTwitter, _loginViaGoogle, _loginViaVKButton, _loginViaApple, _loginViaDeviceId;

    [SerializeField]
    public GameObject _registerButtonParent, _registerWithRefButtonParent;

    [SerializeField]
    public UIButtonTween _cancelSocialButton;

    [SerializeField]
    public UIEventListener _privacyButton;
    [SerializeField]
    public UIEventListener _supportButton;

    [SerializeField]
    public Transform _loginPopup;
    [SerializeField]
    public UIInput _registrationLoginInput;
    [SerializeField]
    public UIInput _registrationPasswordInput;
    [SerializeField]
    public UIInput _registrationEmailInput;
    [SerializeField]
    public UIInput _registrationNicknameInput;
    [SerializeField]
    public UIEventListener _registerButton;
    [SerializeField]
    public UIButtonTween _cancelRegistrationButton;

    [SerializeField]
    public GameObject _loginSceneParent;
    [SerializeField]
    public GameObject _utilSceneParent;

    [SerializeField]
    public bool _utilsScene;

    // Login via social forms with config controls
    [SerializeField]
    public GameObject _loginViaSocialMasterConfigHideable;

    [SerializeField]
    public List<GameObject> _loginViaVKMasterConfigHideable, _loginViaTwitterMasterConfigHideable, _loginViaFacebookMasterConfigHideable, _loginViaGooglePlusMasterConfigHideable;

    [SerializeField]
    public List<UITable> _socialButtonsTables;

    /// <summary>
    /// Public fields are serialized by Unity even without SerializeField, so these are set in the
    /// inspector like the rest.
    /// </summary>
    public BlockedVersionPopup BlockedVersionPopup;

    public GameObject VersionAlert;
    public UIEventListener VersionAlertUpdateButton;
}
