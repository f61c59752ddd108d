/*
 * Drives the premium account tab: it shows whether the current premium service is active, counts
 * down its remaining time and a promo-period timer every frame, and lets the player pick an
 * interval, pay deuterium and activate or extend the service. Which service the tab works with is
 * recomputed on each use by CurrPremiumAccountServiceName, which switches between the plain
 * premium account and the subscription depending on server config, the promo state and the
 * buy-subscription quest. Init must run first because it fills the interval combobox and the
 * parallel _intervalNames list that price and purchase code read. While enabled the view listens
 * to the premium services collection, and after ShowPremiumActive it also listens to the current
 * service; UpdateData turns those notifications into partial or full refreshes.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;
using AstroLords.Donate.External;
using AstroLords.Net;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AstroLords.Premium
{
	public class PremiumAccountTabView : MonoBehaviour, IObserver
	{
		[SerializeField]
		private GameObject _serviceActivatedParent;
		[SerializeField]
		private UILabel _timer;
		[SerializeField]
		private UIButton _activateButton;
		private long _prevRemainingTicks; //оптимизация: если таймер не изменился, мы не выполняем работу по перерасчету
		// и перерисовке его

		[SerializeField]
		private UILabel _promoTimer;
		[SerializeField]
		private UILabel _promoDurationLeft;
		[SerializeField]
		private UISprite _premiumStar;
		[SerializeField]
		private UISprite _premiumSubscriptionStar;

		[SerializeField]
		private GameObject _premiumInactive;
		[SerializeField]
		private GameObject _premiumActive;

		[SerializeField]
		private UILabel _activateButtonLabel;
		[SerializeField]
		private UILabel _activatedButtonLabel;

		[SerializeField]
		private string _buyPremiumAccountConfirmationKey;
		[SerializeField]
		private string _enlongPremiumAccountConfirmationKey;

		[SerializeField]
		private GameObject _premiumSubscriptionInfoButton;

		[SerializeField]
		private GameObject _promocodesParent;

		[SerializeField]
		private UILabel _premiumAccountStatusText;
		[SerializeField]
		private UILabel _premiumSubscriptionStatusText;


		[SerializeField]
		private PopupListWithIcons _intervalCombobox;
		[SerializeField]
		private UILabel _price;
		/// <summary>
		/// Internal interval keys in the same reversed order as the combobox entries, so a combobox
		/// index picks the matching key; null until InitPriceAndInterval runs.
		/// </summary>
		private List<string> _intervalNames;

		[SerializeField]
		private UILabel _premiumServicesDescriptionLabel;
		[SerializeField]
		private CheckboxWith3States _autoEnlongationCheckbox;


		public void Init()
		{
			if (_promocodesParent != null)
			{
				_promocodesParent.SetActive(ConfigMaster.PromocodesEnabled);
			}

			InitPriceAndInterval();

			ShowPremiumAccountServices();
		}

		public void Show()
		{
			gameObject.SetActive(true);
			// Passing null takes the full-refresh branch of UpdateData, so opening the tab updates
			// the timer, the active state, the price and the auto-prolong checkbox.
			UpdateData(null);
			UpdatePrice();
		}

		void OnDisable()
		{
			if (GetPremiumAccountService() != null)
			{
				GetPremiumAccountService().RemoveObserver(this);
			}
			// Removes the collection subscription added in OnEnable; the service subscription
			// removed above is the one ShowPremiumActive added.
			BaseModel.PremiumServices.RemoveObserver(this);
		}

		void OnEnable()
		{
			BaseModel.PremiumServices.AddObserver(this);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void UpdateServiceStatus()
		{
			UpdateTimer();
			ShowPremiumActive(GetPremiumAccountService() != null && !GetPremiumAccountService().Expired);
			UpdatePrice();
			UpdateEnlongation();
		}

		private DurablePremiumService GetPremiumAccountService()
		{
			// Only the first entry for the current name is used; an empty list, or a first entry
			// that is not durable, gives null, which callers treat as no service.
			List<PremiumService> services = BaseModel.PremiumServices.GetServices(CurrPremiumAccountServiceName);
			if (services.Count == 0)
				return null;
			return services[0] as DurablePremiumService;
		}

		public void UpdateData(IObservable data)
		{
			if (!gameObject.activeSelf)
				return;

			// A change in the collection only refreshes the active/inactive widgets; any other
			// source, including the service itself or null from Show, runs the full status
			// refresh.
			if (data == BaseModel.PremiumServices)
			{
				var service = GetPremiumAccountService();
				bool isActive = service != null && !service.Expired;
				ShowPremiumActive(isActive);
			}
			else
			{
				UpdateServiceStatus();
			}
		}

		void Update()
		{
			UpdateTimer();
			UpdatePromoTimer();
		}

		void UpdateTimer()
		{
			// With no live service the remaining-time block is hidden, and the timer text is left
			// as it was.
			if (GetPremiumAccountService() == null || GetPremiumAccountService().Expired)
			{
				if (_serviceActivatedParent.gameObject.activeSelf)
					_serviceActivatedParent.gameObject.SetActive(false);
				return;
			}

			if (!_serviceActivatedParent.gameObject.activeSelf)
				_serviceActivatedParent.gameObject.SetActive(true);

			long delta = GetPremiumAccountService().EndTime - AppGlobalVariables.ServerTick;
			// Truncates to a whole multiple of 1000, e.g. 12345 becomes 12000, so the comparison
			// below skips redrawing until the value crosses the next step.
			delta = delta - delta % 1000L;

			if (_prevRemainingTicks == delta)
				return;

			_timer.text = delta.ToDayHourMinutesSecondsString(3);
			_prevRemainingTicks = delta;
		}

		void UpdatePromoTimer()
		{
			// Both promo labels are shown only while the promo period quest exists and has Started
			// status.
			QuestModel startedQuest = QuestsModel.Instance.GetQuestByName(QuestsConfig.PromoPeriod, true);
			if (startedQuest == null || startedQuest.Status != QuestStatus.Started)
			{
				_promoTimer.gameObject.SetActive(false);
				_promoDurationLeft.gameObject.SetActive(false);
				return;
			}

			_promoTimer.gameObject.SetActive(true);
			_promoDurationLeft.gameObject.SetActive(true);

			// Uses the same 1000-step truncation as UpdateTimer and writes to the same
			// _prevRemainingTicks field.
			long delta = startedQuest.ExpirationTime - AppGlobalVariables.ServerTick;
			delta = delta - delta % 1000L;

			if (_prevRemainingTicks == delta)
				return;

			_promoTimer.text = delta.ToDayHourMinutesSecondsString(3);
			_prevRemainingTicks = delta;
		}

		/// <summary>
		/// True, which means the plain premium account is shown, when the server has no
		/// subscriptions or no buy-subscription quest exists; otherwise it is true only when no
		/// promo period runs, the player has no subscription service and that quest is finished.
		/// </summary>
		static bool ShowPremiumAccountWithoutWithdraw
		{
			get
			{
				if (!PremiumServicesConfig.ServerWithSubscription)
				{
					return true;
				}
				if (BuySubscriptionPopup.BuySubscriptionQuest == null)
				{
					return true;
				}

				return !BaseModel.PremiumServices.IsPromoPeriod &&
					   BaseModel.PremiumServices.GetPremiumSubscriptionService() == null &&
					   BuySubscriptionPopup.BuySubscriptionQuest.IsFinished;
			}
		}

		public static string CurrPremiumAccountServiceName
		{
			get
			{
				// Config, service and PlayerPrefs lookups all go through this name, so a change in
				// the inputs above moves the whole tab to the other service.
				return ShowPremiumAccountWithoutWithdraw
					   ? PremiumServicesConfig.PremiumAccountName
					   : PremiumServicesConfig.PremiumSubscriptionServiceName;
			}
		}

		private void ShowPremiumActive(bool active)
		{
			// Exactly one status text is visible, picked by mode; each star needs both its
			// matching mode and an active service.
			_premiumAccountStatusText.gameObject.SetActive(ShowPremiumAccountWithoutWithdraw);
			_premiumSubscriptionStatusText.gameObject.SetActive(!ShowPremiumAccountWithoutWithdraw);

			_premiumStar.gameObject.SetActive(active && ShowPremiumAccountWithoutWithdraw);
			_premiumSubscriptionStar.gameObject.SetActive(active && !ShowPremiumAccountWithoutWithdraw);
			_premiumInactive.gameObject.SetActive(!active);
			if (_premiumActive != null)
			{
				_premiumActive.gameObject.SetActive(active);
			}

			_activateButtonLabel.gameObject.SetActive(!active);
			_activatedButtonLabel.gameObject.SetActive(active);

			// Subscribes the view to the current service so that the service's own notifications
			// reach UpdateData and trigger the full refresh.
			if (GetPremiumAccountService() != null)
			{
				GetPremiumAccountService().AddObserver(this);
			}

			_premiumSubscriptionInfoButton.SetActive(PremiumServicesConfig.ServerWithSubscription);
		}

		public void OnActivateOrEnlongPressed()
		{
			var config = PremiumServicesConfig.Instance.Configs[CurrPremiumAccountServiceName];

			// The deuterium balance is checked before any popup opens; e.g. a price of 300 with
			// 250 in stock shows the not-enough-deuterium alert and stops.
			int priceForPressedInterval = config.GetPricePerInterval(SelectedIntervalName);
			if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < priceForPressedInterval)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
				return;
			}

			// Both branches open the same confirmation popup and differ only in the text key: the
			// buy text when no service exists yet, the extend text otherwise.
			if (GetPremiumAccountService() == null)
			{
				SpendingConfirmationPopup.Show(OnActivateOrEnlongConfirmed,
											   AstroLordsLocalization.getValue(_buyPremiumAccountConfirmationKey),
											   config.GetLocalizedIcon(), "PremiumAtlas",
											   priceForPressedInterval, CurrencyType.DEUTERIUM);
			}
			else
			{
				SpendingConfirmationPopup.Show(OnActivateOrEnlongConfirmed,
											   AstroLordsLocalization.getValue(_enlongPremiumAccountConfirmationKey),
											   config.GetLocalizedIcon(), "PremiumAtlas",
											   priceForPressedInterval, CurrencyType.DEUTERIUM);
			}
		}

		public void OnActivateOrEnlongConfirmed(bool confirmed)
		{
			if (!confirmed)
				return;
			// The service is looked up again after confirmation, so the choice between activating
			// and prolonging reflects the state at that moment.
			if (GetPremiumAccountService() == null)
			{
				// In subscription mode with no service yet, the buy-subscription quest is
				// completed first, and the selected interval is then bought as a prolongation once
				// the created service appears.
				if (PremiumServicesConfig.ServerWithSubscription &&
					!ShowPremiumAccountWithoutWithdraw)
				{
					QuestsController.Instance.SendCompleteNow(BuySubscriptionPopup.BuySubscriptionQuest.Id, true, quest => SendProlongPremiumAccountAfterItsCreated());
				}
				else
				{
					SendActivatePremiumAccount();
				}
			}
			else
			{
				SendProlongPremiumAccount();
			}
		}

		private void SendActivatePremiumAccount()
		{
			// The auto-prolong flag sent with activation comes from the checkbox, which
			// UpdateEnlongation fills from PlayerPrefs while no service exists.
			PremiumServicesController.Instance.Activate(CurrPremiumAccountServiceName,
														SelectedIntervalName,
														-1, -1, -1, -1,
														_autoEnlongationCheckbox.State == CheckboxWith3States.States.Checked,
														(response, request) => OnPremimBuyResponse(response, true)
														);
		}

		private void SendProlongPremiumAccount()
		{
			PremiumServicesController.Instance.Prolong(GetPremiumAccountService().Id, SelectedIntervalName, (response, request) => OnPremimBuyResponse(response, false));
		}

		private void SendProlongPremiumAccountAfterItsCreated()
		{
			// Runs on the shared MonoBehaviourInstance rather than on this view, so disabling the
			// tab does not stop the wait.
			MonoBehaviourInstance.Instance.StartCoroutine(WaitingAndProlongingPremiumAccount());
		}

		private IEnumerator WaitingAndProlongingPremiumAccount()
		{
			// Polls every half second, with no limit, until the service created by the quest
			// completion appears in the model.
			while (GetPremiumAccountService() == null)
			{
				yield return new WaitForSeconds(.5f);
			}
			PremiumServicesController.Instance.Prolong(GetPremiumAccountService().Id,
													   SelectedIntervalName,
													   (response, request) => OnPremimBuyResponse(response, false));
		}

		private void OnPremimBuyResponse(CommandData responseData, bool buyOrProlong)
		{
			// If the response carries an error it is shown and no success alert follows; the flag
			// chooses between the activated and the prolonged message.
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				return;
			PopUpController.Instance.showAlertWithMessageKey(buyOrProlong
															 ? "PREMIUM_ACCOUNT_ACTIVATED"
															 : "PREMIUM_ACCOUNT_PROLONG");
		}

		private string SelectedIntervalName
		{
			get
			{
				// Reads the key at the combobox index from the parallel list; null only before
				// InitPriceAndInterval has run.
				return _intervalNames == null ? null : _intervalNames[_intervalCombobox.SelectedInd];
			}
		}

		private void InitPriceAndInterval()
		{
			var config = PremiumServicesConfig.Instance.Configs[CurrPremiumAccountServiceName];

			var localisedIntervalNames = config.GetLocalisedAllowedIntervalNames();
			// Both lists are reversed the same way so their indices stay aligned; e.g. allowed
			// keys [a, b, c] become [c, b, a], and combobox index 0 selects c.
			localisedIntervalNames.Reverse();
			_intervalCombobox.SetItems(null, null, localisedIntervalNames, null, 0);

			var intervalNames = config.GetAllowedIntervalNames();
			intervalNames.Reverse();
			_intervalNames = intervalNames;
		}

		public void OnIntervalSelectionChanged()
		{
			UpdatePrice();
		}

		private void UpdatePrice()
		{
			string selectedIntervalName = SelectedIntervalName;
			var config = PremiumServicesConfig.Instance.Configs[CurrPremiumAccountServiceName];
			int priceForSelectedInterval = config.GetPricePerInterval(selectedIntervalName);
			// The price label is always updated; the button state below is evaluated only for an
			// existing service with a selected interval, and is left unchanged otherwise.
			_price.text = priceForSelectedInterval.ToString();

			PremiumService service = GetPremiumAccountService();
			if (service == null)
			{
				return;
			}

			var itemInfo = PremiumServicesConfig.Instance.Configs[CurrPremiumAccountServiceName];

			if (string.IsNullOrEmpty(selectedIntervalName))
			{
				return;
			}
			long selectedIntervalTicks = PremiumServicesConfig.Instance.GetIntervalByKey(selectedIntervalName);

			// Disables the button when extending would push the end past the configured limit;
			// e.g. an EndTime of 1000 plus an interval of 500 gives 1500, which is above a
			// MaxDurationTo of 1400, so the button turns off.
			if (itemInfo.MaxDurationTo < ((DurablePremiumService)service).EndTime + selectedIntervalTicks)
			{
				_activateButton.isEnabled = false;
			}
			else
			{
				_activateButton.isEnabled = true;
			}
		}

		private void ShowPremiumAccountServices()
		{
			var config = PremiumServicesConfig.Instance.Configs[CurrPremiumAccountServiceName];

			var sb = new StringBuilder();
			// Starts with the current service's own description, then adds one dashed line for
			// each config entry that belongs to the shown mode: subscription entries in
			// subscription mode, account entries otherwise.
			sb.Append(config.GetLocalizedDescription());
			foreach (PremiumServicesConfig.PremiumServiceConfig item in PremiumServicesConfig.Instance.Configs.Values)
			{
				if ((!ShowPremiumAccountWithoutWithdraw && !item.IsInPremiumSubscription) ||
					(ShowPremiumAccountWithoutWithdraw && !item.IsInPremiumAccount))
					continue;

				sb.Append("\n- ");
				sb.Append(item.GetLocalizedDescription());
			}
			_premiumServicesDescriptionLabel.text = sb.ToString();
		}

		public void OnAutoEnlongationChanged()
		{
			// For an existing service the server flag is flipped from its current model value
			// rather than read from the checkbox; in either case the checkbox state is then stored
			// locally under the current service name.
			if (GetPremiumAccountService() != null)
			{
				PremiumServicesController.Instance.ChangeAutoProlongState(GetPremiumAccountService().Id,
																		  !GetPremiumAccountService().IsAutoProlong);
			}
			SetAutoEnlongationCheckboxState(CurrPremiumAccountServiceName, _autoEnlongationCheckbox.State == CheckboxWith3States.States.Checked);
		}

		private void UpdateEnlongation()
		{
			if (GetPremiumAccountService() != null)
			{
				// An existing service's server flag takes priority over the locally stored
				// preference.
				_autoEnlongationCheckbox.Checked = GetPremiumAccountService().IsAutoProlong;
			}
			else
			{
				_autoEnlongationCheckbox.Checked = GetAutoEnlongationCheckboxState(CurrPremiumAccountServiceName);
			}
		}

		public static bool GetAutoEnlongationCheckboxState(string serviceName)
		{
			string propName = serviceName + "_AUTOENLONGATION";

			// PlayerPrefs returns 0 for a missing key, so an unset preference reads as off.
			if (PlayerPrefs.GetInt(propName) == 1)
				return true;
			else
				return false;
		}

		public static void SetAutoEnlongationCheckboxState(string serviceName, bool enabled)
		{
			string propName = serviceName + "_AUTOENLONGATION";
			PlayerPrefs.SetInt(propName, enabled ? 1 : 0);
		}

		public void OnPremiumInfoPressed()
		{
			string localizationKey = string.Empty;
			// The promo period takes precedence over the account/subscription choice when picking
			// the info text.
			if (BaseModel.PremiumServices.IsPromoPeriod)
			{
				localizationKey = "PROMO_PERIOD_INFO_MESSAGE";
			}
			else if (ShowPremiumAccountWithoutWithdraw)
			{
				localizationKey = "PREMIUM_ACCOUNT_INFO_MESSAGE";
			}
			else
			{
				localizationKey = "PREMIUM_SUBSCRIPTION_INFO_MESSAGE";
			}

			GeneralInfoPopup.Show(AstroLordsLocalization.getValue("PREMIUM_INFOPOPUP_TITLE"),
								  AstroLordsLocalization.getValue(localizationKey),
								  string.Empty);
		}

	}
}
