/*
 * Puts a quantity of a resource up for sale at a price on a base's marketplace and records the new
 * lot's id from the reply. The whole reply is stored in commandData, and lotId stays 0 if the
 * reply has no "data" block.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public sealed class TradeAddMarketLotCommand : TimeoutCommand
    {
        public readonly long baseId;
        public readonly int quantity;
        public readonly int price;
        public readonly EntityType type;

        //out
        public CommandData commandData;
        public long lotId;

        public TradeAddMarketLotCommand(long baseId, int quantity, int price, EntityType type) : base((int)ServerCommand.MarketplaceAddLot)
        {
            this.baseId = baseId;
            this.quantity = quantity;
            this.price = price;
            this.type = type;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetInt("quantity", quantity);
            data.SetInt("price", price);
            data.SetInt("type", (int)type);
        }

        protected override AstroLords.Services.Response DoProcessResponse(CommandData data)
        {
            commandData = data;
            // GetCommandDataOrNull lets a reply without the inner block pass through without
            // reading lotId.
            CommandData lotData = data.GetCommandDataOrNull("data");
            if (lotData != null)
            {
                lotId = lotData.GetLong("lotId");
            }
            // Wraps the outer reply, whereas the mission-create commands wrap the inner block.
            return new Response(this, data);
        }
    }
}
