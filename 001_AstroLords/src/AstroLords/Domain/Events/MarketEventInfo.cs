/*
 * Parses a market trade event: trader name, base name, quantity, unit price and resource type.
 */
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class MarketEventInfo : BaseEventInfo
    {
        public readonly string baseName;
        public readonly string username;
        public readonly int quantity;
        public readonly double PricePerUnit;
        public readonly EntityType resourceType;

        public MarketEventInfo(CommandData data) : base(data)
        {
            // The username is stored upper-cased.
            username = data.GetString("username").ToUpper();
            baseName = data.GetString("baseName");
            quantity = data.GetInt("quantity");
            // The price is read as a float and widened to double, so it keeps only float
            // precision.
            PricePerUnit = data.GetFloat("price");
            resourceType = EnumUtils.parse<EntityType>(data.GetInt("resourceType"));
        }
    }
}
