/*
 * Cancels a market lot on a base. The request carries only lotId and baseId, while the entity type
 * and quantity passed to the constructor stay readable on the command as readonly fields.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeCancelMarketLotCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly long lotId;
		public readonly EntityType type;
		public readonly long quantity;
		

		public TradeCancelMarketLotCommand(long baseId, long lotId, EntityType type, long quantity) :
            base(2303)
		{
			this.baseId = baseId;
			this.lotId = lotId;
			this.type = type;
			this.quantity = quantity;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("lotId", lotId);
			data.SetLong("baseId", baseId);
		}
	}
}
