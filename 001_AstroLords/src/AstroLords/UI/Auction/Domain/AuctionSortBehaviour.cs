/*
 * Handles a click on one sorting tab of the auction list. It resets the arrows on every other tab,
 * then maps the tab type to an AuctionSortType and asks AuctionMainBehaviors to sort. Unknown tab
 * types trigger no sort.
 */
using UnityEngine;
using AstroLords.Domain.Auction;

namespace AstroLords.UI.Auction.Domain
{
	public class AuctionSortBehaviour : MonoBehaviour
	{
		public AuctionTabBehaviour[] tabs;

		public AuctionMainBehaviors mainBehaviour;

		public void OnTabClick(AuctionTabType go)
		{
			foreach (var tab in tabs)
				if (tab != null && tab.tabType != go) {
					// Only the arrows of the other tabs are reset to zero rotation; the clicked
					// tab flips its own arrow in AuctionTabBehaviour.
					Transform arrow = tab.transform.FindChild ("arrow");
					if (arrow != null) {
						arrow.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
					}
				}
			switch (go) {
			case AuctionTabType.TritiyTab:
				mainBehaviour.SortBy (AuctionSortType.ByTritiy);
				break;
			case AuctionTabType.PricePerOneTab:
				mainBehaviour.SortBy (AuctionSortType.ByPricePerOne);
				break;
			case AuctionTabType.PriceTab:
				mainBehaviour.SortBy (AuctionSortType.ByPrice);
				break;
			case AuctionTabType.AuctionerNameTab:
				mainBehaviour.SortBy (AuctionSortType.ByName);
				break;
			case AuctionTabType.TimeLeftTab:
				mainBehaviour.SortBy (AuctionSortType.ByTime);
				break;
			default:
				break;
			}
		}
	}
}
