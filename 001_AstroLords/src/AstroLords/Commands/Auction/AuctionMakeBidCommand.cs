/*
 * Sends a bid on one auction lot, as the lot id and the bid amount.
 */
using AstroLords.Domain.Auction;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Auction
{   
    public class AuctionMakeBidResponse : Response
    {
        public AuctionMakeBidCommand responseCommand;     
        public AuctionMakeBidResponse(Command command, CommandData data) : base(command, data) {         
            // The `as` cast gives null for any other command type. With the right type, handlers
            // can read lotId and lotBid back from the response.
            responseCommand = command as AuctionMakeBidCommand;
        }
    }

    public class AuctionMakeBidCommand : TimeoutCommand
    {
        public readonly string lotId;
        public readonly int lotBid;

        public AuctionMakeBidCommand(string lotId, int lotBid) : base(1981) {

            this.lotId = lotId;
            this.lotBid = lotBid;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("lotId", lotId);
            // The amount is sent under the key "bid", not "lotBid".
            data.SetInt("bid", lotBid);
        }

        protected override Response DoProcessResponse(CommandData data) {
            return new AuctionMakeBidResponse(this, data);
        }
    }
}
