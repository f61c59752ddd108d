/*
 * Requests the auction lot list and turns the reply into a list of lots and a lookup by lot id.
 * The command adds no request fields.
 */
using System.Collections.Generic;
using AstroLords.Domain.Auction;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Auction
{
    public sealed class AuctionGetCommandResponse : Response
    {
        public readonly List<LotInfo> lots;
        public readonly Dictionary<string, LotInfo> lotsMap; 
        public readonly long lastUpdateTime;
        public AuctionGetCommandResponse(Command command, CommandData data) : base(command, data)
        {
            // All fields are read from the "data" sub-object of the reply.
            CommandData lotsData = data.GetCommandData("data");
            lots = new List<LotInfo>();
            lotsMap = new Dictionary<string, LotInfo>();
            lastUpdateTime = lotsData.GetLong("lastUpdateTime");

            foreach(CommandData commandData in lotsData.GetArray("lots"))
            {
                LotInfo info = new LotInfo(commandData);

                lots.Add(info);
                // Dictionary.Add throws ArgumentException if two lots share a lotId, so the lot
                // ids in a reply must be unique.
                lotsMap.Add(info.lotId, info);
            }
        }
    }

    public class AuctionGetCommand : TimeoutCommand
    {
        public AuctionGetCommand() : base(1980) {}
        
        protected override Response DoProcessResponse(CommandData data) {
            return new AuctionGetCommandResponse(this, data);
        }
    }
}
