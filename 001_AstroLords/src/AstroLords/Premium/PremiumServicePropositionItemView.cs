/*
 * Card offering a premium service the player does not have yet. It fills in the title,
 * description, icon and price from config, and its manage click leads to the static
 * ShowProposition, which picks a popup by whether the service is global, whether it is durable,
 * and its name. The static _proposedServiceName holds the service name between opening a
 * confirmation and its callback, so only one global proposition can be pending at a time. Other
 * code can call the public ShowProposition by name to offer a service, with an optional question.
 */
using UnityEngine;
using AstroLords.Premium;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Player;
using AstroLords.Tutorial;

namespace AstroLords.Premium
{
	public class PremiumServicePropositionItemView : MonoBehaviour
	{
		private string _serviceName;
		private PremiumServicesConfig.PremiumServiceConfig _config;

		[SerializeField]
		private GameObject _buyButtonParent;

		[SerializeField]
		private UILabel _titleLabel;
		[SerializeField]
		private UILabel _descriptionLabel;
		[SerializeField]
		private UISprite _spriteLabel;
		[SerializeField]
		private UILabel _priceLable;

		public virtual void Init(string serviceName)
		{
			_serviceName = serviceName;
			_config = PremiumServicesConfig.Instance.Configs[serviceName];

			InitContent();

			// tutorial stuff
			TutorialControl buySubscriptionTutorial = _buyButtonParent.GetComponent<TutorialControl>();
			if(buySubscriptionTutorial != null)
				buySubscriptionTutorial.Name = serviceName;
		}

		private void InitContent()
		{
			// locale
			_titleLabel.text = _config.GetLocalizedTitle();
			_descriptionLabel.text = _config.GetLocalizedDescription();
			_spriteLabel.spriteName = _config.GetLocalizedIcon();
			// Non-durable services have one fixed price; durable ones show the cheapest option,
			// labelled with the "from" text. The price label is optional.
			if (!_config.Durable && _priceLable != null)
				_priceLable.text = _config.Price.ToString();
			else if( _priceLable != null)
				_priceLable.text = AstroLordsLocalization.getFormat("PREMIUM_PRICE_FROM") + " " + _config.GetMinimalPrice();

		}

		public void OnManageClicked()
		{
			// The auto-equip services need a general, so the player gets an alert instead of a
			// proposition when the shown player has none.
			if(_config.Name == PremiumServicesConfig.AutoEquipMinibotsServiceName ||_config.Name == PremiumServicesConfig.AutoEquipShellsServiceName)
			{
				if(BaseView2.ShownPlayer.GeneralsCount == 0)
				{
					PopUpController.Instance.showAlertWithMessageKey("PREMIUM_NEEDS_GENERAL");
					return;
				}
			}

			ShowProposition(null, _config);
		}

		private static string _proposedServiceName;
		private static string _buyNotDurableConfirmationKey = "PREMIUM_QUESTION_ACTIVATE_FOREVER";

		private static void ShowProposition(string question, PremiumServicesConfig.PremiumServiceConfig config)
		{
			// Only global services set _proposedServiceName here; local services finish activation
			// inside their own popups.
			if(config.IsGlobal)
			{
				_proposedServiceName = config.Name;
				if(config.Durable)
				{
					ManagePremiumServicePopup.ShowForNewService(OnActivateDurableConfirmed, question, config.Name);
				}
				else
				{
					// Non-durable global services are bought outright for deuterium after
					// confirmation. The question text is appended to the formatted prompt.
					SpendingConfirmationPopup.Show(OnActivateConfirmed,
						string.Format(AstroLordsLocalization.getValue(_buyNotDurableConfirmationKey), config.GetLocalizedTitle()) + question, config.GetLocalizedIcon(), "PremiumAtlas", config.Price, CurrencyType.DEUTERIUM);
				}
			}
			else if(config.Name == PremiumServicesConfig.AutoEspionageServiceName)
			{
				ManageAutoEspionageAutoExploration.ShowForAutoEspionage(question);
			}
			else if(config.Name == PremiumServicesConfig.AutoExplorationServiceName)
			{
				ManageAutoEspionageAutoExploration.ShowForAutoExploration(question);
			}
			else
			{
				ManageLocalPremiumServicePopup.ShowForLocalService(question, config.Name);
			}
		}

		public static void ShowProposition(string question, string serviceName)
		{
			// Stored before the lookup so the confirmation callbacks can activate the right
			// service.
			_proposedServiceName = serviceName;
			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[_proposedServiceName];

			ShowProposition(question, config);
		}

		private static void OnActivateDurableConfirmed(bool confirmed, string intervalName, int baseId, int lordId, bool autoprolong)
		{
			if(!confirmed)
				return;

			// Unit counts do not apply to global services, so spies and pilots are sent as -1.
			PremiumServicesController.Instance.Activate(_proposedServiceName, intervalName, baseId, lordId, -1, -1, autoprolong);
		}

		private static void OnActivateConfirmed(bool confirmed)
		{
			if(!confirmed)
				return;

			PremiumServicesController.Instance.Activate(_proposedServiceName);
		}
	}
}
