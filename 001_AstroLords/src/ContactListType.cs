/// <summary>
/// Contact list kinds; NONE is -1, leaving COMMON 0, IGNORE 1 and CLAN 2.
/// </summary>
public enum ContactListType
{
	NONE = -1,
	COMMON,
	IGNORE,
	CLAN
}
