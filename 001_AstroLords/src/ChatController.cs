using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.InternalMail;
using AstroLords.UI.Events;
using Astrolords.Datatypes;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Observers;
using AstroLords.Services;
using Assets.Scripts.Base.Logic;
using AstroLords.Premium;
using Arena;
using Battle;

public static class ChatController
{

	public enum ChatType
	{
		Broadcast = 0,
		Personal = 1,
		Group = 2,
		SmartGroup = 3
	}
	public const string BattleLobbyChannelName = "ARENA_CHAT_COMMAND_WAITING";
	public const string BattleCommandChannelName = "ARENA_CHAT_COMMAND";
	public const string BattleAllUsersChannelName = "ARENA_CHAT_ALL_USERS";
	public static int BattleCount = 0;
	public static string JoinMessage = "ARENA_IS_ONLINE"; 
	public static event Action OnMessageSent;
	public static event Action<ChatMessage> OnNewMessage;

	private static PlayersListObserver _playersListObserver;
	private static long _loginTime;
	private static string PrevBattleId;

	//------------------------------------------------------------------
	class PlayersListObserver : IObserver
	{
		public PlayersListObserver()
		{
		}


		void IObserver.UpdateData(IObservable data)
		{
			OnBattleLobbyUsersListChanged();
		}
	}
	//------------------------------------------------------------------
	public static void OnLogin()
	{
		_loginTime = AppGlobalVariables.ServerTick;
		_playersListObserver = new PlayersListObserver();
		ArenaModel.PlayersListObservable.AddObserver(_playersListObserver);
		
		ChatModel.Init();
		ChatChanel.CreateBroadcastChanel();
		SubscribeForChanel(true);
		ChatModel.SelectedChatChanel = ChatModel.BroadcastChannel;
		
		NetworkCommandsProcessor.Instance.OnPushChatResponce += OnMessageReceived;
		ALNetwork.OnAuthRestored += OnAuthRestored;

		EventService.OnEventsChange += OnEventsChange;
		MailController.OnNewLetterReceived += OnMailReceived;
		
	}

	static void OnAuthRestored(bool success, string error)
	{
		if (success)
		{
			SubscribeForChanel(false);
		}
	}
	//-------------------------------------------------------------------
	private static void SubscribeForChanel(bool sendJoinMessage, ChatType type, string subscriberName = null)
	{
		NetworkCommandsProcessor.Instance.SendSubscribeForChat(type, subscriberName, delegate(CommandData responseData, CommandData requestData)
		{
			ResponceSubscribeForChanel(sendJoinMessage);
		});
	}
	//-------------------------------------------------------------------
	public static void SubscribeForChanel(bool sendJoinMessage)
	{
		SubscribeForChanel(sendJoinMessage, ChatType.Broadcast);
	}
	//-------------------------------------------------------------------
	private static void ResponceSubscribeForChanel(bool shouldSendJoinMessage)
	{
		if (!ChatModel.ChannelExists(AstroLordsLocalization.getValue("ARENA_BROADCAST_CHAT")))
		{
			ChatChanel.CreateBroadcastChanel();
		}
		if (shouldSendJoinMessage)
		{
			NetworkCommandsProcessor.Instance.SendMessageOnChat(ChatType.Broadcast, null, JoinMessage, null, ResponceSendMessageOnChat);
		}
	}
	//-------------------------------------------------------------------
	private static void UnSubscribeFromChanel(ChatType type, string subscriberName = null)
	{
		NetworkCommandsProcessor.Instance.SendUnSubscribeForChat(type, subscriberName, ResponceUnSubscribeFromChanel);
	}
	//-------------------------------------------------------------------
	private static void ResponceUnSubscribeFromChanel(CommandData responseData, CommandData requestData)
	{
		}
	//-------------------------------------------------------------------
	public static void SendMessage(string bodyText)
	{
		switch (ChatModel.SelectedChatChanel.TypeChat)
		{
			case ChatType.Broadcast:
				SendMessage(ChatModel.SelectedChatChanel, bodyText, null);
				break;
			case ChatType.Personal:
				SendMessage(ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId);
				break;
			case ChatType.Group:
				SendMessage(ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId, ChatModel.SelectedChatChanel.ConvertChanelUserListToNameArrayList());
				break;
			case ChatType.SmartGroup:
				SendMessage(ChatModel.SelectedChatChanel, bodyText, ChatModel.SelectedChatChanel.ChatId, ChatModel.SelectedChatChanel.ConvertChanelUserListToNameArrayList());
				break;
		}
	}
	//-------------------------------------------------------------------

	private static void SendMessage(ChatChanel chatModel, string bodyText, string To, ArrayList subscriberName = null)
	{
		
		if (!IsUnlimChatRequired(chatModel) && !BaseModel.PremiumServices.IsActive(PremiumServicesView.ServicesKeys.UNLIMITED_CHAT_MODE))
		{
#if !UNITY_IPHONE
			PremiumServicesView.ShowBuyServiceProposition(string.Empty, PremiumServicesView.ServicesKeys.UNLIMITED_CHAT_MODE, ResponcePremium);
			return;
#endif
		}
		if (ConfigGeneralVisualization.Instance.ChatLangFilterEnabled)
		{
			bodyText = AppGlobalVariables.ClientLanguage + "%$" + bodyText;
		}
		NetworkCommandsProcessor.Instance.SendMessageOnChat(chatModel.TypeChat, subscriberName, bodyText, To, ResponceSendMessageOnChat);
		if (OnMessageSent != null)
		{
			OnMessageSent();
		}
	}
	//-------------------------------------------------------------------
	static void ResponcePremium(bool isActive)
	{
		
	}
	//-------------------------------------------------------------------
	private static void ResponceSendMessageOnChat(CommandData responseData, CommandData requestData)
	{
		if (responseData.ContainsKey("error"))
		{
			long blockTime = responseData.GetLong("blockedUntilDate");
			string message = AstroLordsLocalization.getValue("USER_IS_BLOCKED_UNTIL") + "\n" + DateUtils.getDateWithTime(blockTime) + "\n" + AstroLordsLocalization.getValue("BLOCK_CAUSE") + "\n" + AstroLordsLocalization.getValue(responseData.GetString("description"));
			PopUpController.Instance.showMessage(message);
		}
	}
	//-------------------------------------------------------------------
	private static void OnMessageReceived(CommandData data)
	{
		ChatMessage receivedMessage = new ChatMessage(data);

		if (receivedMessage.SpecialNotificationsFromAdministrator)
		{
			AddMessageToAllChannels(receivedMessage);
		}else{
			if (receivedMessage.Autor.UserInBlackList)
			{
				return;
			}
			if (OnNewMessage != null)
		    {
		        OnNewMessage(receivedMessage);
		    }
		}
	}

	// immitation of message from admin system to all chat channels
	public static void EmulateChatMessageFromSystemNotifications(string text){
		ChatChanel chanel = ChatModel.GetChannel(ChatType.Broadcast);
		ChatMessage receivedMessage = new ChatMessage(chanel, text, true);
		if (OnNewMessage != null)
		{
		    OnNewMessage(receivedMessage);
		}
	}

	static void OnEventsChange()
	{
		var lastEventByTime = EventService.instance.getLastEventByTime(_loginTime);
		if (lastEventByTime == null)
			return;

		var preview = EventsController.getEventItemDataByItem(lastEventByTime);
		if (preview.localizationInfo == null)
			return;

		EmulateChatMessageFromSystemNotifications(preview.localizationInfo.Title);
	}
	//-------------------------------------------------------------------

	static void OnMailReceived(MailEventInfo mail)
	{
		EmulateChatMessageFromSystemNotifications(mail.Message);
	}

    //-------------------------------------------------------------------
	public static void CreateBattleChanelWithAllUsers(IEnumerable<ShipBase> shipsDictionary, string battleId)
	{
		string battleChanelId = "ARENA_CHAT_ALL_USERS."+battleId;
		string battleChanelName = AstroLordsLocalization.getValue("ARENA_CHAT_BATTLE_ALL")+"(#"+ battleId +")" ;
		List<string> usersInBattle = GetRealUsersFromList(shipsDictionary);
		if (ChatModel.GetChannel(battleChanelId) == null)
		{
		    ChatChanel battleAllUsersChanel = ChatChanel.CreateBattleGroupChanel(battleChanelId, null);
		    battleAllUsersChanel.UpdateUsersOnThisChat(usersInBattle);
		    PushMessageOnChatFromClientSystem(battleAllUsersChanel, battleChanelName);
		}
		else
		{
		    ChatModel.GetChannel(battleChanelId).UpdateUsersOnThisChat(usersInBattle);
		}
	}
	//-------------------------------------------------------------------
	public static void CreateBattleChanelWithAllUsersInYourCommand(IEnumerable<ShipBase> shipsDictionary, string battleId)
	{
		string battleChanelId = "ARENA_CHAT_COMMAND."+battleId;
		string battleChanelName = AstroLordsLocalization.getValue("ARENA_CHAT_BATTLE_ALL")+"(#"+ battleId +")";
		List<string> usersInBattle = GetRealUsersInMyCommandFromList(shipsDictionary);
		if (ChatModel.GetChannel(battleChanelId) == null)
		{
		    ChatChanel battleAllUsersChanel = ChatChanel.CreateBattleGroupChanel(battleChanelId, null);
		    battleAllUsersChanel.UpdateUsersOnThisChat(usersInBattle);
			ChatModel.SelectedChatChanel = battleAllUsersChanel;
		    PushMessageOnChatFromClientSystem(battleAllUsersChanel, battleChanelName);
		}
		else
		{
		    ChatModel.GetChannel(battleChanelId).UpdateUsersOnThisChat(usersInBattle);
		}
	}
	//-------------------------------------------------------------------
	public static void UnSubscribeFromActions()
	{
		NetworkCommandsProcessor.Instance.OnPushChatResponce -= OnMessageReceived;

		if (ArenaModel.PlayersListObservable != null)
		{
			ArenaModel.PlayersListObservable.RemoveObserver(_playersListObserver);
		}

		ALNetwork.OnAuthRestored -= OnAuthRestored;

		EventService.OnEventsChange -= OnEventsChange;
		MailController.OnNewLetterReceived -= OnMailReceived;
	}
	//-------------------------------------------------------------------
	public static void SetChatMessagesMuted(bool muted)
	{
		ChatModel.IsChatMuted = muted;
	}
	//-------------------------------------------------------------------
	public static void SetSystemMessagesMuted(bool muted)
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted, muted);
		ChatModel.IsSystemMessagesMuted = muted;
	}
	//-------------------------------------------------------------------
	public static void SetJoinMessagesMuted(bool muted)
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted, muted);
		ChatModel.IsJoinMessagesMuted = muted;
	}
	//-------------------------------------------------------------------
	public static void SetOtherLangsMuted(bool muted)
	{
		SettingsController.SetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted, muted);
		ChatModel.IsOtherLangsMessagesMuted = muted;
	}
	//-------------------------------------------------------------------
	static bool IsUnlimChatRequired(ChatChanel chatModel)
	{
		long timeAfterWhichMessagesShouldBeChecked = 0;
		if (chatModel.TypeChat == ChatType.Broadcast)
		{
			timeAfterWhichMessagesShouldBeChecked = DeductUnixTime(AppGlobalVariables.ServerTick, ConfigChat.MaxMessageBroadcastWithoutUnlimChat.InTime);
		}
		else if (chatModel.TypeChat == ChatType.SmartGroup)
		{
			timeAfterWhichMessagesShouldBeChecked = DeductUnixTime(AppGlobalVariables.ServerTick, ConfigChat.MaxMessageInBattleChatWithoutUnlimChat.InTime);
		}
		else
		{
			timeAfterWhichMessagesShouldBeChecked = DeductUnixTime(AppGlobalVariables.ServerTick, ConfigChat.MaxMessagePrivateWithoutUnlimChat.InTime);
		}
		int numberOfMessagesInTimeInterval = 0;

		for (int index = chatModel.MessagesList.Count -1; index >= 0; index--)
		{
			var message = chatModel.MessagesList[index];
			if (message.IsNotification)
				continue;
			if (message.InTime > timeAfterWhichMessagesShouldBeChecked)
				numberOfMessagesInTimeInterval++;
			else
				break;
		}

		if (chatModel.TypeChat == ChatType.Broadcast)
		{
			if (numberOfMessagesInTimeInterval < ConfigChat.MaxMessageBroadcastWithoutUnlimChat.InTimeQuantity)
				return true;
		}
		else if (chatModel.TypeChat == ChatType.SmartGroup)
		{
			if (numberOfMessagesInTimeInterval < ConfigChat.MaxMessageInBattleChatWithoutUnlimChat.InTimeQuantity)
				return true;
		}
		else
		{
			if (numberOfMessagesInTimeInterval < ConfigChat.MaxMessagePrivateWithoutUnlimChat.InTimeQuantity)
				return true;
		}
		return false;
	}
	//-------------------------------------------------------------------
	public static long DeductUnixTime(long unixTime, long deductTime)
	{
	    DateTime dateTime = AppGlobalVariables.DateByTimestampWihtoutZoneOffset(unixTime) - TimeSpan.FromMilliseconds(deductTime);;
	    return ToUnixTime(dateTime);
	}
	//-------------------------------------------------------------------
	public static long ToUnixTime(DateTime date)
	{
	    DateTime unixStartDate = new DateTime(1970, 1, 1, 0, 0, 0);
	    return System.Convert.ToInt64((date - unixStartDate).TotalMilliseconds);
	}
    //-------------------------------------------------------------------
    private static void AddMessageToAllChannels(ChatMessage mes)
    {
        foreach (ChatChanel chanel in ChatModel.AllChanelList)
        {
            ChatMessage receivedMessage = new ChatMessage(chanel, mes.TextMessage, Color.red, true);
			Debug.Log(receivedMessage.Autor.Name);
            if (OnNewMessage != null)
            {
                OnNewMessage(receivedMessage);
            }
        }
    }

    //-------------------------------------------------------------------
    private static void PushMessageOnChatFromClientSystem(ChatChanel chanel, string text)
    {
		ChatMessage receivedMessage = new ChatMessage(chanel, text, true);
	    if (OnNewMessage != null)
	    {
	        OnNewMessage(receivedMessage);
	    }
	}
	//-------------------------------------------------------------------
	// We have to know all users in fight but we get info about users only in current lobby, that's why we have to make this stuff
	private static void OnBattleLobbyUsersListChanged()
	{
		if (PrevBattleId != ArenaModel.JoinedBattleId)
		{
			BattleCount++;
			PrevBattleId = ArenaModel.JoinedBattleId;
		}
		if (ArenaController.RejoiningBattle){
			return;
		}
		string battleChanelId = ChatController.BattleLobbyChannelName;
		BattleLobbyPlayerModel playerModel = ArenaModel.GetCurrPlayerInLobby();
		if (playerModel != null)
		{
		    if (ChatModel.GetChannel(battleChanelId) == null)
		    {
		        ChatChanel battleAllUsersChanel = ChatChanel.CreateBattleGroupChanel(battleChanelId, null);
		        battleAllUsersChanel.UpdateUsersOnThisChat(ArenaModel.Players);
				ChatModel.SelectedChatChanel = battleAllUsersChanel;
		    }
		    else
		    {
		        ChatModel.GetChannel(battleChanelId).UpdateUsersOnThisChat(ArenaModel.Players);
		    }
		}
		else
		{
			ChatModel.RemoveFromAllChanelList(ChatModel.GetChannel(battleChanelId));
		}
	}
	//-------------------------------------------------------------------
	private static string GetIdFromCommandData(CommandData data)
	{
		string battleChanelId = string.Empty;
		if (data.ContainsKey("battleId")) 
		{
			return data.GetString("battleId");
		}
		if (data.ContainsKey("battleTeamId")) 
		{
			return data.GetString("battleTeamId");
		}
		if (data.ContainsKey("battleSingleId")) 
		{
			return data.GetString("battleSingleId");
		}
		return battleChanelId;
	}
	//-------------------------------------------------------------------
	private static List<string> GetRealUsersFromList(IEnumerable<ShipBase> shipsDictionary)
	{
		List<string> listOfUsers = new List<string>();
		foreach (ShipBase shipModel in shipsDictionary)
		{
			if((int)shipModel.Type < 1000 && shipModel.Type != ShipType.STARBASE)
			{
				listOfUsers.Add(shipModel.PlayerName);
			}	
		}
		return listOfUsers;
	}
	//-------------------------------------------------------------------
	private static List<string> GetRealUsersInMyCommandFromList(IEnumerable<ShipBase> shipsDictionary)
	{
		List<string> listOfUsers = new List<string>();
		foreach (ShipBase shipModel in shipsDictionary)
		{
			if((int)shipModel.Type < 1000 && shipModel.Type != ShipType.STARBASE && shipModel.OnOurTeam)
			{
				listOfUsers.Add(shipModel.PlayerName);
			}	
		}
		return listOfUsers;
	}
	//-------------------------------------------------------------------
	public static void OnEnteredBattle()
	{
		DeleteOldChanels();
		if (BattleClient.BattleEntered)
		{
			foreach (ChatChanel chatModel in ChatModel.AllChanelList)
			{
				if (chatModel.ChatId == ChatController.BattleLobbyChannelName)
				{
					ChatModel.RemoveFromAllChanelList(chatModel);
					break;
				}
			}
		}
	}
	//-------------------------------------------------------------------
	public static void OnArenaShow()
	{
		DeleteOldChanels();
	}
	//-------------------------------------------------------------------
	static void DeleteOldChanels()
	{
		// Delete not relevant battle chanel if we are not in battle and not going in battle
		if (((Scene.CurrentScene == "fight") && !BattleClient.BattleEntered) || (Scene.CurrentScene == "base"))
		{
			List<ChatChanel> arrToRemove = new List<ChatChanel>();
			foreach (ChatChanel chatModel in ChatModel.AllChanelList)
			{
				if (chatModel.TypeChat == ChatController.ChatType.SmartGroup)
				{
					arrToRemove.Add(chatModel);
				}
			}
			foreach (ChatChanel chatModel in arrToRemove)
			{
				ChatModel.RemoveFromAllChanelList(chatModel);
			}
			arrToRemove.Clear();
			if (BattleCount > 0)
			{
				BattleCount--;
			}
		}
	}
	//-------------------------------------------------------------------
	public static ChatUser GetUserOrCreate(string username)
	{
		ChatUser UserWeHaveChat = null;
		foreach (ChatUser user in ChatModel.AllChatUsersList)
		{
			if (user.Name.ToUpper() == username.ToUpper())
			{
				UserWeHaveChat = user;
				break;
			}
		}
		if (UserWeHaveChat == null)
		{
			UserWeHaveChat = new ChatUser(username, ClientRoleType.GAMER);
		}
		return UserWeHaveChat;
	}
	//-------------------------------------------------------------------
	public static void CreatePrivateChat(string username)
	{
		ChatUser ChatUser = GetUserOrCreate(username);
		ChatChanel Chanel;
		if (!CheckIfWehavePrivateChanelWithUser(ChatUser))
		{
		    Chanel = ChatChanel.CreatePrivateChat(username);
		    Chanel.AddUserToThisChat(ChatUser);
		}
		else
		{
		    Chanel = GetPrivateChanelWithUser(ChatUser);
		}
		ChatModel.SelectedChatChanel = Chanel;
		ChatView.VisibleChat.InputActivated = true;

	}
	//-------------------------------------------------------------------
	static bool CheckIfWehavePrivateChanelWithUser(ChatUser user)
	{
		foreach (ChatChanel chatModel in user.ChanelsList)
		{
			if (chatModel.TypeChat == ChatType.Personal)
			{
				return true;
			}
		}
		return false;
	}
	//-------------------------------------------------------------------
	static ChatChanel GetPrivateChanelWithUser(ChatUser user)
	{
		foreach (ChatChanel chatModel in user.ChanelsList)
		{
			if (chatModel.TypeChat == ChatType.Personal)
			{
				return chatModel;
			}
		}
		return null;
	}
	//-------------------------------------------------------------------
	public static bool MessageShouldBeShown(ChatMessage message)
	{
		if (message.SubscriberToMessage == null)
			return false;

		if (message.SpecialNotificationsFromAdministrator)
			return true;

		if ((message.SubscriberToMessage.TypeChat == ChatType.Broadcast) && (message.Localization != AppGlobalVariables.ClientLanguage) && SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted) && !message.IsNotification)
			return false;

		if (message.Autor.UserInBlackList)
			return false;

		if (message.TextMessage == AstroLordsLocalization.getValue(JoinMessage))
			return !ChatModel.IsJoinMessagesMuted;

		if (message.IsNotification)
			return !ChatModel.IsSystemMessagesMuted;

		return !ChatModel.IsChatMuted;
	}
};
