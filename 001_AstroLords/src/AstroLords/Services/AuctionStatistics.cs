/*
 * Flags for the latest auction event: whether the player won or was outbid.
 */
namespace AstroLords.Services
{
    public class AuctionStatistics
    {
        public bool win;
        public bool outBid;
    }
}
