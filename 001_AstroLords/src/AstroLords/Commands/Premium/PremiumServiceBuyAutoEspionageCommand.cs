/*
 * Buys auto espionage for a base for a number of days, sending the quantity under the spies key.
 */
using AstroLords.Domain.Premium;
using AstroLords.Services;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceBuyAutoEspionageCommand : PremiumBuyLocalService
	{
		public PremiumServiceBuyAutoEspionageCommand(int days, int baseId, int quantity) : 
            base(days, baseId, "spies", quantity,
			    Astrolords.Datatypes.ServerCommand.PremiumServiceBuyAutoEspionage)
		{ }
	}
}
