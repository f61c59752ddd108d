/*
 * Base for commands that buy a premium service for a base. After whatever the base class adds, the
 * request holds baseId, days and the quantity under a key named by resourceName: for example,
 * spies with quantity 5 writes spies = 5.
 */
using AstroLords.Domain.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumBuyLocalService : TimeoutCommand
	{
		public readonly int baseId;
		public readonly string resourceName;
		public readonly int quantity;
		public readonly int days;

		public PremiumBuyLocalService(int days, int baseId,
            string resourceName, int quantity, Astrolords.Datatypes.ServerCommand command
		) : base((int)command)
		{
			this.baseId = baseId;
			this.resourceName = resourceName;
			this.quantity = quantity;
			this.days = days;
		}
		
		protected override void DoPrepareRequest(Astrolords.Datatypes.CommandData data)
		{
			base.DoPrepareRequest(data);
			data.SetInt("baseId", baseId);
			data.SetInt("days", days);
			data.SetInt(resourceName, quantity);
		}
	}
}
