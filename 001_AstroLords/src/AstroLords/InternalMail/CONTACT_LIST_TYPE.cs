/*
 * Three contact lists, with COMMON as the default zero.
 */
namespace AstroLords.InternalMail
{
	public enum CONTACT_LIST_TYPE
	{
		COMMON,
		IGNORE,
		CLAN
	}
}
