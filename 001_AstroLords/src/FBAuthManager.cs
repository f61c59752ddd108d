using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Signs in with the access token of a social network session: the session is asked for first and
/// the login goes out when its token comes. Without a session the sign-in fails at once.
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
		FacebookController.Instance.Login();
		if( !FacebookController.Instance.IsLoggedIn )
		{
			FacebookController.LoginSuccessfulEvent -= OnFacebookLogin;
			if( _onResponse != null )
				_onResponse(false, string.Empty);
			return false;
		}
		return true;
	}

	// ============================================================================
	void OnFacebookLogin( string accessToken )
	{
		FacebookController.LoginSuccessfulEvent -= OnFacebookLogin;
		_token = accessToken;
		SendLogin();
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("token", _token);
	}
}
