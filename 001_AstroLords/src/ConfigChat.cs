/*
 * Loads chat limits into static fields: message restrictions for private, battle-group and
 * broadcast chat, named chat locks keyed by localization key, and a list of cause keys.
 * Restrictions and LockChat are small value holders, each built from one sub-block.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class ConfigChat : BaseDataConfigInfo
{
	public static Restrictions MaxMessagePrivateWithoutUnlimChat;
	public static Restrictions MaxMessageInBattleChatWithoutUnlimChat;
	public static Restrictions MaxMessageBroadcastWithoutUnlimChat;
	public static Dictionary<string, LockChat> LockChatDictionary;
	public static List<string> CauseList;

	public ConfigChat(CommandData data) : base(data)
	{
		MaxMessagePrivateWithoutUnlimChat = new Restrictions(data.GetCommandData("maxMessage"));
		MaxMessageInBattleChatWithoutUnlimChat = new Restrictions(data.GetCommandData("maxMessageSmartGroup"));
		MaxMessageBroadcastWithoutUnlimChat = new Restrictions(data.GetCommandData("maxMessageBroadcast"));

		CommandData locksData = data.GetCommandData("chatLocks");
		LockChatDictionary = new Dictionary<string, LockChat>();
		int counter = 0;
		// counter walks GetKeys() in step with the loop, so each lock's name is the key it was
		// read from. Dictionary.Add throws if two locks share the same "key" value.
		foreach (var key in locksData.GetKeys())
		{
			LockChat lockChat = new LockChat(locksData.GetCommandData(key), locksData.GetKeys()[counter]);
			counter++;
			LockChatDictionary.Add(lockChat.LocalizeKey, lockChat);
		}

		CauseList = new List<string>();
		var causeData = data.GetArray("chatCause");
		foreach (CommandData level in causeData)
		{
			CauseList.Add(level.GetString("key"));
		}
	}

}

public class Restrictions
{
	public readonly long InTime;
	public readonly int InTimeQuantity;
	public readonly int Size;
	public Restrictions(CommandData data) 
	{
		// A null block and missing entries both fall back to 100, 100 and 180.
		if (data == null)
		{
			InTime = 100;
			InTimeQuantity = 100;
			Size = 180;
		}
		else
		{
			InTime = data.GetLong("inTime", 100);
			InTimeQuantity = data.GetInt("inTimeQuantity", 100);
			Size = data.GetInt("size", 180);
		}
	}
}
public class LockChat
{

	public string Name;
	public string LocalizeKey;
	public long Duration;

	/// <summary>
	/// Name is the section key, while LocalizeKey and Duration come from the section body.
	/// </summary>
	public LockChat(CommandData data, string name)
	{
		Name = name;
		LocalizeKey = data.GetString("key");
		Duration = data.GetLong("duration");
	}
}
