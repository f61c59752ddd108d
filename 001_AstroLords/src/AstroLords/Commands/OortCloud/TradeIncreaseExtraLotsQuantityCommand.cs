/*
 * Sends command 2307 with the constructor's baseId as its only request field, and leaves reply
 * handling to the base class.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeIncreaseExtraLotsQuantityCommand : TimeoutCommand
	{
		public readonly long baseId;

		public TradeIncreaseExtraLotsQuantityCommand(long baseId) :
            base(2307)
		{
			this.baseId = baseId;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);;

		}
	}
}
