/*
 * Adds three sort keys for auto-purchase lots to the shared trade lot comparer: desired quantity,
 * purchased quantity and the last buyer's name, each negated when revert is set.
 */
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort{
	public class AutoPurchaseTradeLotComparer : BaseTradeLotComparer<AutoTradeLotInfo> {
		protected override int DoCompare(AutoTradeLotInfo first, AutoTradeLotInfo second) {
			// The base result is 0 unless the key is one the base class handles, so it is returned
			// only when none of the keys added here matches.
			int result = base.DoCompare(first, second);
			if (sortingType == TradeLotSortType.ByDesiredCount) {
				return SortByDesiredCount(first, second) * (revert ? -1 : 1);
			} else if(sortingType == TradeLotSortType.ByPurchased) {
				return SortByPurchased(first, second) * (revert ? -1 : 1);
			} else if(sortingType == TradeLotSortType.ByLastSeller) {
				return SortByLastSeller(first, second) * (revert ? -1 : 1);
			}
			return result;
		}

		private int SortByDesiredCount(AutoTradeLotInfo first, AutoTradeLotInfo second) {
			return first.quantity.CompareTo(second.quantity);
		}

		private int SortByPurchased(AutoTradeLotInfo first, AutoTradeLotInfo second) {
			return first.purchasedQuantity.CompareTo(second.purchasedQuantity);
		}

		private int SortByLastSeller(AutoTradeLotInfo first, AutoTradeLotInfo second) {
			return first.lastBuyerUsername.CompareTo(second.lastBuyerUsername);
		}
	}
}
