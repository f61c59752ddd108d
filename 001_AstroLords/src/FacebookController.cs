using System;
using UnityEngine;

/// <summary>
/// Opens and closes the player's Facebook session and sends invites to Facebook friends. The
/// client carries no Facebook platform layer, so a session never opens here: Login reports
/// nothing and invites answer false.
/// </summary>
public class FacebookController
{
	private static FacebookController _instance;

	public static FacebookController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FacebookController();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Told the access token of a newly opened session.
	/// </summary>
	public static event Action<string> LoginSuccessfulEvent;

	public bool IsInit { get; private set; }

	//------------------------------------------------------------------
	/// <summary>
	/// Called after the game login: the link is ready for a Facebook login.
	/// </summary>
	public void OnLoginComplete()
	{
		IsInit = true;
	}
	//------------------------------------------------------------------
	public void Login()
	{
		if (!IsInit)
		{
			return;
		}
		Debug.Log("FacebookController.Login: no Facebook session can be opened on this platform");
	}
	//------------------------------------------------------------------
	/// <summary>
	/// Closes the session. keepInitialized is true when the player closes it from the settings;
	/// on the game logout the link is reset until the next game login.
	/// </summary>
	public void Logout(bool keepInitialized)
	{
		FacebookModel.Instance.SetLoggedIn(false);
		IsInit = IsInit && keepInitialized;
	}
	//------------------------------------------------------------------
	/// <summary>
	/// An invite needs an open Facebook session, so it is never sent here.
	/// </summary>
	public void InviteFriend(string friendId, Action<bool> onResponse)
	{
		if (onResponse != null)
		{
			onResponse(false);
		}
	}
}
