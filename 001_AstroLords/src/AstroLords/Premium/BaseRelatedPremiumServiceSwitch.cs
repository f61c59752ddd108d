/*
 * Premium service switch tied to the base currently shown. It looks up its service for that base,
 * watches shown-base changes while enabled, and opens the buy offer for that same base. Awake
 * checks that the configured service applies to a base, and skips the check when no config exists
 * for the name.
 */
using AstroLords.Player;

namespace AstroLords.Premium {
	public class BaseRelatedPremiumServiceSwitch: PremiumServiceSwitch {

		protected override void Awake() {
			base.Awake ();
			PremiumServicesConfig.PremiumServiceConfig config;
			if (!PremiumServicesConfig.Instance.Configs.TryGetValue (_serviceName, out config)) {
				return;
			}
			AppUtils.Assert (config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE, "Wrong prem service name");
		}

		protected override void OnEnable() {
			base.OnEnable ();
			// Paired with the removal in OnDisable, so the switch observes base changes only while
			// it is enabled.
			Player.BaseView2.ShownBaseChanges.AddObserver (this);
		}

		protected override void OnDisable() {
			Player.BaseView2.ShownBaseChanges.RemoveObserver (this);
			base.OnDisable ();
		}

		protected override DurablePremiumService GetPremService () {
			return Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetServiceForBase (_serviceName, Player.BaseView2.ShownBaseId);
		}

		protected override void ShowBuyProposition () {
			if (_serviceName == PremiumServicesConfig.AutoExplorationServiceName) {
				PremiumServicesView.ShowBuyAutoexplorationServiceProposition (Player.BaseView2.ShownBaseId);
				return;
			} 
			if (_serviceName == PremiumServicesConfig.AutoEspionageServiceName) {
				PremiumServicesView.ShowBuyAutoespionageServiceProposition (Player.BaseView2.ShownBaseId);
				return;
			}
			PremiumServicesView.ShowBuyLocalServiceProposition (string.Empty, _serviceName, Player.BaseView2.ShownBaseId);
		}
	}
}
