/*
 * Buys a quantity from a market lot. The request carries quantity and lotId, the player's base
 * under baseId, and a nested location object that names the other party by username and baseId.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeMakePurchaseCommand : TimeoutCommand
	{
		public readonly long quantity;
		public readonly long baseId;
		public readonly long playerBaseId;
		public readonly long lotId;
		public readonly string username;
		public readonly EntityType type;

		public TradeMakePurchaseCommand(
            long quantity,
            long lotId,
            string username,
            long baseId,
            long playerBaseId,
            EntityType type
        ) : base(2301)
		{
			this.quantity = quantity;
			this.lotId = lotId;
			this.username = username;
			this.baseId = baseId;
			this.playerBaseId = playerBaseId;
			this.type = type;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("quantity", quantity);
			data.SetLong("lotId", lotId);
			// The top-level baseId takes playerBaseId, while the baseId field is sent only inside
			// location, so swapping those two constructor arguments changes which base each one
			// describes.
			data.SetLong("baseId", playerBaseId);;

			CommandData sellerLocation = new CommandData();
			sellerLocation.SetString("username", username);
			sellerLocation.SetLong("baseId", baseId);
			
			data.SetCommandData("location", sellerLocation);

		}
	}
}
