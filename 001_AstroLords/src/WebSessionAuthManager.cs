/*
 * Logs in with a session id supplied by the hosting web page. StartAuthenticate subscribes to
 * WebLoginReceiver, starts a 15-second timeout coroutine and calls the page's getClientIdForGame
 * function. A received id unsubscribes and sends a login-by-web-session command carrying it. The
 * timeout reports failure only if no id arrived, and in every case clears the waiting flag and
 * unsubscribes.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System.Collections;

public class WebSessionAuthManager : AuthTypeManager
{
	/// <summary>
	/// The auth type is chosen by the caller, so one class serves several web-session logins.
	/// </summary>
	AuthType _type;
	WebLoginReceiver _webLoginListener;

	bool _isWaitingWebResponse;
	bool _webResponseReceived;
	string _sessionId;

	// ============================================================================
	public WebSessionAuthManager( AuthType type, WebLoginReceiver webLoginListener )
	{
		_type = type;
		// Only the web player platforms are supported; elsewhere an error is logged.
		if( Application.platform != RuntimePlatform.OSXWebPlayer && 
			Application.platform != RuntimePlatform.WindowsWebPlayer )
			Debug.LogError("Web session auth on this platform is not implemented");

		_webLoginListener = webLoginListener;
	}

	// ============================================================================
	public override AuthType Type
	{
		get { return _type; }
	}

	// ============================================================================
	public override bool StartAuthenticate( System.Action<bool, string> onResponse )
	{
		if( !base.StartAuthenticate(onResponse) )
			return false;

		// Subscribe for response from web
		_webLoginListener.OnWebLoginReceived += OnSessionIdReceivedFromWeb;
		_isWaitingWebResponse = true;
		_webResponseReceived = false;

		// Start web response receive timeout
		MonoBehaviourInstance.Instance.StartCoroutine( WaitingWebResponceTimeout() );

		// Query session id from site
		Application.ExternalCall("getClientIdForGame");

		return true;
	}

	// ============================================================================
	IEnumerator WaitingWebResponceTimeout()
	{
		yield return new WaitForSeconds(15);
		// Checked only after the full 15 seconds, even if the id came earlier; in that case the
		// failure callback is skipped.
		if( !_webResponseReceived )
		{
			// No session id received from web, stop login process
			if( _onResponse != null )
				_onResponse(false, string.Empty);
		}
		_isWaitingWebResponse = false;
		Unsubscribe();
	}

	// ============================================================================
	void OnSessionIdReceivedFromWeb( string sessionId )
	{
		Unsubscribe();

		_isWaitingWebResponse = false;
		_webResponseReceived = true;

		_sessionId = sessionId;

		SendLogin();
	}

	// ============================================================================
	void Unsubscribe()
	{
		_webLoginListener.OnWebLoginReceived -= OnSessionIdReceivedFromWeb;
	}

	// ============================================================================
	protected override void AddLoginCommandData( CommandData data )
	{
		data.SetCommand(ServerCommand.LoginBasedOnWebSessionId);
		data.SetString("siteClientId", _sessionId);
	}
}
