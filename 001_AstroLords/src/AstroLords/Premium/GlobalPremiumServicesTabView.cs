/*
 * Global tab of the premium services screen. It supplies the names of services to offer and the
 * active services to show. Both lists keep only global services and drop the premium subscription
 * and premium account entries. The offer list also drops configs that forbid proposing. Order
 * follows the enumeration order of the source collections.
 */
using System.Collections.Generic;

using UnityEngine;
using AstroLords.Facebook;
using AstroLords.Datatypes;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Premium;
using Assets.Scripts.Base.Logic;
using UniRx;
using AstroLords.Shared;

namespace AstroLords.Premium {
	public class GlobalPremiumServicesTabView: PremiumServicesTabView {
		protected override List<string> GetProposedServicesNames () {
			List<string> result = new List<string> ();
			foreach (var config in PremiumServicesConfig.Instance.Configs.Values) {
				if (!config.IsGlobal) {
					continue;
				}
				if (config.Name == PremiumServicesConfig.PremiumSubscriptionServiceName) {
					continue;
				}
				if (config.Name == PremiumServicesConfig.PremiumAccountName) {
					continue;
				}
				if (!config.ProposingAllowed) {
					continue;
				}
				result.Add(config.Name);
			}
			return result;
		}

		protected override List<PremiumService> GetShownPremiumServices () {
			var result = new List<PremiumService>();
			// Reads the services the player already owns from the shared base model, while the
			// offer list reads configs instead.
			foreach (var service in BaseModel.PremiumServices.Services.Values) {
				if (service.Name == PremiumServicesConfig.PremiumSubscriptionServiceName) {
					continue;
				}
				if (service.Name == PremiumServicesConfig.PremiumAccountName) {
					continue;
				}
				if (!service.IsGlobal) {
					continue;
				}
				result.Add(service);
			}
			return result;
		}
	}
}
