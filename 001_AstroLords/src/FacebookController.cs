using System;

/// <summary>
/// The game's side of the social network sign-in. The network's own sign-in is outside this client:
/// here nothing is opened, so no session starts and invites are not sent.
/// </summary>
public class FacebookController
{
    private static readonly FacebookController _instance = new FacebookController();

    public static FacebookController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Raised with the access token when a sign-in succeeds.
    /// </summary>
    public static event Action<string> LoginSuccessfulEvent;

    /// <summary>
    /// Raised when a sign-in ends without a session.
    /// </summary>
    public static event Action LoginFailedEvent;

    public bool IsInit { get; private set; }

    public bool IsLoggedIn { get; private set; }

    /// <summary>
    /// Called when the game has signed in to its server; the social part is ready from then on.
    /// </summary>
    public void OnLoginComplete()
    {
        IsInit = true;
    }

    /// <summary>
    /// Asks the network for a session. None is opened here: LoginFailedEvent is raised, a frame
    /// later, as the network's answer comes after the call.
    /// </summary>
    public void Login()
    {
        UnityEngine.Debug.Log("FacebookController.Login: social sign-in is not available");
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            if (LoginFailedEvent != null)
                LoginFailedEvent();
        });
    }

    /// <summary>
    /// Ends the session; with unlink the account's link to the network is dropped as well.
    /// </summary>
    public void Logout(bool unlink)
    {
        IsLoggedIn = false;
        FacebookModel.Instance.OnLoggedOut();
    }

    /// <summary>
    /// An invite needs a session; without one the answer is false.
    /// </summary>
    public void InviteFriend(string friendId, Action<bool> onDone)
    {
        if (onDone != null)
            onDone(false);
    }
}
