/*
 * Keys for auction settings, numbered implicitly from BID_STEP_MIN_RATIO at 0 to
 * TRITIUM_BASKET_ALLOCATION_RATIO at 10, so reordering renumbers them.
 */
using Beebyte.Obfuscator;

namespace AstroLords.Domain
{
    [Skip]
	public enum AuctionConfigProperty
    {
	    BID_STEP_MIN_RATIO,
	    OPENED_LOTS_MAX_NUMBER,
	    LOT_GENERATION_TIME_INTERVAL,
	    LOT_MIN_TRITIUM_SIZE,
	    LOT_MAX_TRITIUM_SIZE,
	    LOT_TRITIUM_START_PRICE_PER_UNIT,
	    LOT_INITIAL_OPEN_TIME_INTERVAL,
	    LOT_CHECK_EXTENSION_TIME_INTERVAL,
	    LOT_ADDITIONAL_OPEN_TIME_INTERVAL,
	    TRITIUM_BASKET_MAX_SIZE,
	    TRITIUM_BASKET_ALLOCATION_RATIO
    }
}
