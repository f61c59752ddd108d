/*
 * Builds an auto-purchase notification from a server command: the base Notification reads the
 * outer command, then every field comes from its nested "data" object, and Message is filled from
 * the localized TRADE_AUTOPURCHASE_NOTIFICATION_FORMAT using quantity and price.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.OortCloud
{
    public sealed class AutoPurchaseNotificationData : Notification
    {
        public const string TRADE_AUTOPURCHASE_NOTIFICATION_FORMAT = "TRADE_AUTOPURCHASE_NOTIFICATION_FORMAT";

        public readonly int slotId;
        public readonly int Quantity;
        public readonly float PricePerUnit;
        public readonly string lastBuyerUserName;
        public readonly EntityType type;
        public readonly int baseId;

        public AutoPurchaseNotificationData(CommandData commandData) : base(commandData)
        {
            // From here on the nested "data" object is read, not the outer command that went to
            // the base constructor.
            commandData = commandData.GetCommandData("data");
            slotId = commandData.GetInt("slotId");

            Quantity = commandData.GetInt("quantity");
            // The name is taken from the lastSellerUserName key and stored upper-cased.
            lastBuyerUserName = commandData.GetString("lastSellerUserName").ToUpper();
            // The price may carry a fractional part, so it is read as a float.
            PricePerUnit = commandData.GetFloat("price");

            // The format gets the quantity as argument 0 and the price rounded to two decimals as
            // argument 1, so 0.456 shows as 0.46.
            Message = string.Format(AstroLordsLocalization.getValue(TRADE_AUTOPURCHASE_NOTIFICATION_FORMAT), Quantity, System.Math.Round(PricePerUnit, 2));

            type = (EntityType)commandData.GetInt("resourceType");
            baseId = commandData.GetInt("baseId");
        }
    }
}
