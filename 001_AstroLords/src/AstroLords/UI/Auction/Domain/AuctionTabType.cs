/*
 * Five auction tabs, declared in a different order from AuctionSortType, so their values do not
 * line up.
 */
namespace AstroLords.UI.Auction.Domain
{
	public enum AuctionTabType
	{
		TritiyTab,
		PricePerOneTab,
		PriceTab,
		AuctionerNameTab,
		TimeLeftTab
	}
}
