using System.Collections.Generic;

/// <summary>
/// A player met in the chat, with the channels the player takes part in.
/// </summary>
public class ChatUser : ChatAutor
{
	private readonly List<ChatChanel> _chanelsList = new List<ChatChanel>();

	public ChatUser(string name, ClientRoleType clientRole) : base(name, clientRole)
	{
	}
	//------------------------------------------------------------------
	public List<ChatChanel> ChanelsList
	{
		get { return _chanelsList; }
	}
}
