/*
 * Cancels an auto-purchase slot on a base by sending slotId and baseId. When the reply is
 * processed, the command keeps the raw reply and reads the integer under data into
 * returnedCreditsQuantity.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeCancelAutoPurchaseSlotCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly long slotId;


		/// <summary>
		/// Stays zero, and commandData stays null, until DoProcessResponse runs.
		/// </summary>
		public int returnedCreditsQuantity;
		public CommandData commandData;

		public TradeCancelAutoPurchaseSlotCommand(long baseId, long slotId) :
            base(2306)
		{
			this.baseId = baseId;
			this.slotId = slotId;

		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("slotId", slotId);
			data.SetLong("baseId", baseId);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			commandData = data;
			returnedCreditsQuantity = data.GetInt("data");
			return new Response(this, data);
		}
	}
}
