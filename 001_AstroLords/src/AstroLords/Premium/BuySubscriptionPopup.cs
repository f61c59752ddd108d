/*
 * Shows the prompt to buy a premium subscription, in one of two forms picked by whether the player
 * holds a subscription service (AfterPromo). "Play free" asks for confirmation. If no subscription
 * exists it completes the buy-subscription quest with false; otherwise it removes the subscription
 * service. "Buy" either completes that quest with true and opens the purchase popup once the
 * server responds, or opens the purchase popup at once. A purchase reported as unsuccessful hands
 * control back to the controller, which may show this popup again.
 */
using Assets.Scripts.Base.Logic;
using AstroLords.Quests;
using AstroLords.Observers;
using UnityEngine;
using AstroLords.Premium;

namespace AstroLords.Premium
{
	public class BuySubscriptionPopup : MonoBehaviour
	{
		[SerializeField]
		private UILabel _descriptionAfterPromo;
		[SerializeField]
		private UILabel _descriptionAfterSubscription;
		[SerializeField]
		private UILabel _buyAfterPromoTitle;
		[SerializeField]
		private UILabel _buyAfterSubscriptionTitle;

		/// <summary>
		/// Runs on every enable, so a popup reused from an earlier show picks up the current
		/// subscription state.
		/// </summary>
		void OnEnable()
		{
			Init();
		}

		void Init()
		{
			// Read once so both label pairs use the same value; exactly one pair ends up visible.
			bool afterPromo = AfterPromo;

			_descriptionAfterPromo.gameObject.SetActive(afterPromo);
			_buyAfterPromoTitle.gameObject.SetActive(afterPromo);

			_descriptionAfterSubscription.gameObject.SetActive(!afterPromo);
			_buyAfterSubscriptionTitle.gameObject.SetActive(!afterPromo);
		}

		void Close()
		{
			PopUpController.Instance.closePopup();
		}

		public void OnPlayFreePressed()
		{
			ConfirmationPopup.Show(OnPlayFreeConfirmed, AstroLordsLocalization.getValue("PREMIUM_PLAY_FREE_CONFIRMATION"));
		}

		private void OnPlayFreeConfirmed(bool confirmed)
		{
			if(!confirmed)
				return;

			// The popup closes before the quest or removal request is sent, so the request's
			// result is never shown here.
			Close();

			if(AfterPromo)
				QuestsController.Instance.SendCompleteNow(BuySubscriptionQuest.Id, false);
			else
				PremiumServicesController.Instance.Remove(BaseModel.PremiumServices.GetPremiumSubscriptionService().Id);
		}

		public void OnBuySubscriptionPressed()
		{
			// In the promo case the purchase popup waits for the quest response, which arrives in
			// OnClaimSubscriptionQuestResponse.
			if(AfterPromo)
				QuestsController.Instance.SendCompleteNow(BuySubscriptionQuest.Id, true, OnClaimSubscriptionQuestResponse);
			else
				OpenPremiumPopup();
		}

		private void OnClaimSubscriptionQuestResponse(QuestModel quest)
		{
			OpenPremiumPopup();
		}

		private void OpenPremiumPopup()
		{
			Close();
			PremiumServicesView.ShowBuyPremiumAccountProposition(string.Empty, OnSubscriptionBought);
		}

		/// <summary>
		/// A successful purchase needs nothing more; any other result lets the controller decide
		/// whether to offer this popup again.
		/// </summary>
		private void OnSubscriptionBought(bool success)
		{
			if(success)
				return;

			PremiumServicesController.Instance.ShowBuySubscriptionPopupIfNeeded();
		}

		bool AfterPromo
		{
			// True when the premium model has no subscription service.
			get { return BaseModel.PremiumServices.GetPremiumSubscriptionService() == null; }
		}

		public static QuestModel BuySubscriptionQuest
		{
			get
			{
				return QuestsModel.Instance.GetQuestByName(QuestsConfig.BuySubscription, true);
			}
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}
	}
}
