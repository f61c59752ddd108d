/*
 * Creates an auto-purchase slot on the marketplace for a resource type, quantity and price, then
 * copies the server's view of the new slot back onto the command's public fields. Because type and
 * quantity are overwritten from the reply, they afterwards hold what the server stored rather than
 * what was requested.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
    public sealed class TradeAddAutoPurchaseSlotCommand : TimeoutCommand
    {
        public long baseId;
        public long quantity;
        public long price;
        public EntityType type;
        public long packSize;

        //out
        public long slotId;
        public double pricePerUnit;
        public int purchasedQuantity;
        public string lastSellerUserName;
        public CommandData commandData;

        public TradeAddAutoPurchaseSlotCommand(long baseId, long quantity, long price, EntityType type, long packSize) : base((int) ServerCommand.MarketplaceAutoPurchaseAddSlot)
        {
            this.baseId = baseId;
            this.quantity = quantity;
            this.price = price;
            this.type = type;
            this.packSize=packSize;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetLong("quantity", quantity);
            data.SetLong("price", price);
            data.SetInt("type", (int) type);
        }

        protected override AstroLords.Services.Response DoProcessResponse(CommandData data)
        {
            commandData = data;
            // When the reply has no "data" block, only commandData is set and the other output
            // fields keep their earlier values.
            CommandData slotData = data.GetCommandDataOrNull("data");
            if (slotData != null)
            {
                // slotId is a long, filled from an int read.
                slotId = slotData.GetInt("id");
                type = EnumUtils.parse<EntityType>(slotData.GetInt("type"));
                quantity = slotData.GetLong("quantity");
                // The per-unit price is read as a float and widened into a double.
                pricePerUnit = slotData.GetFloat("price");
                purchasedQuantity = slotData.GetInt("purchasedQuantity");
                if (slotData.ContainsKey("lastSellerUserName"))
                {
                    // The name is upper-cased on read and stays null if the key has never been
                    // present.
                    lastSellerUserName = slotData.GetString("lastSellerUserName").ToUpper();
                }
            }
            // Wraps the whole outer reply, not the inner slot block.
            return new Response(this, data);
        }
    }
}
