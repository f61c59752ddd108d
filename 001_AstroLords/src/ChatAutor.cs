using AstroLords.InternalMail;

/// <summary>
/// Who wrote a chat message: a player, a moderator or the administration (which also signs the
/// client's own notices).
/// </summary>
public class ChatAutor
{
	public enum Role
	{
		player,
		moderator,
		administrator
	}

	public string Name { get; private set; }
	public ClientRoleType ClientRole { get; set; }

	public ChatAutor(string name, ClientRoleType clientRole)
	{
		Name = name;
		ClientRole = clientRole;
	}
	//------------------------------------------------------------------
	public Role AutorsRole
	{
		get
		{
			switch (ClientRole)
			{
				case ClientRoleType.GAMER:
				case ClientRoleType.TESTER:
					return Role.player;
				case ClientRoleType.CHAT_MODERATOR:
				case ClientRoleType.GAME_MODERATOR:
					return Role.moderator;
				default:
					return Role.administrator;
			}
		}
	}
	//------------------------------------------------------------------
	/// <summary>
	/// The chat hides players that are on the mail ignore list.
	/// </summary>
	public bool UserInBlackList
	{
		get
		{
			if (MailModel.Instance == null || MailModel.Instance.IgnoreList == null)
			{
				return false;
			}
			foreach (string ignored in MailModel.Instance.IgnoreList)
			{
				if (string.Equals(ignored, Name, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
