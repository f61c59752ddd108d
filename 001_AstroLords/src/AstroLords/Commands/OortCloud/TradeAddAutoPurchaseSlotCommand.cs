using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
    /// <summary>
    /// Adds an auto-purchase slot. Its fields are overwritten from the server's "data" block when
    /// that block is present.
    /// </summary>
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

        /// <summary>
        /// Only base, quantity, price and type are sent.
        /// </summary>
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
            // A missing "data" block leaves the output fields untouched; the raw response stays
            // available in commandData.
            CommandData data1 = data.GetCommandDataOrNull("data");
            if (data1 != null)
            {
                // The id is read as an int into a long field.
                slotId = data1.GetInt("id");
                type = EnumUtils.parse<EntityType>(data1.GetInt("type"));
                quantity = data1.GetLong("quantity");
                pricePerUnit = data1.GetFloat("price");
                purchasedQuantity = data1.GetInt("purchasedQuantity");
                if (data1.ContainsKey("lastSellerUserName"))
                {
                    // The seller name is upper-cased only when the key exists; otherwise it keeps
                    // its earlier value.
                    lastSellerUserName = data1.GetString("lastSellerUserName").ToUpper();
                }
            }
            return new Response(this, data);
        }
    }
}
