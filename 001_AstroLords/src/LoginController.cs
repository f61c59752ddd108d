/*
 * Drives the login sequence as a set of states held in a static list, where each step adds its
 * state before starting asynchronous work and removes it in its completion callback. A loaded
 * master config starts version-config loading and the update check together; a loaded version
 * config leads to language selection, then authentication, then config download and the
 * server-ready handshake side by side. ReadyToShowBase is added only when a completion finds the
 * list empty, so it appears after the last outstanding step finishes. A failure adds
 * UnresolvableError, which blocks later steps, and Stop replaces all states with it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public class LoginController
{
    public enum State
    {
        NotInited,
        LoadingMasterConfig,
        CheckingUpdates,
        LoadingVersionConfig,
        SelectingLangs,
        LoadingConfigs,
        Authenticating,
        ServerReadyWaiting,
        ReadyToShowBase,
        UnresolvableError,
    }

    /// <summary>
    /// Several states can be active at once; the list starts with NotInited, which
    /// OnLoginSceneLoaded clears.
    /// </summary>
    private static List<State> _currStates = new List<State> { State.NotInited };

    /// <summary>
    /// Number of server-ready retries after timeouts, compared with ServerReadyMaxTriesCount from
    /// config.
    /// </summary>
    private static int ServerReadyTryCount = 0;

    /// <summary>
    /// Set once any authentication attempt finishes; with the auto-login setting it limits
    /// automatic login to the first attempt.
    /// </summary>
    private static bool _loginPerformedOnce = false;
    private static bool _autoLoginning = false;

    private static void AddState(State state)
    {
        // Adding a state that is already present is treated as a logic error.
        AppUtils.Assert(!_currStates.Contains(state), "Cant add already contained state");
        _currStates.Add(state);
        Debug.Log(string.Format("LoginController.AddState( {0} ), states = ({1})", state, StatesString()));
    }

    /// <summary>
    /// Returns false when the state is absent, which callbacks use to detect that the flow was
    /// stopped or reset while they were pending.
    /// </summary>
    private static bool RemoveState(State state)
    {
        if (!_currStates.Contains(state))
            return false;

        _currStates.Remove(state);
        Debug.Log(string.Format("LoginController.RemoveState( {0} ), states = ({1})", state, StatesString()));
        return true;
    }

    /// <summary>
    /// Stop login process, sets UnresolvableError state
    /// </summary>
    public static void Stop()
    {
        Debug.Log("LoginController.Stop");
        _currStates.Clear();
        AddState(State.UnresolvableError);
    }

    public static void Reset()
    {
        // Leaves the list empty, so Stopped and every Is... property read false until the flow
        // starts again.
        _currStates.Clear();
    }

    public static bool Stopped
    {
        get { return _currStates.Contains(State.UnresolvableError); }
    }

    private static string StatesString()
    {
        var state = new StringBuilder();
        for (int i = 0; i < _currStates.Count; i++)
        {
            if (i > 0)
                state.Append(", ");
            state.Append(_currStates[i]);
        }

        return state.ToString();
    }

    public static bool IsReadyToShowBase
    {
        get { return _currStates.Contains(State.ReadyToShowBase); }
    }

    public static bool IsReadyToAuthenticate
    {
        get { return _currStates.Contains(State.Authenticating); }
    }

    public static bool IsWaitingServerReady
    {
        get { return _currStates.Contains(State.ServerReadyWaiting); }
    }

    /// <summary>
    /// Server tick at which server-ready waiting began; -1 from scene load until the first wait
    /// starts.
    /// </summary>
    public static long StartWaitingServerReady { get; private set; }

    public static void OnLoginSceneLoaded()
    {
        AppUtils.Assert(Scene.CurrentSceneName == "login", "OnLoginSceneLoaded should be called from login scene.");

        // Earlier states, UnresolvableError included, are discarded so the flow restarts from
        // master config loading.
        _currStates.Clear();
        StartWaitingServerReady = -1;
        StartLoadingMasterConfig();        
    }    

    public static void Update()
    {
    }

    private static void StartLoadingMasterConfig()
    {
        AddState(State.LoadingMasterConfig);
        Assets.Scripts.Client.NetworkClient.StartMasterConfigDownloading(OnMasterConfigLoadingFinished);
    }

    public static void OnMasterConfigLoadingFinished(bool success, string error)
    {
        RemoveState(State.LoadingMasterConfig);

        if (success)
        {
            // Because version config loading is registered first, its state is still present when
            // the update check completes synchronously, so OnReadyForShowBase does nothing there.
            StartLoadingVersionConfig();
            StartCheckingUpdates();
            DLC.Instance.Init();
            BuildingsPoolManager.OnLoginSceneInited();
        }
        else
        {
            // The error state stays in the list, which makes OnReadyForSelectLang and
            // OnReadyForShowBase return without progressing.
            _currStates.Add(State.UnresolvableError);

            // A missing master config version shows a popup whose button opens the default site
            // and quits the application three seconds later; any other failure offers a reconnect.
            if (error == Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NoMasterConfigVersion)
            {
                AgreePopUP.Show(() =>
                {
                    URLTools.OpenURL("http://en.game-portal.example/", string.Empty);
                }, AstroLordsLocalization.getValue(error), AstroLordsLocalization.getValue("NO_MASTER_CONFIG_TITLE"), AstroLordsLocalization.getValue("GO_TO_DEFAULT_SITE"));
            }
            else
                PopUpController.Instance.showReconnectMessage();


            if (error == Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NoMasterConfigVersion)
            {
                MonoBehaviourInstance.ExecuteAfterDelay(3.0f, () =>
                {
                    Application.Quit();
                });
            }
        }
    }

    private static void StartCheckingUpdates()
    {
        AddState(State.CheckingUpdates);
        // The update check succeeds at once, so CheckingUpdates is added and removed within this
        // call.
        OnNoUpdaterRequired(true, string.Empty);
    }

    private static void OnNoUpdaterRequired(bool success, string error)
    {
        RemoveState(State.CheckingUpdates);
        if (!success)
        {
            _currStates.Add(State.UnresolvableError);
            return;
        }

        OnReadyForShowBase();
    }

    private static void StartLoadingVersionConfig()
    {
        AddState(State.LoadingVersionConfig);
        AstroLords.Configs.ConfigController.StartActualizeConfigVersion(OnVersionConfigLoadingFinished);
    }

    private static void OnVersionConfigLoadingFinished(bool success, string error)
    {
        RemoveState(State.LoadingVersionConfig);
        if (!success)
        {
            _currStates.Add(State.UnresolvableError);
            return;
        }

        OnReadyForSelectLang();
    }

    private static void OnReadyForSelectLang()
    {
        // Waits until neither config load is running and no error is recorded; it is only called
        // from the version config callback.
        if (_currStates.Contains(State.UnresolvableError) || _currStates.Contains(State.LoadingVersionConfig) || _currStates.Contains(State.LoadingMasterConfig))
        {
            return;
        }

        StartSelectingLang();
    }

    private static void StartSelectingLang()
    {
        AddState(State.SelectingLangs);
        LoginLanguageSelectionController.SelectLanguage(
            () =>
            {
                // A missing SelectingLangs state means the flow was stopped or reset while a
                // language was being chosen, so it stops rather than authenticating.
                var success = RemoveState(State.SelectingLangs);
                if (!success)
                {
                    Stop();
                    return;
                }

                StartAuthenticating();
            });
    }

    private static void StartLoadingConfigs()
    {
        AddState(State.LoadingConfigs);
        // OnConfigsLoadingFinished unsubscribes itself, so a later download doesn't re-enter the
        // flow.
        AstroLords.Configs.ConfigController.Instance.OnDownloadConfigCompleteEvent += OnConfigsLoadingFinished;
        LoginClient.StartDownloadingConfigs();
    }

    public static void OnConfigsLoadingFinished()
    {
        AstroLords.Configs.ConfigController.Instance.OnDownloadConfigCompleteEvent -= OnConfigsLoadingFinished;
        var success = RemoveState(State.LoadingConfigs);

        if (!success)
        {
            Stop();
            return;
        }

        OnReadyForShowBase();
    }

    public static bool AutoLoginning
    {
        get
        {
            return _autoLoginning;
        }
    }

    public static void MakeNextLoginAutoLogin()
    {
        _autoLoginning = true;
    }

    private static bool ShouldAutoLogin
    {
        get
        {
            // True for the first login when the auto-login setting is on, or for any login after
            // MakeNextLoginAutoLogin until an attempt finishes.
            return (AppGlobalVariables.AutoLoginSetting && !_loginPerformedOnce) || _autoLoginning;
        }
    }

    /// <summary>
    /// Platform-specific builds and the web player each get exactly one type, tested in the order
    /// shown; otherwise the list is login, the enabled social networks, then device.
    /// </summary>
    public static List<AuthType> GetAvailableAuthTypes()
    {
        var authTypes = new List<AuthType>();

        if (AppGlobalVariables.ForEvvitra)
        {
            authTypes.Add(AuthType.EVVITRA);
            return authTypes;
        }

        if (AppGlobalVariables.ForNorviVel)
        {
            authTypes.Add(AuthType.NORVIVEL);
            return authTypes;
        }

        if (AppGlobalVariables.ForRALMETEC)
        {
            authTypes.Add(AuthType.RALMETEC);
            return authTypes;
        }

        if (AppGlobalVariables.ForSteam)
        {
            authTypes.Add(AuthType.STEAM);
            return authTypes;
        }

        if (AppGlobalVariables.ForZenteNex)
        {
            authTypes.Add(AuthType.ZENTENEX);
            return authTypes;
        }

        if (Application.isWebPlayer)
        {
            authTypes.Add(AuthType.WEBSESSION);
            return authTypes;
        }

        authTypes.Add(AuthType.LOGIN);

        if (ConfigMaster.SocialFacebookLoginEnabled)
            authTypes.Add(AuthType.FACEBOOK);

        if (ConfigMaster.SocialGooglePlusLoginEnabled)
            authTypes.Add(AuthType.GOOGLE);

        if (ConfigMaster.SocialVKLoginEnabled)
            authTypes.Add(AuthType.VK);

        if (ConfigMaster.SocialTwitterLoginEnabled)
            authTypes.Add(AuthType.TWITTER);

        authTypes.Add(AuthType.DEVICE);

        return authTypes;
    }

	public static bool SetAuthType(AuthType type)
	{
		// Fails when the network isn't initialized or the type isn't offered for this build; when
		// the type is already active the manager isn't replaced, but true is still returned.
		if (!ALNetwork.IsInited)
			return false;

		List<AuthType> authTypes = GetAvailableAuthTypes();
		if (!authTypes.Contains(type))
			return false;

		if (ALNetwork.AuthType != type)
		{
			ALNetwork.AuthTypeManager = LoginClient.GetAuthTypeManager(type);
			AppGlobalVariables.authType = type;
		}
		return true;
	}

    private static void StartAuthenticating()
    {
        // With every balancer failed, no attempt is made and the flow ends in the error state.
        if (ALNetwork.AllBalancersFailed)
        {
            AddState(State.UnresolvableError);
            return;
        }

        // Guarded because retries after a failed attempt call this again while Authenticating is
        // still in the list.
        if (!_currStates.Contains(State.Authenticating))
            AddState(State.Authenticating);

        Assets.Scripts.Client.NetworkClient.InitNetwork();

        if (ShouldAutoLogin)
        {
            LoginClient.LoadCurrAuthType();
        }

        var availableAuthTypes = GetAvailableAuthTypes();
        // With a single available type the choice is made here; otherwise the wait below lasts
        // until something sets a type.
        if (availableAuthTypes.Count == 1)
        {
            AppGlobalVariables.authType = availableAuthTypes[0];
        }

        LoginClient.Instance.SwitchToLoginForm();

        // Waits until an auth type is chosen, then makes the network use it before connecting.
        GameController.ExecuteAfterConditionSatisfied(() => AppGlobalVariables.authType != AuthType.UNKNOWN, () =>
        {
            if (ALNetwork.AuthType != AppGlobalVariables.authType)
            {
                SetAuthType(AppGlobalVariables.authType);
            }

            // Saved credentials are submitted only for login/password auth, only when a username
            // was saved and no game-master auth is running.
            if (ShouldAutoLogin && (ALNetwork.AuthType == AuthType.LOGIN))
            {
                LoginClient.LoadUsernamePassword();
                if (!string.IsNullOrEmpty(LoginClient.Username) && !ALNetwork.GameMasterAuthInProcess)
                {
                    ALNetwork.SetLoginPassword(LoginClient.Username, LoginClient.Password, (bool loginPassCorrect, string error) =>
                    {
                        _loginPerformedOnce = true;
                        _autoLoginning = false;
                    });
                }
            }
            ALNetwork.Connect(success =>
                {
                    // The connection-lost message is passed only when all balancers failed; other
                    // failures reach OnAuthenticatingFinished with an empty error and show no
                    // alert.
                    string errorMessage = ALNetwork.AllBalancersFailed ? "GAME_CONNECTION_LOST" : string.Empty;
                    OnAuthenticatingFinished(success, errorMessage);
                });
        });
    }

    private static void OnAuthenticatingFinished(bool success, string error)
    {
        _loginPerformedOnce = true;
        _autoLoginning = false;

        if (!success)
        {
            if (!string.IsNullOrEmpty(error))
                PopUpController.Instance.showAlertWithMessageKey(error);

            // Only login, Facebook and VK attempts restart authentication; for other types the
            // flow stays in Authenticating.
            if (ShouldTryLoginAgain(AppGlobalVariables.authType))
                StartAuthenticating();
           
            return;
        }

        RemoveState(State.Authenticating);
        // Config download and server-ready waiting run side by side; ReadyToShowBase follows
        // whichever of them finishes last.
        StartLoadingConfigs();
        StartServerReadyWaiting(true);
    }

    private static bool ShouldTryLoginAgain(AuthType authType)
    {
        return authType == AuthType.LOGIN || authType == AuthType.FACEBOOK || authType == AuthType.VK;
    }

    private static void StartServerReadyWaiting(bool resetCount)
    {
        if (resetCount)
        {
            // The retry count and start tick reset only for a fresh wait, not for timeout retries.
            ServerReadyTryCount = 0;
            StartWaitingServerReady = AppGlobalVariables.ServerTick;
        }

        AddState(State.ServerReadyWaiting);
        LoginClient.SendServerReadyAfterLogin(OnServerReadyReceived);
    }

    private static void OnServerReadyReceived(bool success, string error)
    {
        var iSuccess = RemoveState(State.ServerReadyWaiting);
        if (!iSuccess)
        {
            Stop();
            return;
        }

        // Timeouts are retried while the count is below the maximum: with a maximum of 3 the
        // request is sent 4 times before the alert, and the flow is not stopped after the final
        // timeout.
        if (error == Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.Timeout)
        {
            if (ServerReadyTryCount < ConfigMaster.Instance.ServerReadyMaxTriesCount)
            {
                ServerReadyTryCount++;
                StartServerReadyWaiting(false);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
            }
        }
        else
        {
            if (error == Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.ActionTemporaryRestricted)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                Stop();
                return;
            }
            if (!success)
            {
                if (!string.IsNullOrEmpty(error))
                    PopUpController.Instance.showAlertWithMessageKey(error);
                Stop();
                return;
            }
            OnReadyForShowBase();
        }
    }

    private static void OnReadyForShowBase()
    {
        // Any state still present, an outstanding load or UnresolvableError, postpones readiness;
        // the last finishing step adds it.
        if (_currStates.Count > 0)
            return;

        AddState(State.ReadyToShowBase);
    }

    public static void ClearLoginInfo()
    {
        LoginClient.ClearCurrAuthType();
        LoginClient.ClearLoginPassword();
    }
}
