/*
 * Supplies a Google token to the shared AuthTypeManager login flow. StartAuthenticate only runs
 * the base start checks. The token arrives through OnAuthViaGoogleSuccessfulOrFailed, which
 * unsubscribes from PlayGameServicesContoller and stores the token. It then either reports failure
 * or sends the login, and AddLoginCommandData fills that login's payload with the stored token.
 */
using Astrolords.Datatypes;

public class GoogleAuthManager : AuthTypeManager
{
	string _token;
	// ============================================================================
	public GoogleAuthManager()
	{
		// Only the Android and iOS players are supported; on other platforms the manager is still
		// built, but an error is logged.
		if( UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer )
			UnityEngine.Debug.LogError("Google auth on this platform is not implemented");
	}

	// ============================================================================
	public override Assets.Scripts.AstroLords.Config.AuthType Type
	{
		get { return Assets.Scripts.AstroLords.Config.AuthType.GOOGLE; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		return true;
	}

	// ============================================================================
	void Unsubscribe()
	{
		PlayGameServicesContoller.OnAuthSuccesfullOrFailed -= OnAuthViaGoogleSuccessfulOrFailed;
	}

	// ============================================================================
	void OnAuthViaGoogleSuccessfulOrFailed( string token )
	{
		Unsubscribe();

		_token = token;

		if( string.IsNullOrEmpty(token) )
		{
			// Google auth had failed
			if( _onResponse != null )
				_onResponse(false, token);
			return;
		}

		SendLogin();
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("token", _token);
	}
}
