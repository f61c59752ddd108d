/*
 * Adds the trade station's name, a required string, to the base event fields.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class TradeStationEventInfo : EventWithBaseInfo
    {
        public readonly string tradeStationName;

        public TradeStationEventInfo(CommandData data) : base(data)
        {
            tradeStationName = data.GetString("tradeStationName");
        }
    }
}
