/*
 * Obsolete holder for a lord's travel price and ship level, built either from a server data block
 * or from a bare consumption value.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Commands
{
    [System.Obsolete]
    public class LordTravellingPrice
    {
        public readonly int ShipLevel;
        public readonly int Price;

        /// <summary>
        /// ShipLevel is read only when the "shipLevel" key exists and otherwise stays 0, while
        /// "price" is always read.
        /// </summary>
        public LordTravellingPrice(CommandData data)
        {
            if (data.ContainsKey("shipLevel"))
            {
                ShipLevel = data.GetInt("shipLevel");
            }
            Price = data.GetInt("price");
        }

        /// <summary>
        /// Sets ShipLevel to -1, unlike the data constructor, which leaves it at 0 when "shipLevel"
        /// is missing.
        /// </summary>
        public LordTravellingPrice(int consumption)
        {
            Price = consumption;
            ShipLevel = -1;
        }
    }
}
