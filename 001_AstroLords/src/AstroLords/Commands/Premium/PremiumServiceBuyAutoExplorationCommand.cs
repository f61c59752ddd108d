/*
 * Buys auto exploration for a base for a number of days, sending the quantity under the pilots
 * key.
 */
using AstroLords.Domain.Premium;
using AstroLords.Services;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceBuyAutoExplorationCommand : PremiumBuyLocalService
	{
		public PremiumServiceBuyAutoExplorationCommand(int days, int baseId, int quantity) : 
            base(days, baseId, "pilots", quantity,
			    Astrolords.Datatypes.ServerCommand.PremiumServiceBuyAutoExploration)
		{ }
	}
}
