/*
 * Adds two sort keys for purchasable lots, seller name and expiry time, on top of the base
 * comparer's count and price keys, with the same revert flip.
 */
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort {
	public class PurchaseTradeLotComparer : BaseTradeLotComparer<PurchaseTradeLotInfo> {
		protected override int DoCompare(PurchaseTradeLotInfo first, PurchaseTradeLotInfo second) {
			var result = base.DoCompare(first, second);
			if (sortingType == TradeLotSortType.BySeller) {
				return SortBySeller(first, second) * (revert ? -1 : 1);
			} else if (sortingType == TradeLotSortType.ByAvailiability) {
				return SortByAvailiability(first, second) * (revert ? -1 : 1);
			}
			return result;
		}

		private int SortBySeller(PurchaseTradeLotInfo first, PurchaseTradeLotInfo second) {
			return first.username.CompareTo(second.username);
		}

		/// <summary>
		/// Earlier expiry sorts first unless revert is set.
		/// </summary>
		private int SortByAvailiability(PurchaseTradeLotInfo first, PurchaseTradeLotInfo second) {
			return first.expireAt.CompareTo(second.expireAt);
		}
	}
}
