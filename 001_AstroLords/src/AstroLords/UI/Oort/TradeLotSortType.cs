/*
 * Nine trade lot sort keys, numbered 0 to 8.
 */
namespace AstroLords.UI.Oort
{
	public enum TradeLotSortType
	{
		ByCount,
		ByPricePerUnit,
		ByPrice,
		BySeller,
		ByAvailiability,
		ByLastBuyer,
		ByDesiredCount,
		ByPurchased,
		ByLastSeller
	}
}
