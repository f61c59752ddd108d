/*
 * Runs login/password, registration and game-master account switching through the AuthTypeManager
 * login flow. The Set* methods store credentials and a one-shot callback. If StartAuthenticate
 * found no credentials and left _isWaitingLoginPass set, the next Set* call sends the login
 * immediately. AddLoginCommandData builds the request from the stored mode and then clears login
 * and password. OnLoginResponse reports success and error to the stored callback once, and goes
 * back to waiting after a failed login that was not a session restore.
 */
using Astrolords.Datatypes;

public class LoginPassAuthManager : AuthTypeManager
{
	/// <summary>
	/// Set when StartAuthenticate ran before any credentials were stored, and again after a failed
	/// ordinary login; the next Set* call then sends the login.
	/// </summary>
	bool	_isWaitingLoginPass;
	string	_login;
	string	_pass;
	string	_email;
	string	_nick;
	bool	_registration;
	bool	_gameMasterAuth;
	Assets.Scripts.AstroLords.Config.AuthType _gameMasterAuthType;
	System.Action<bool, string> _onLoginCommandResponse;

	// ============================================================================
	public LoginPassAuthManager()
	{
	}

	// ============================================================================
	public override Assets.Scripts.AstroLords.Config.AuthType Type
	{
		get { return Assets.Scripts.AstroLords.Config.AuthType.LOGIN; }
	}

	// ============================================================================
	public bool GameMasterVisitingAccount
	{
		get { return _gameMasterAuth; }
	}

	// ============================================================================
	bool AuthDataEntered
	{
		// Enough to log in when a login is stored, or in game-master mode when a nick is stored.
		// Since AddLoginCommandData clears _login, a second attempt after sending needs new
		// credentials unless it is a nick-based game-master switch.
		get { return !string.IsNullOrEmpty(_login) || (_gameMasterAuth && !string.IsNullOrEmpty(_nick)); }
	}

	// ============================================================================
	public bool GameMasterAuthInProcess
	{
		get { return _gameMasterAuth; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		if( AuthDataEntered )
			SendLogin();
		else
			_isWaitingLoginPass = true;

		return true;
	}

	// ============================================================================
	public void SetLoginPass( string login, string pass, System.Action<bool, string> onLoginCommandResponse=null )
	{
		_login = login;
		_pass = pass;
		// Switches back to an ordinary login, dropping any registration or game-master mode left
		// from earlier calls.
		_registration = false;
		_gameMasterAuth = false;
		_onLoginCommandResponse = onLoginCommandResponse;

		if( _isWaitingLoginPass )
			SendLogin();

		// Cleared after sending, so a later Set* call only stores data and does not send a second
		// login.
		_isWaitingLoginPass = false;
	}

	// ============================================================================
	public void SetRegistrationParams( string login, string pass, string email, string nick, System.Action<bool, string> onLoginCommandResponse=null )
	{
		_login = login;
		_pass = pass;
		_email = email;
		_nick = nick;
		_registration = true;
		_gameMasterAuth = false;
		_onLoginCommandResponse = onLoginCommandResponse;

		if( _isWaitingLoginPass )
			SendLogin();

		_isWaitingLoginPass = false;
	}

	// ============================================================================
	public void SetGameMasterAuth()
	{
		// Only sets the mode flag; the stored login or nick decides which switch command
		// AddLoginCommandData sends.
		_gameMasterAuth = true;
	}

	// ============================================================================
	public void SetGameMasterAuthByName( string nick, System.Action<bool, string> onLoginCommandResponse=null )
	{
		// An empty login makes AddLoginCommandData choose the switch-by-name command.
		_login = string.Empty;
		_pass = string.Empty;
		_email = string.Empty;
		_nick = nick;
		_registration = false;
		_gameMasterAuth = true;
		_onLoginCommandResponse = onLoginCommandResponse;

		if( _isWaitingLoginPass )
			SendLogin();

		_isWaitingLoginPass = false;
	}

	// ============================================================================
	public void SetGameMasterAuthByLogin( string login, Assets.Scripts.AstroLords.Config.AuthType authType, System.Action<bool, string> onLoginCommandResponse=null )
	{
		_login = login;
		_pass = string.Empty;
		_email = string.Empty;
		_nick = string.Empty;
		_registration = false;
		_gameMasterAuth = true;
		_gameMasterAuthType = authType;
		_onLoginCommandResponse = onLoginCommandResponse;

		if( _isWaitingLoginPass )
			SendLogin();

		_isWaitingLoginPass = false;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		if( _gameMasterAuth )
		{
			// In game-master mode a non-empty login wins over the nick; SetGameMasterAuthByLogin
			// clears the nick and SetGameMasterAuthByName clears the login to keep the choice
			// unambiguous.
			if( !string.IsNullOrEmpty(_login) )
			{
				// ЗАЙТИ ПОД ИГРОКОМ ПО ЛОГИНУ
				data.SetCommand(ServerCommand.SwitchToUserByItsLogin);
				data.SetString("login", _login);
				data.SetInt("type", (int)_gameMasterAuthType);

			} else
			{
				// ЗАЙТИ ПОД ИГРОКОМ ПО НИКУ
				data.SetCommand(ServerCommand.SwitchToUserByItsName);
				data.SetString("username", _nick);
			}

		} else // ОБЫЧНЫЙ ЛОГИН
		{
			data.SetString("name", _login);
			data.SetString("password", _pass);
			// Registration is the ordinary login request with extra fields and autoCreate set.
			if( _registration )
			{
				data.SetString("email", _email);
				data.SetString("username", _nick);
				data.SetBool("autoCreate", true);
			}
		}

		// Login and password are not kept after the request is built; email, nick and the mode
		// flags stay.
		_login = string.Empty;
		_pass = string.Empty;
	}

	// ============================================================================
	protected override void OnLoginResponse( CommandData responseData, CommandData requestData )
	{
		base.OnLoginResponse(responseData, requestData);

		// Missing fields read as failure with an empty error.
		bool success = responseData.GetBool("success", false);
		string error = responseData.GetString("error", string.Empty);

		// A wrong password is reported to the caller as the general AUTH_ERROR code.
		if( error == "WRONG_PASSWORD" )
			error = "AUTH_ERROR";

		// Only a successful registration request marks the account as newly created.
		if( _registration && success )
			HasLoginCreatedAccount = true;

		if( _onLoginCommandResponse != null )
			_onLoginCommandResponse(success, error);
		// The callback is dropped after one use, so a later response without a new Set* call
		// reports to nobody.
		_onLoginCommandResponse = null;

		// A failed ordinary login waits for new credentials, but a failed restore of an existing
		// session does not.
		if( !success && !IsRestoringAuthSession )
			_isWaitingLoginPass = true;
	}

	// ============================================================================
	protected override bool MultipleTriesForSendingLoginCommand
	{
		get { return true; }
	}
}
