/*
 * Logs in through Twitter by opening a site page in the browser with a fresh random client id. It
 * then polls a check address with the same id until that address returns a token and secret. Each
 * poll is a new coroutine on MonoBehaviourInstance, which waits one second after an empty or
 * failed answer and starts the next. The shared _waitTokenCount ends the chain with a failure. A
 * successful answer is parsed from JSON, and the login is sent as a Twitter login command carrying
 * the token and secret.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;

public class TwitterAuthManager : AuthTypeManager
{
	/// <summary>
	/// Each poll is one HTTP request and the polls are spaced one second apart, so this caps the number of
	/// requests, not seconds.
	/// </summary>
	const int MaxWaitTokenCount = 60;

	/// <summary>
	/// Reset by StartAuthenticate and shared by every coroutine in one polling chain.
	/// </summary>
	int _waitTokenCount = 0;
	string _twitterToken;
	string _twitterSecret;

	// ============================================================================
	public TwitterAuthManager()
	{
		if( UnityEngine.Application.platform != UnityEngine.RuntimePlatform.LinuxPlayer && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.OSXEditor &&
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.OSXPlayer && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.OSXWebPlayer && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsEditor && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsPlayer && 
			UnityEngine.Application.platform != UnityEngine.RuntimePlatform.WindowsWebPlayer )
			UnityEngine.Debug.LogError("Twitter auth on this platform is not implemented");
	}

	// ============================================================================
	public override AuthType Type
	{
		get { return AuthType.TWITTER; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		_waitTokenCount = 0;

		// The GUID ties the browser sign-in to this client's polls; both addresses carry the same
		// cid.
		string temp_id = System.Guid.NewGuid().ToString();
		string temp_url = "https://game-site.example/auth/social/twitter?cid=" + temp_id;
		UnityEngine.Application.OpenURL(temp_url);

		// Loop timer waiting for server response with session id
		string WaitTokenUrl = "https://game-site.example/ajax/clientAuthCheck?cid=" + temp_id;
		MonoBehaviourInstance.Instance.StartCoroutine(WaitingToken(WaitTokenUrl));

		return true;
	}

	// ============================================================================
	System.Collections.IEnumerator WaitingToken( string waitTokenUrl )
	{
		UnityEngine.WWW www = new UnityEngine.WWW(waitTokenUrl);
		yield return www;
		// Counted before the answer is read, so when the count reaches MaxWaitTokenCount the login
		// fails without parsing that answer.
		_waitTokenCount++;

		if( _waitTokenCount >= MaxWaitTokenCount )
		{
			UnityEngine.Debug.Log("NO_TWITTER_TOKEN");
			
			// Authentication via Twitter had failed, stop login process
			if( _onResponse != null )
				_onResponse(false, string.Empty);
			yield break;
		}

		// Check for responce
		if( www.error.IsNullOrEmpty() && !www.text.IsNullOrEmpty() )
		{
			// A reply counts only when there is no error and some text; the JSON must hold token
			// and secret fields.
			CommandData in_data = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing twitter token");
			_twitterToken = in_data.GetString("token");
			_twitterSecret = in_data.GetString("secret");

			SendLogin();

		} else
		{
			yield return new UnityEngine.WaitForSeconds(1f);
			// Instead of looping, each poll starts a fresh coroutine and this one ends.
			MonoBehaviourInstance.Instance.StartCoroutine( WaitingToken(waitTokenUrl) );
		}
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		// Replaces the command the base class set up with the Twitter-specific login command.
		data.SetCommand(ServerCommand.LoginViaTwitter);
		data.SetString("token", _twitterToken);
		data.SetString("tokenSecurity", _twitterSecret);
	}

	// ============================================================================
	protected override void OnLoginResponse( CommandData responseData, CommandData requestData )
	{
		base.OnLoginResponse(responseData, requestData);
	}
}
