/*
 * Accepting closes the pop-up and sends a starbase switch-state request with true for the shown
 * base and player; when the reply arrives, whatever its result, base data reloads and this object
 * is destroyed. Declining only closes the pop-up.
 */
using UnityEngine;

using AstroLords.Base.Buildings;
using static AstroLords.Services.AppService;
using AstroLords.Player;

namespace AstroLords.UI.Oort{
	public sealed class TradeConfirmationBehaviour : BaseBehaviour {
		public void OnConfirmationAccepted() {
			PopUpController.Instance.closePopup();
			StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBase.Id,BaseView2.ShownPlayer.Id,true, onStarbaseSwitchState);
		}

		public void OnConfirmationDeclined() {
			PopUpController.Instance.closePopup();
		}

		private void onStarbaseSwitchState(bool success){
			BaseService.LoadBaseDatas(null);
			GameObject.Destroy(this.gameObject);
		}
	}
}
