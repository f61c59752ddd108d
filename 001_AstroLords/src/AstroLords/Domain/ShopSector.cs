/*
 * Two shop sectors; AstroLords.Shop declares a separate enum of the same name and members.
 */
namespace AstroLords.Domain
{
	public enum ShopSector
	{
		PERMANENT,
		DYNAMIC
	}
}
