using System.Collections.Generic;

/// <summary>
/// The player's state on the social network: signed in or not, and the friends list shown for
/// invites.
/// </summary>
public class FacebookModel
{
    private static readonly FacebookModel _instance = new FacebookModel();

    public static FacebookModel Instance
    {
        get { return _instance; }
    }

    public List<SocialFriendModel> _friendsList = new List<SocialFriendModel>();

    public bool IsLoggedIn { get; private set; }

    /// <summary>
    /// Called once the game has signed in to its own server: a social session that was opened
    /// before counts from now on.
    /// </summary>
    public static void OnLoggedIn()
    {
        _instance.IsLoggedIn = FacebookController.Instance.IsLoggedIn;
    }

    public void OnLoggedOut()
    {
        IsLoggedIn = false;
        _friendsList.Clear();
    }
}
