/*
 * Adds a last-buyer name key to the base comparer for selling lots; every other key keeps the base
 * result.
 */
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort {
	public class SellingTradeLotComparer : BaseTradeLotComparer<SellingTradeLotInfo> {
		protected override int DoCompare(SellingTradeLotInfo first, SellingTradeLotInfo second) {
			var result = base.DoCompare(first, second);
			if (sortingType == TradeLotSortType.ByLastBuyer) {
				result = SortByLastBuyer(first, second) * (revert ? -1 : 1);
			}
			return result;
		}
		private int SortByLastBuyer(SellingTradeLotInfo first, SellingTradeLotInfo second) {
			return first.lastBuyerUsername.CompareTo(second.lastBuyerUsername);
		}
	}
}
