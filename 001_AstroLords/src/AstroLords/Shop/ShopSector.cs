/*
 * Two shop sectors; AstroLords.Domain declares a separate enum of the same name and members.
 */
namespace AstroLords.Shop
{
	public enum ShopSector
	{
		PERMANENT,
		DYNAMIC
	}
}
