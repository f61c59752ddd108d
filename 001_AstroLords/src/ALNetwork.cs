using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

/// <summary>
/// The game's one connection to its server, reached through static members.
/// It holds a BalancedNetworkConnection (TLS over TCP to one of the balancers, deflated when
/// AppGlobalVariables.ZIP_TRAFFIC is set), the NetworkCommands over it (a CommandData is sent as
/// its JSON text ended by "\r\n"; answers are matched to requests by "messageId" and resent when
/// late) and the heartbeat. Connect opens the connection and then signs it in with the current
/// AuthTypeManager; when a dropped connection comes back, the session is signed in again and the
/// commands still waiting for an answer are sent again.
/// On the wire, inside TLS: each message is the UTF-8 JSON object of a CommandData followed by
/// "\r\n". With ZIP_TRAFFIC each direction is one zlib stream for the whole connection, flushed
/// (sync flush) after every message. A request carries "cmd" (ServerCommand's number) and
/// "messageId"; its answer repeats both, with "success" (and "error" on a failure) and "servt" (the
/// server's time, milliseconds since 1970). A message from the server without a request is
/// handled by its "cmd" alone.
/// </summary>
public class ALNetwork
{
    /// <summary>
    /// Seconds a balancer that failed is left out of the choice.
    /// </summary>
    const float BalancerOffTimeout = 300f;
    /// <summary>
    /// Seconds to wait for an answer before a command is sent again, until the server config sets
    /// its own.
    /// </summary>
    const float WaitingCommandsTimeout = 45f;

    /// <summary>
    /// Commands whose answer is of no use once late: they are never sent again.
    /// </summary>
    static readonly List<ServerCommand> CommandsWithoutResending = new List<ServerCommand>
    {
        ServerCommand.Heartbeat,
        ServerCommand.Shoot,
    };

    /// <summary>
    /// Commands whose successful answer signs the connection in.
    /// </summary>
    static readonly List<ServerCommand> LoginCommands = new List<ServerCommand>
    {
        ServerCommand.Login,
        ServerCommand.LoginViaFacebook,
        ServerCommand.LoginViaTwitter,
        ServerCommand.LoginViaDeviceId,
        ServerCommand.LoginBasedOnWebSessionId,
        ServerCommand.LoginViaLauncherEvvitra,
        ServerCommand.SwitchToUserByItsName,
        ServerCommand.SwitchToUserByItsLogin,
    };

    static float _realtimeSinceStartup;
    static ALNetwork _instance;
    static AuthTypeManager _authTypeManager;

    readonly BalancedNetworkConnection _connection;
    readonly NetworkCommands _commands;
    readonly HeartbeatController _heartbeat;
    bool _authenticated;
    bool _restoreAuthAfterReconnect;

    /// <summary>
    /// Answers and notifications from the server: the data, the request it answers (null for a
    /// notification) and the milliseconds from sending to receiving.
    /// </summary>
    public static event Action<CommandData, CommandData, long> OnDataAsResponseReceived;
    public static event Action<CommandData> OnDataSent;
    /// <summary>
    /// Every balancer failed and the connection could not be restored.
    /// </summary>
    public static event Action OnConnectionRestoreFailed;
    /// <summary>
    /// The result of signing in again after the connection was restored: success and the server's
    /// error.
    /// </summary>
    public static event Action<bool, string> OnAuthRestored;

    /// <summary>
    /// Makes this the connection that the static members use.
    /// </summary>
    public ALNetwork(IEnumerable<string> balancers, int port, int policyPort, bool logging)
    {
        _connection = new BalancedNetworkConnection(balancers, port, policyPort, BalancerOffTimeout, AppGlobalVariables.ZIP_TRAFFIC, logging);
        _commands = new NetworkCommands(_connection, WaitingCommandsTimeout, CommandsWithoutResending, 0f, logging);
        _heartbeat = new HeartbeatController(_commands);

        _commands.OnDataAsResponseReceived += OnResponseReceived;
        _commands.OnDataSent += data =>
        {
            if (OnDataSent != null)
                OnDataSent(data);
        };
        _connection.OnConnectionRestoredAction += OnConnectionRestored;
        _connection.OnAllBalancersFailed += () =>
        {
            if (OnConnectionRestoreFailed != null)
                OnConnectionRestoreFailed();
        };

        if (_instance != null)
            _instance.Destroy();
        _instance = this;
        _realtimeSinceStartup = UnityEngine.Time.realtimeSinceStartup;
    }

    #region Initialisation

    public static bool IsInited
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Returns true only when this call made the connection; later calls keep the first one.
    /// </summary>
    public static bool InitIfNeeded(IEnumerable<string> balancers, int port, int policyPort, bool logging)
    {
        if (IsInited)
            return false;

        new ALNetwork(balancers, port, policyPort, logging);
        return true;
    }

    void Destroy()
    {
        _connection.Disconect();
        _commands.Destroy();
        _connection.Destroy();
    }

    #endregion

    #region Connection

    /// <summary>
    /// The engine's Time.realtimeSinceStartup as of this frame. Unlike the engine's clock it may
    /// be read from any thread, as the connecting threads do.
    /// </summary>
    public static float RealtimeSinceStartup
    {
        get { return _realtimeSinceStartup; }
    }

    public static bool IsTCPConnected
    {
        get { return IsInited && _instance._connection.IsConnected; }
    }

    public static bool IsTCPConnecting
    {
        get { return IsInited && _instance._connection.IsConnecting; }
    }

    public static bool IsRestoringConnection
    {
        get { return IsInited && _instance._connection.IsRestoringConnection; }
    }

    public static bool IsChangingBalancers
    {
        get { return IsInited && _instance._connection.IsChangingBalancers; }
    }

    public static bool AllBalancersFailed
    {
        get { return IsInited && _instance._connection.AllBalancersFailed; }
    }

    public static float RestoreConnectionProgress
    {
        get { return IsInited ? _instance._connection.RestoreConnectionProgress : 0f; }
    }

    /// <summary>
    /// The address of the balancer in use.
    /// </summary>
    public static string IP
    {
        get { return IsInited ? _instance._connection.IP : string.Empty; }
    }

    public static bool Logging
    {
        get { return IsInited && _instance._commands.Logging; }
        set
        {
            if (IsInited)
                _instance._commands.Logging = value;
        }
    }

    /// <summary>
    /// Opens the connection if it is not open, then signs in with the current AuthTypeManager
    /// unless already signed in. Reports true once connected and signed in (or connected, with no
    /// sign-in method set).
    /// </summary>
    public static void Connect(Action<bool> onResponse)
    {
        if (!IsInited)
        {
            UnityEngine.Debug.LogError("ALNetwork.Connect: the network is not initialised");
            if (onResponse != null)
                onResponse(false);
            return;
        }

        if (IsTCPConnected)
        {
            _instance.Authenticate(onResponse);
            return;
        }

        _instance._connection.Connect(success =>
        {
            if (!success)
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }
            _instance.Authenticate(onResponse);
        });
    }

    void Authenticate(Action<bool> onResponse)
    {
        if (_authenticated || _authTypeManager == null)
        {
            if (onResponse != null)
                onResponse(true);
            return;
        }

        _authTypeManager.StartAuthenticate((success, error) =>
        {
            if (onResponse != null)
                onResponse(success);
        });
    }

    /// <summary>
    /// Closes the connection and ends the session: a later Connect signs in anew. While the
    /// balancers are being changed only the connection is closed, and the session is signed in
    /// again on the new balancer.
    /// </summary>
    public static void Disconnect()
    {
        if (!IsInited)
            return;

        if (!IsChangingBalancers)
        {
            _instance._restoreAuthAfterReconnect = false;
            _authTypeManager = null;
        }
        else
        {
            _instance._restoreAuthAfterReconnect = _instance._authenticated;
        }
        _instance._authenticated = false;
        _instance._connection.Disconect();
    }

    public static void ChangeBalancer(int balancerInd, Action<bool> onResponse)
    {
        if (!IsInited)
        {
            if (onResponse != null)
                onResponse(false);
            return;
        }
        _instance._connection.ChangeBalancer(balancerInd, onResponse);
    }

    /// <summary>
    /// Called when the network is thought to be back: every balancer may be tried again.
    /// </summary>
    public static void AnticipateNetworkRestored()
    {
        if (IsInited)
            _instance._connection.AnticipateNetworkRestored();
    }

    public static void SetDisconnectionAdmittingTimeout(float delay)
    {
        if (IsInited)
            _instance._connection.SetDisconnectionAdmittingTimeout(delay);
    }

    /// <summary>
    /// Called every frame: reads what has arrived, sends late commands again and keeps the
    /// heartbeat.
    /// </summary>
    public static void Update()
    {
        _realtimeSinceStartup = UnityEngine.Time.realtimeSinceStartup;
        if (!IsInited)
            return;

        _instance._commands.Update();
        if (!IsTCPConnected && _instance._authenticated)
        {
            _instance._authenticated = false;
            _instance._restoreAuthAfterReconnect = true;
        }
        _instance._heartbeat.Update();
    }

    /// <summary>
    /// The connection came back after a drop or a change of balancer: the server knows nothing of
    /// this client on the new connection, so a session that was signed in is signed in again.
    /// </summary>
    void OnConnectionRestored()
    {
        bool hadSession = _authenticated || _restoreAuthAfterReconnect;
        _authenticated = false;
        _restoreAuthAfterReconnect = false;
        if (!hadSession || string.IsNullOrEmpty(AppGlobalVariables.ClientId))
            return;

        Action<bool, string> onRestored = (success, error) =>
        {
            if (success)
                _commands.ResendAllInProcessCommands();
            if (OnAuthRestored != null)
                OnAuthRestored(success, error);
        };

        if (_authTypeManager != null)
        {
            _authTypeManager.RestoreAuthSession(onRestored);
            return;
        }

        var data = NetworkCommandsProcessor.Instance.CreateLoginBasedOnPreviousSessionCommand(AppGlobalVariables.ClientId);
        Send(data, (responseData, requestData) =>
            onRestored(responseData.GetBool("success", false), responseData.GetString("error", string.Empty)));
    }

    #endregion

    #region Commands

    /// <summary>
    /// Sends the command; each callback gets the answer to it and the command itself.
    /// </summary>
    public static void Send(CommandData data, params NetworkCommands.SendToServerResponseDelegate[] onResponse)
    {
        if (!IsInited)
        {
            UnityEngine.Debug.LogError("ALNetwork.Send: the network is not initialised, command = " + data.GetServerCommand());
            return;
        }
        _instance._commands.Send(data, onResponse);
    }

    void OnResponseReceived(CommandData responseData, CommandData requestData, long delay)
    {
        if (requestData != null && requestData.ContainsServerCommand() &&
            LoginCommands.Contains(requestData.GetServerCommand()) && responseData.GetBool("success", false))
        {
            _authenticated = true;
        }

        if (OnDataAsResponseReceived != null)
            OnDataAsResponseReceived(responseData, requestData, delay);
    }

    public static IEnumerable<CommandData> CommandsUnderWaiting
    {
        get { return IsInited ? _instance._commands.CommandsUnderWaiting : new CommandData[0]; }
    }

    public static string OldestCommandId
    {
        get { return IsInited ? _instance._commands.OldestCommandId : string.Empty; }
    }

    /// <summary>
    /// Milliseconds since startup when the waiting command was sent, or -1.
    /// </summary>
    public static long GetSentTime(string messageId)
    {
        return IsInited ? _instance._commands.GetSentTime(messageId) : -1;
    }

    public static void SetWaitingCommandsTimeout(float timeout)
    {
        if (IsInited)
            _instance._commands.SetWaitingCommandsTimeout(timeout);
    }

    public static void SetMinDelayBetweenCommands(float delay)
    {
        if (IsInited)
            _instance._commands.SetMinDelayBetweenCommands(delay);
    }

    #endregion

    #region Authentication

    /// <summary>
    /// The sign-in method used by Connect. Set before connecting.
    /// </summary>
    public static AuthTypeManager AuthTypeManager
    {
        get { return _authTypeManager; }
        set { _authTypeManager = value; }
    }

    public static AuthType AuthType
    {
        get { return _authTypeManager != null ? _authTypeManager.Type : AuthType.UNKNOWN; }
    }

    /// <summary>
    /// Connected and signed in.
    /// </summary>
    public static bool IsAuthenticated
    {
        get { return IsInited && _instance._authenticated && IsTCPConnected; }
    }

    public static bool HasLoginCreatedAccount
    {
        get { return _authTypeManager != null && _authTypeManager.HasLoginCreatedAccount; }
    }

    public static bool GameMasterAuthInProcess
    {
        get
        {
            var manager = _authTypeManager as LoginPassAuthManager;
            return manager != null && manager.GameMasterAuthInProcess;
        }
    }

    public static bool GameMasterVisitingAccount
    {
        get
        {
            var manager = _authTypeManager as LoginPassAuthManager;
            return manager != null && manager.GameMasterVisitingAccount;
        }
    }

    /// <summary>
    /// Gives the login and password to the password sign-in, which is made the current method
    /// if it is not. The callback gets the answer to the login.
    /// </summary>
    public static void SetLoginPassword(string login, string password, Action<bool, string> onLoginCommandResponse)
    {
        LoginPassManager().SetLoginPass(login, password, onLoginCommandResponse);
    }

    public static void SetRegistrationParams(string login, string password, string email, string nick, Action<bool, string> onLoginCommandResponse)
    {
        LoginPassManager().SetRegistrationParams(login, password, email, nick, onLoginCommandResponse);
    }

    static LoginPassAuthManager LoginPassManager()
    {
        var manager = _authTypeManager as LoginPassAuthManager;
        if (manager == null)
        {
            manager = new LoginPassAuthManager();
            _authTypeManager = manager;
        }
        return manager;
    }

    #endregion
}
