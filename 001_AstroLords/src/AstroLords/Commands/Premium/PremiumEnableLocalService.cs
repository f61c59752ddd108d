/*
 * Base for commands that enable a premium service by id. The request carries premiumServiceId, the
 * service type as an integer, and the quantity under the resourceName key.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumEnableLocalService : TimeoutCommand
	{

		public readonly int id;
		public readonly string resourceName;
		public readonly int quantity;
		public readonly PremiumServiceType type;
		public readonly string key;

		public PremiumEnableLocalService(string key, int id, PremiumServiceType type,
            string resourceName, int quantity, Astrolords.Datatypes.ServerCommand command
		) : base((int)command)
		{
            this.key = key;
			this.id = id;
			this.resourceName = resourceName;
			this.quantity = quantity;
			this.type = type;
			// Overrides the id set by the base constructor. A positive quantity keeps the given
			// command, while a quantity of 0 or less sends PremiumServiceSwitchState with the same
			// fields instead.
			_commandId = (int)(quantity > 0 ? command : ServerCommand.PremiumServiceSwitchState);
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			base.DoPrepareRequest(data);
			data.SetInt("premiumServiceId", id);
			data.SetInt("type", (int)type);
			data.SetInt(resourceName, quantity);
		}
	}
}
