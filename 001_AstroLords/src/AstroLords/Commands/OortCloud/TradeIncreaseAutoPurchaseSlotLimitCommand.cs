/*
 * Sends command 2304 with no request fields and no reply handling of its own.
 */
namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeIncreaseAutoPurchaseSlotLimitCommand : TimeoutCommand
	{

		public TradeIncreaseAutoPurchaseSlotLimitCommand() : base(2304)
		{

		}
	}
}
