/*
 * Logs in with a Steam access token. StartAuthenticate subscribes to SteamController's success and
 * failure events and asks for an auth key. Whichever event fires first unsubscribes both, then
 * either stores the token and sends the login or reports failure. Failed server responses resend
 * the same login up to MaxLoginResendAmount times before the base class sees the failure.
 */
using Astrolords.Datatypes;

public class SteamAuthManager : AuthTypeManager
{
	const int MaxLoginResendAmount = 10;

	string _token;
	/// <summary>
	/// Counts failed responses over the lifetime of this object; StartAuthenticate does not reset
	/// it.
	/// </summary>
	int _loginResendCount = 0;

	// ============================================================================
	public SteamAuthManager()
	{
		// Only the desktop players and editors are supported; other platforms log an error but
		// still construct the manager.
		if( UnityEngine.Application.platform != UnityEngine.RuntimePlatform.LinuxPlayer &&
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.OSXEditor &&
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.OSXPlayer &&
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsEditor &&
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsPlayer )
			UnityEngine.Debug.LogError("Steam auth on this platform is not implemented");
	}

	// ============================================================================
	public override Assets.Scripts.AstroLords.Config.AuthType Type
	{
		get { return Assets.Scripts.AstroLords.Config.AuthType.STEAM; }
	}


	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		SteamController.LoginSuccessfulEvent += OnLoginViaSteamSuccessful;
		SteamController.LoginFalledEvent += OnLoginViaSteamCancelled;
		SteamController.GetAuthKeyAfterInitialized(null);

		return true;
	}

	// ============================================================================
	void OnLoginViaSteamSuccessful( string accessToken )
	{
		Unsubscribe();
		_token = accessToken;
		SendLogin();
	}

	// ============================================================================
	void OnLoginViaSteamCancelled( string error )
	{
		Unsubscribe();

		// Authentication via Steam had failed, stop login process
		if( _onResponse != null )
			_onResponse(false, string.Empty);
	}

	// ============================================================================
	void Unsubscribe()
	{
		SteamController.LoginSuccessfulEvent -= OnLoginViaSteamSuccessful;
		SteamController.LoginFalledEvent -= OnLoginViaSteamCancelled;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("token", _token);
	}

	// ============================================================================
	protected override void OnLoginResponse( CommandData responseData, CommandData requestData )
	{
		bool login_success = responseData.GetBool("success", false);

		if( login_success )
		{
			base.OnLoginResponse(responseData, requestData);
			return;
		}

		// Example: with the limit at 10, failures 1 to 10 each resend the login, and the 11th
		// failure is passed to the base class.
		_loginResendCount++;
		if( _loginResendCount > MaxLoginResendAmount )
		{
			base.OnLoginResponse(responseData, requestData);
			return;
		}

		SendLogin();
	}
}
