using System;
using System.Collections.Generic;
using AstroLords.Observers;

/// <summary>
/// The chat state of the signed-in player: the open channels, the users met in them, the selected
/// channel and the mute flags. Channel list and message changes are told through
/// ChannelObservable.
/// </summary>
public static class ChatModel
{
	public static event Action<ChatChanel> OnChatChanelSelected;

	public static readonly Observable ChannelObservable = new Observable();

	public static bool IsChatMuted;
	public static bool IsSystemMessagesMuted;
	public static bool IsJoinMessagesMuted;
	public static bool IsOtherLangsMessagesMuted;

	private static List<ChatChanel> _allChanelList = new List<ChatChanel>();
	private static List<ChatUser> _allChatUsersList = new List<ChatUser>();
	private static ChatChanel _selectedChatChanel;

	//------------------------------------------------------------------
	public static List<ChatChanel> AllChanelList
	{
		get { return _allChanelList; }
	}
	//------------------------------------------------------------------
	/// <summary>
	/// Users that take part in at least one channel; channels add them as they are joined.
	/// </summary>
	public static List<ChatUser> AllChatUsersList
	{
		get { return _allChatUsersList; }
	}
	//------------------------------------------------------------------
	public static ChatChanel SelectedChatChanel
	{
		get { return _selectedChatChanel; }
		set
		{
			_selectedChatChanel = value;
			if (OnChatChanelSelected != null)
			{
				OnChatChanelSelected(_selectedChatChanel);
			}
		}
	}
	//------------------------------------------------------------------
	public static ChatChanel BroadcastChannel
	{
		get { return GetChannel(ChatController.ChatType.Broadcast); }
	}
	//------------------------------------------------------------------
	/// <summary>
	/// Called on login: starts with no channels and reads the mute flags kept in the settings.
	/// </summary>
	public static void Init()
	{
		Clear();

		IsChatMuted = false;
		IsSystemMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted);
		IsJoinMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted);
		IsOtherLangsMessagesMuted = SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted);

		ChatController.OnNewMessage -= OnNewMessage;
		ChatController.OnNewMessage += OnNewMessage;
	}
	//------------------------------------------------------------------
	public static void OnLogout()
	{
		ChatController.OnNewMessage -= OnNewMessage;
		Clear();
	}
	//------------------------------------------------------------------
	static void Clear()
	{
		_allChanelList.Clear();
		_allChatUsersList.Clear();
		_selectedChatChanel = null;
		ChannelObservable.NotifyObservers();
	}
	//------------------------------------------------------------------
	// Every message the controller passes on is kept in the channel it was sent to.
	static void OnNewMessage(ChatMessage message)
	{
		if (message.SubscriberToMessage != null)
		{
			message.SubscriberToMessage.AddMessage(message);
		}
	}
	//------------------------------------------------------------------
	public static void AddToAllChanelList(ChatChanel chanel)
	{
		if (chanel == null || _allChanelList.Contains(chanel))
		{
			return;
		}
		_allChanelList.Add(chanel);
		ChannelObservable.NotifyObservers();
	}
	//------------------------------------------------------------------
	/// <summary>
	/// Takes the channel out of the list and out of its users' lists; a removed selected channel
	/// gives the selection back to the broadcast channel. A null channel is ignored.
	/// </summary>
	public static void RemoveFromAllChanelList(ChatChanel chanel)
	{
		if (chanel == null || !_allChanelList.Remove(chanel))
		{
			return;
		}
		chanel.RemoveAllUsersFromThisChat();

		if (_selectedChatChanel == chanel)
		{
			SelectedChatChanel = BroadcastChannel;
		}
		ChannelObservable.NotifyObservers();
	}
	//------------------------------------------------------------------
	public static void AddToAllChatUsersList(ChatUser user)
	{
		if (!_allChatUsersList.Contains(user))
		{
			_allChatUsersList.Add(user);
		}
	}
	//------------------------------------------------------------------
	public static bool ChannelExists(string name)
	{
		foreach (ChatChanel chanel in _allChanelList)
		{
			if (chanel.Name == name)
			{
				return true;
			}
		}
		return false;
	}
	//------------------------------------------------------------------
	public static ChatChanel GetChannel(string chatId)
	{
		foreach (ChatChanel chanel in _allChanelList)
		{
			if (chanel.ChatId == chatId)
			{
				return chanel;
			}
		}
		return null;
	}
	//------------------------------------------------------------------
	/// <summary>
	/// The first channel of the given type, or null.
	/// </summary>
	public static ChatChanel GetChannel(ChatController.ChatType type)
	{
		foreach (ChatChanel chanel in _allChanelList)
		{
			if (chanel.TypeChat == type)
			{
				return chanel;
			}
		}
		return null;
	}
	//------------------------------------------------------------------
	/// <summary>
	/// The private channel with the named player (names compare without case), or null.
	/// </summary>
	public static ChatChanel GetPrivateChannel(string userName)
	{
		foreach (ChatChanel chanel in _allChanelList)
		{
			if (chanel.TypeChat == ChatController.ChatType.Personal && string.Equals(chanel.ChatId, userName, StringComparison.OrdinalIgnoreCase))
			{
				return chanel;
			}
		}
		return null;
	}
}
