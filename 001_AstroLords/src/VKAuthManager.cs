/*
 * Logs in with a VK token. StartAuthenticate asks StandaloneVKController.Login for one; on success
 * it stores the token and sends the login, and on failure it reports false with an empty message.
 * OnVKAuthTokenReceivedOnMobile handles a token delivered by other means the same way and treats a
 * null or empty token as failure. AddLoginCommandData sends whichever token was stored last.
 */
using Astrolords.Datatypes;

public class VKAuthManager : AuthTypeManager
{
	string _token;

	// ============================================================================
	public VKAuthManager()
	{
	}

	// ============================================================================
	public override Assets.Scripts.AstroLords.Config.AuthType Type
	{
		get { return Assets.Scripts.AstroLords.Config.AuthType.VK; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		StandaloneVKController.Login( delegate(bool success, string token)
		{
			if( success )
			{
				_token = token;
				SendLogin();

			} else 
				// Authentication via VK had failed, stop login process
				if( _onResponse != null )
					_onResponse(false, string.Empty);
		});

		// Returns true once the VK login has started; the outcome arrives later through the
		// callback.
		return true;
	}

	// ============================================================================
	void OnVKAuthTokenReceivedOnMobile( string token )
	{
		_token = token;
		if( string.IsNullOrEmpty(token) )
		{
			UnityEngine.Debug.Log("NO_VK_TOKEN");
			
			// VK auth had failed
			if( _onResponse != null )
				_onResponse(false, string.Empty);

		} else
			SendLogin();
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetString("token", _token );
	}

	// ============================================================================
	protected override void OnLoginResponse( CommandData responseData, CommandData requestData )
	{
		base.OnLoginResponse(responseData, requestData);
	}
}
