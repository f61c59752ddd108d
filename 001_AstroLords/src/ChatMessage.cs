using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// One chat line, either pushed by the server or made by the client (a notice). A pushed message
/// carries "type" (ChatController.ChatType), "from", "to" (the private addressee or the group
/// channel id), "body", "date" (ms), "role" (the author's ClientRoleType) and "special" (a notice
/// from the administration that goes to every channel).
/// </summary>
public class ChatMessage
{
	/// <summary>
	/// Separates the sender's language from the text, as ChatController.SendMessage writes it.
	/// </summary>
	private const string LanguageSeparator = "%$";
	private const string SystemAutorKey = "CHAT_SYSTEM_AUTOR";

	public ChatUser Autor { get; private set; }
	public string TextMessage { get; private set; }
	public ChatChanel SubscriberToMessage { get; private set; }
	public long InTime { get; private set; }
	public string Localization { get; private set; }
	public bool IsNotification { get; private set; }
	public bool SpecialNotificationsFromAdministrator { get; private set; }
	public Color TextColor { get; private set; }

	//------------------------------------------------------------------
	public ChatMessage(CommandData data)
	{
		ChatController.ChatType type = (ChatController.ChatType)data.GetInt("type");
		string from = data.GetString("from", string.Empty);
		string to = data.GetString("to", null);

		Autor = ChatController.GetUserOrCreate(from);
		Autor.ClientRole = (ClientRoleType)data.GetInt("role", (int)ClientRoleType.GAMER);
		InTime = data.GetLong("date", AppGlobalVariables.ServerTick);
		SpecialNotificationsFromAdministrator = data.GetBool("special", false);
		TextColor = Color.white;
		SetText(data.GetString("body", string.Empty));

		switch (type)
		{
			case ChatController.ChatType.Broadcast:
				SubscriberToMessage = ChatModel.BroadcastChannel;
				break;
			case ChatController.ChatType.Personal:
				// Own messages come back too: the talk is then the one with the addressee.
				bool own = string.Equals(from, PlayerModel.CurrPlayerName, System.StringComparison.OrdinalIgnoreCase);
				SubscriberToMessage = GetOrCreatePrivateChanel(own ? to : from);
				break;
			default:
				// Group channels exist only while the client takes part in them.
				SubscriberToMessage = to == null ? null : ChatModel.GetChannel(to);
				break;
		}
	}
	//------------------------------------------------------------------
	public ChatMessage(ChatChanel chanel, string text, bool isNotification) : this(chanel, text, Color.white, isNotification)
	{
	}
	//------------------------------------------------------------------
	/// <summary>
	/// A notice made by the client, signed by the administration and stamped with the server time.
	/// </summary>
	public ChatMessage(ChatChanel chanel, string text, Color color, bool isNotification)
	{
		SubscriberToMessage = chanel;
		Autor = new ChatUser(AstroLordsLocalization.getValue(SystemAutorKey), ClientRoleType.ADMINISTRATION);
		TextMessage = text;
		TextColor = color;
		InTime = AppGlobalVariables.ServerTick;
		Localization = AppGlobalVariables.ClientLanguage;
		IsNotification = isNotification;
	}
	//------------------------------------------------------------------
	// "en%$hello" is "hello" written in "en"; a body without a language is taken as the client's
	// own. The join message comes as its localization key.
	private void SetText(string body)
	{
		int separatorIndex = body.IndexOf(LanguageSeparator);
		if (separatorIndex > 0)
		{
			Localization = body.Substring(0, separatorIndex);
			body = body.Substring(separatorIndex + LanguageSeparator.Length);
		}
		else
		{
			Localization = AppGlobalVariables.ClientLanguage;
		}

		TextMessage = body == ChatController.JoinMessage ? AstroLordsLocalization.getValue(body) : body;
	}
	//------------------------------------------------------------------
	private static ChatChanel GetOrCreatePrivateChanel(string userName)
	{
		if (string.IsNullOrEmpty(userName))
		{
			return null;
		}
		ChatChanel chanel = ChatModel.GetPrivateChannel(userName);
		if (chanel == null)
		{
			chanel = ChatChanel.CreatePrivateChat(userName);
			chanel.AddUserToThisChat(ChatController.GetUserOrCreate(userName));
		}
		return chanel;
	}
}
