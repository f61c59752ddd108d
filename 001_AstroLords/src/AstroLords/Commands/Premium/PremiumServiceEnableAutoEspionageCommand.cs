/*
 * Enables the AUTO_ESPIONAGE premium service with the quantity under spies; a quantity of zero or
 * less goes out as PremiumServiceSwitchState instead.
 */
using AstroLords.Domain.Premium;
using AstroLords.Services;
using AstroLords.UI.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceEnableAutoEspionageCommand : PremiumEnableLocalService
	{
		public PremiumServiceEnableAutoEspionageCommand(string key, int premiumServiceId, int quantity) : 
            base(key, premiumServiceId,
			    PremiumServiceType.AUTO_ESPIONAGE, "spies", quantity, 
                Astrolords.Datatypes.ServerCommand.PremiumServiceEnableAutoEspionage)
		{ }
	}
}
