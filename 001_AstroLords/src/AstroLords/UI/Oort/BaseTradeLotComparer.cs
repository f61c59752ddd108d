/*
 * Compares trade lots by the key stored in SortingType, negating the result when revert is set so
 * one comparer sorts either way. Setting SortingType to the same value twice in a row flips the
 * direction; switching to another key keeps the current direction. Subclasses override DoCompare
 * to add their own keys.
 */
using System.Collections.Generic;

using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort{
	public class BaseTradeLotComparer<T> : IComparer<T> where T : BaseTradeLotInfo {
		protected bool revert = false;

		protected TradeLotSortType sortingType;

		/// <summary>
		/// Starts at the enum's default value, so assigning that value first flips revert at once.
		/// </summary>
		private TradeLotSortType _lastSortingType;

		public TradeLotSortType SortingType {
			get {
				return sortingType;
			}
			set {
				sortingType = value;
				ProcessRevert(value);
			}
		}

		protected virtual int DoCompare(T first, T second) {
			if (sortingType == TradeLotSortType.ByCount) {
				return SortByCount(first, second) * (revert ? -1 : 1);
			} else if (sortingType == TradeLotSortType.ByPricePerUnit) {
				return SortByPricePerUnit(first, second) * (revert ? -1 : 1);
			} else if (sortingType == TradeLotSortType.ByPrice) {
				return SortByPrice(first, second) * (revert ? -1 : 1);
			}

			// Keys not handled here compare as equal.
			return 0;
		}

		public int Compare(T first, T second) {
			return DoCompare(first, second);
		}

		private void ProcessRevert(TradeLotSortType type) {
			if (_lastSortingType == type) {
				revert = !revert;
			}

			_lastSortingType = type;
		}

		private int SortByCount<U>(U first, U second) where U : BaseTradeLotInfo {
			return first.quantity.CompareTo(second.quantity);
		}

		private int SortByPricePerUnit<U>(U first, U second) where U : BaseTradeLotInfo {
			return first.price.CompareTo(second.price);
		}

		private int SortByPrice<U>(U first, U second) where U : BaseTradeLotInfo {
			return first.totalPrice.CompareTo(second.totalPrice);
		}
	}
}
