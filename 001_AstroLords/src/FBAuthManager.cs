using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Signs in with the access token of a social network session: the session is asked for first and
/// the login goes out when its token comes. Without a session the sign-in fails when the
/// network answers so.
/// </summary>
public class FBAuthManager : AuthTypeManager
{
	string _token;

	// ============================================================================
	public override AuthType Type
	{
		get { return AuthType.FACEBOOK; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		FacebookController.LoginSuccessfulEvent += OnFacebookLogin;
		FacebookController.LoginFailedEvent += OnFacebookLoginFailed;
		FacebookController.Instance.Login();
		return true;
	}

	// ============================================================================
	void OnFacebookLogin( string accessToken )
	{
		Unsubscribe();
		_token = accessToken;
		SendLogin();
	}

	// ============================================================================
	void OnFacebookLoginFailed()
	{
		Unsubscribe();

		// Authentication via Facebook had failed, stop login process
		if( _onResponse != null )
			_onResponse(false, string.Empty);
	}

	// ============================================================================
	void Unsubscribe()
	{
		FacebookController.LoginSuccessfulEvent -= OnFacebookLogin;
		FacebookController.LoginFailedEvent -= OnFacebookLoginFailed;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("token", _token);
	}
}
