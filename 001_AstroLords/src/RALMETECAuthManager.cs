/*
 * Logs in through RALMETECManager. StartAuthenticate asks it to log in; on any error text it
 * reports failure with an empty message and returns false, and otherwise it sends the login at
 * once. AddLoginCommandData takes the credentials from RALMETECManager.
 */
using Astrolords.Datatypes;

public class RALMETECAuthManager : AuthTypeManager
{
	// ============================================================================
	public RALMETECAuthManager()
	{
	}

	// ============================================================================
	public override Assets.Scripts.AstroLords.Config.AuthType Type
	{
		get { return Assets.Scripts.AstroLords.Config.AuthType.RALMETEC; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		// A null or empty string from Login means success; anything else is treated as an error.
		string error = RALMETECManager.Instance.Login();
		if( !string.IsNullOrEmpty(error) )
		{
			if( _onResponse != null )
				_onResponse(false, string.Empty);
			return false;
		}

		SendLogin();
		return true;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		// The server gets the game login and the hashed password held by RALMETECManager, never a plain
		// password.
		string game_login = RALMETECManager.Instance.GameLogin;
		string pass_md5 = RALMETECManager.Instance.PassMd5;
		data.SetString("name", game_login);
		data.SetString("password", pass_md5);
	}
}
