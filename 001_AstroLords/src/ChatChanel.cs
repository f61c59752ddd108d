using System.Collections;
using System.Collections.Generic;
using Arena;

/// <summary>
/// One chat channel: the broadcast channel, a private talk with one player, or a battle group
/// (lobby, the whole battle, one team). Channels put themselves into ChatModel when created.
/// </summary>
public class ChatChanel
{
	public enum ChanelType
	{
		Broadcast,
		Private,
		BattleLobby,
		AllUsersInBattle,
		BattleTeam
	}

	/// <summary>
	/// Short names of the chat types the channels are compared with.
	/// </summary>
	public static class Type
	{
		public const ChatController.ChatType Privat = ChatController.ChatType.Personal;
	}

	private const string BroadcastChatKey = "ARENA_BROADCAST_CHAT";

	private readonly List<ChatUser> _users = new List<ChatUser>();
	private readonly List<ChatMessage> _messagesList = new List<ChatMessage>();

	public string ChatId { get; private set; }
	public string Name { get; private set; }
	public ChatController.ChatType TypeChat { get; private set; }
	public ChanelType TypeChanel { get; private set; }
	public long LastMessageTime { get; private set; }

	//------------------------------------------------------------------
	private ChatChanel(string chatId, string name, ChatController.ChatType typeChat, ChanelType typeChanel)
	{
		ChatId = chatId;
		Name = name;
		TypeChat = typeChat;
		TypeChanel = typeChanel;
		ChatModel.AddToAllChanelList(this);
	}
	//------------------------------------------------------------------
	public List<ChatMessage> MessagesList
	{
		get { return _messagesList; }
	}
	//------------------------------------------------------------------
	public static ChatChanel CreateBroadcastChanel()
	{
		return new ChatChanel(BroadcastChatKey, AstroLordsLocalization.getValue(BroadcastChatKey), ChatController.ChatType.Broadcast, ChanelType.Broadcast);
	}
	//------------------------------------------------------------------
	/// <summary>
	/// A private channel is named and identified by the other player's name.
	/// </summary>
	public static ChatChanel CreatePrivateChat(string userName)
	{
		return new ChatChanel(userName, userName, ChatController.ChatType.Personal, ChanelType.Private);
	}
	//------------------------------------------------------------------
	/// <summary>
	/// A battle channel: its id is one of the ChatController battle channel names, followed by
	/// "." and the battle id for the battle ones. A null name takes the localized id prefix.
	/// </summary>
	public static ChatChanel CreateBattleGroupChanel(string chatId, string name)
	{
		ChanelType typeChanel;
		if (chatId == ChatController.BattleLobbyChannelName)
		{
			typeChanel = ChanelType.BattleLobby;
		}
		else if (chatId.StartsWith(ChatController.BattleAllUsersChannelName))
		{
			typeChanel = ChanelType.AllUsersInBattle;
		}
		else
		{
			typeChanel = ChanelType.BattleTeam;
		}

		if (name == null)
		{
			name = AstroLordsLocalization.getValue(chatId.Split('.')[0]);
		}
		return new ChatChanel(chatId, name, ChatController.ChatType.SmartGroup, typeChanel);
	}
	//------------------------------------------------------------------
	public void AddMessage(ChatMessage message)
	{
		_messagesList.Add(message);
		if (message.InTime > LastMessageTime)
		{
			LastMessageTime = message.InTime;
		}
		ChatModel.ChannelObservable.NotifyObservers();
	}
	//------------------------------------------------------------------
	public void AddUserToThisChat(ChatUser user)
	{
		if (_users.Contains(user))
		{
			return;
		}
		_users.Add(user);
		if (!user.ChanelsList.Contains(this))
		{
			user.ChanelsList.Add(this);
		}
		ChatModel.AddToAllChatUsersList(user);
	}
	//------------------------------------------------------------------
	public void RemoveUserFromThisChat(ChatUser user)
	{
		_users.Remove(user);
		user.ChanelsList.Remove(this);
	}
	//------------------------------------------------------------------
	public void RemoveAllUsersFromThisChat()
	{
		foreach (ChatUser user in _users)
		{
			user.ChanelsList.Remove(this);
		}
		_users.Clear();
	}
	//------------------------------------------------------------------
	/// <summary>
	/// The channel's users become exactly the named ones.
	/// </summary>
	public void UpdateUsersOnThisChat(List<string> userNames)
	{
		RemoveAllUsersFromThisChat();
		foreach (string userName in userNames)
		{
			AddUserToThisChat(ChatController.GetUserOrCreate(userName));
		}
	}
	//------------------------------------------------------------------
	public void UpdateUsersOnThisChat(IEnumerable<BattleLobbyPlayerModel> players)
	{
		List<string> userNames = new List<string>();
		foreach (BattleLobbyPlayerModel player in players)
		{
			userNames.Add(player.UserName);
		}
		UpdateUsersOnThisChat(userNames);
	}
	//------------------------------------------------------------------
	/// <summary>
	/// The users' names, as the chat request's users list takes them.
	/// </summary>
	public ArrayList ConvertChanelUserListToNameArrayList()
	{
		ArrayList names = new ArrayList();
		foreach (ChatUser user in _users)
		{
			names.Add(user.Name);
		}
		return names;
	}
}
