/*
 * Extends a selling lot with the purchased count for auto-purchase slots, built either from a
 * command or from values passed in.
 */
using Astrolords.Datatypes;


namespace AstroLords.Domain.OortCloud
{
    public sealed class AutoTradeLotInfo : SellingTradeLotInfo
    {
        public long purchasedQuantity;

        public AutoTradeLotInfo(CommandData commandData) : base(commandData)
        {
            // Read as an int and widened to the long field.
            purchasedQuantity = commandData.GetInt("purchasedQuantity");

            // The base constructor has already read lastBuyerUserName; when lastSellerUserName is
            // present, its upper-cased value replaces that one.
            if (commandData.ContainsKey("lastSellerUserName"))
            {
                lastBuyerUsername = commandData.GetString("lastSellerUserName").ToUpper();
            }
        }

        public AutoTradeLotInfo(long id, double price, long quantity, EntityType type,
            long purchasedQuantity, string lastBuyerUsername) : base(id, price, quantity, type, lastBuyerUsername)
        {
            this.purchasedQuantity = purchasedQuantity;
        }
    }
}
