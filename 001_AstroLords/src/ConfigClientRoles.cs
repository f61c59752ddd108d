/// <summary>
/// The lowest client roles that open the developer tools on the client (paid completion of a
/// quest, the debug buttons); roles compare by their order in ClientRoleType.
/// </summary>
public static class ConfigClientRoles
{
	public const ClientRoleType MinRoleDeveloper = ClientRoleType.SUPPORTER;
}
