/*
 * Builds the two lists a premium tab needs for local services: config names that can still be
 * offered, and the player's current services to display. Both lists skip global entries, the
 * subscription service and the premium account, so each of those appears only in other places.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.Clean.Configuration;

namespace AstroLords.Premium
{
	public class LocalPremiumServicesTabView : PremiumServicesTabView
	{
		protected override List<string> GetProposedServicesNames()
		{
			List<string> list = new List<string>();
			foreach (PremiumServicesConfig.PremiumServiceConfig config in PremiumServicesConfig.Instance.Configs.Values)
			{
				if (config.IsGlobal)
					continue;

				if (config.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
					continue;

				if (config.Name == PremiumServicesConfig.PremiumAccountName)
					continue;

				// Only offers carry the ProposingAllowed check. The current services below are
				// shown whatever their config says.
				if (!config.ProposingAllowed)
					continue;

				list.Add(config.Name);
			}

			return list;
		}

		protected override List<PremiumService> GetShownPremiumServices()
		{
			List<PremiumService> list = new List<PremiumService>();
			// Walks the live services held by the base model rather than the configs, so a service
			// appears once for each instance.
			foreach (PremiumService service in Assets.Scripts.Base.Logic.BaseModel.PremiumServices.Services.Values)
			{
				if (service.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
					continue;

				if (service.Name == PremiumServicesConfig.PremiumAccountName)
					continue;

				if (service.IsGlobal)
					continue;

				list.Add(service);
			}

			return list;
		}
	}
}
