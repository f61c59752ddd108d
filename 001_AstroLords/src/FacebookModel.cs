using System.Collections.Generic;
using AstroLords.Observers;

/// <summary>
/// The player's Facebook link: whether a Facebook session is open and the Facebook friends shown
/// in the social friends lists.
/// </summary>
public class FacebookModel : Observable
{
	private static FacebookModel _instance;

	public static FacebookModel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FacebookModel();
			}
			return _instance;
		}
	}

	public readonly List<SocialFriendModel> _friendsList = new List<SocialFriendModel>();

	public bool IsLoggedIn { get; private set; }

	//------------------------------------------------------------------
	/// <summary>
	/// A closed session takes its friends with it.
	/// </summary>
	public void SetLoggedIn(bool loggedIn)
	{
		IsLoggedIn = loggedIn;
		if (!loggedIn)
		{
			_friendsList.Clear();
		}
		NotifyObservers();
	}
	//------------------------------------------------------------------
	/// <summary>
	/// Called once the game's quests are known after the game login, so each friend's invite
	/// reward is looked up again.
	/// </summary>
	public static void OnLoggedIn()
	{
		foreach (SocialFriendModel friend in Instance._friendsList)
		{
			friend.UpdateRewardQuest();
		}
		Instance.NotifyObservers();
	}
}
