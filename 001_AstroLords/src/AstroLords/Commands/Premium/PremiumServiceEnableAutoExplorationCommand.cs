/*
 * Enables the AUTO_EXPLORATION premium service with the quantity under pilots; a quantity of zero
 * or less goes out as PremiumServiceSwitchState instead.
 */
using AstroLords.Domain.Premium;
using AstroLords.Services;
using AstroLords.UI.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceEnableAutoExplorationCommand : PremiumEnableLocalService
	{
		public PremiumServiceEnableAutoExplorationCommand(string key, int premiumServiceId, int quantity) : 
            base(key, premiumServiceId,
			    PremiumServiceType.AUTO_EXPLORATION, "pilots", quantity,
			    Astrolords.Datatypes.ServerCommand.PremiumServiceEnableAutoExploration)
		{ }
	}
}
