/*
 * String keys for the trade and market UI. Most constants hold exactly their own names, one is a
 * format pattern, and the last two are slash-separated popup paths.
 */
namespace AstroLords.Domain.OortCloud
{
	public static class TradeConstants
	{
		/// <summary>
		/// Each value repeats its identifier as literal text, so renaming a constant leaves the key
		/// it yields unchanged.
		/// </summary>
		public const string OORT_TRADE_NO_SALES_LABEL = "OORT_TRADE_NO_SALES_LABEL";

		public const string OORT_TRADE_NO_AUTOPURCHASES_LABEL = "OORT_TRADE_NO_AUTOPURCHASES_LABEL";

		public const string OORT_TRADE_SELLING_OVERLIMIT_LABEL = "OORT_TRADE_SELLING_OVERLIMIT_LABEL";

		public const string OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL = "OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL";

		public const string OORT_TRADE_EXTRA_LOTS_OVERLIMIT_LABEL = "OORT_TRADE_EXTRA_LOTS_OVERLIMIT_LABEL";

		public const string INVALID_MARKET_LOT_QUANTITY = "INVALID_MARKET_LOT_QUANTITY";

		public const string MARKET_LOT_NOT_FOUND = "MARKET_LOT_NOT_FOUND";

		public const string MARKET_DISABLED = "MARKET_DISABLED";

		public const string STARBASE_DISABLED = "STARBASE_DISABLED";

		public const string NOT_ENOUGH_RESOURCES_FOR_TAX = "NOT_ENOUGH_RESOURCES_FOR_TAX";

		public const string MARKET_CAPACITY_OVERLIMIT = "MARKET_CAPACITY_OVERLIMIT";

		public const string AUTO_PURCHASE_SLOT_NOT_FOUND = "AUTO_PURCHASE_SLOT_NOT_FOUND";

		public const string CHOOSE_DESIRED_QUANTITY_MESSAGE = "CHOOSE_DESIRED_QUANTITY_MESSAGE";

		/// <summary>
		/// Fill with string.Format; an argument of 5 gives "weapons_5_TITLE".
		/// </summary>
		public const string ENTITY_TITLE_LOCALIZATION_FORMAT = "weapons_{0}_TITLE";

		/// <summary>
		/// A path rather than a text key; it pairs with AUTO_PURCHASE_POPUP below.
		/// </summary>
		public const string SALE_POPUP = "Market/MarketSellPopup";

		public const string AUTO_PURCHASE_POPUP = "Market/MarketAutopurchasePopup";
	}
}
