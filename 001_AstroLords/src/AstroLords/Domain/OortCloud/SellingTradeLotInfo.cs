/*
 * A lot the player is selling, adding the upper-cased name of its last buyer when the server sent
 * one.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    public class SellingTradeLotInfo : BaseTradeLotInfo
    {
        public string lastBuyerUsername;

        public SellingTradeLotInfo(CommandData commandData) : base(commandData)
        {
            // When the key is missing, lastBuyerUsername stays null.
            if (commandData.ContainsKey("lastBuyerUserName"))
            {
                lastBuyerUsername = commandData.GetString("lastBuyerUserName").ToUpper();
            }
        }

        /// <summary>
        /// Builds a lot from local values; the name is stored exactly as given.
        /// </summary>
        public SellingTradeLotInfo(long id, double price, long quantity, EntityType type, string lastBuyerUsername) 
            : base(id, price, quantity, type)
        {
            this.lastBuyerUsername = lastBuyerUsername;
        }
    }
}
