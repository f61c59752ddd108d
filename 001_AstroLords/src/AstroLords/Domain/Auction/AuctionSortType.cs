/*
 * Lists the five keys an auction list can be sorted by.
 */
namespace AstroLords.Domain.Auction
{
	public enum AuctionSortType
	{
		ByName,
		ByPrice,
		ByPricePerOne,
		ByTime,
		ByTritiy
	}
}
