/// <summary>
/// The lowest client roles that open the chat's moderation and administration tools; roles
/// compare by their order in ClientRoleType.
/// </summary>
public static class EUserRoles
{
	public const ClientRoleType Moderator = ClientRoleType.CHAT_MODERATOR;
}
