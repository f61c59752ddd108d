/*
 * Reads a market lot's minimum, maximum and recommended prices and its pack size from four
 * required integer keys; the constructor stores them as given and does not compare them with each
 * other.
 */
namespace AstroLords.Domain
{
    using Astrolords.Datatypes;

    public sealed class MarketLotConfigInfo
    {
        public readonly int minPrice;
        public readonly int maxPrice;
        public readonly int recommendedPrice;
        public readonly int packSize;

        public MarketLotConfigInfo(CommandData commandData)
        {
            this.minPrice = commandData.GetInt("minPrice");
            this.maxPrice = commandData.GetInt("maxPrice");
            this.recommendedPrice = commandData.GetInt("recommendedPrice");
            this.packSize = commandData.GetInt("packSize");
        }
    }
}
