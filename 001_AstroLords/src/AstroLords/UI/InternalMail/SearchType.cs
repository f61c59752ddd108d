/*
 * Two search modes, by rating or by contacts.
 */
namespace AstroLords.UI.InternalMail
{
	public enum SearchType
	{
		RatingSearch,
		ContactsSearch
	}
}
