/*
 * Parses a trade sale notice from the nested "data" object: lot id, unit price, quantity and the
 * last buyer's upper-cased name. It then formats the quantity and the profit into the localized
 * message.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain
{
	public sealed class TradeSaleNotification : Notification
	{
		public const string TRADE_SALE_NOTIFICATION_FORMAT = "TRADE_SALE_NOTIFICATION_FORMAT";
		public readonly int    lotId;
		public readonly int    Quantity;
		public readonly int    Profit;
		public readonly int    Price;
		public readonly string lastBuyerUserName;

		public TradeSaleNotification(CommandData commandData) : base(commandData)
		{
			var baseData = commandData.GetCommandData("data");

			lotId = baseData.GetInt("lotId");
			Price = baseData.GetInt("price");
			Quantity = baseData.GetInt("quantity");
			// Profit is price times quantity; for example, price 5 and quantity 20 give 100.
			Profit = Mathf.FloorToInt (Price * Quantity);
			lastBuyerUserName = baseData.GetString("lastBuyerUserName").ToUpper();

			Message = string.Format(AstroLordsLocalization.getValue(TRADE_SALE_NOTIFICATION_FORMAT), 
			                        Quantity, 
			                        Profit);
		}
	}
}
