/*
 * Opens tutorial popups one at a time. Show maps the popup type to a prefab resource path and asks
 * PopUpController to open it. It then fills the title and text from localization keys, with
 * {PLAYERNAME} replaced by the current player's name. A static flag blocks further Show calls
 * until OnPopupClosed clears it.
 */
using System;
using AstroLords.Player;

namespace AstroLords.Tutorial
{
	public class TutorialPopupView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private UILabel _title;
		[UnityEngine.SerializeField]
		private UILabel _text;
		[UnityEngine.SerializeField]
		private UIDraggablePanel _panel;
		private static bool _popupOpened;
		public static void Show(TutorialShowPopupStep.TutorialPopupType type, string titleKey, string textKey)
		{
			// While a popup is marked open, further calls are dropped, not queued.
			if (!TutorialPopupView._popupOpened)
			{
				string popupResource;
				switch (type)
				{
				case TutorialShowPopupStep.TutorialPopupType.AsteroidName:
					popupResource = "Tutorial/AsteroidTutorialPopup";
					break;
				case TutorialShowPopupStep.TutorialPopupType.History:
					popupResource = "Tutorial/HistoryTutorialPopup";
					break;
				case TutorialShowPopupStep.TutorialPopupType.Introduce:
					popupResource = "Tutorial/IntroduceTutorialPopupNew";
					break;
				case TutorialShowPopupStep.TutorialPopupType.Advisor:
					popupResource = "Tutorial/MainTutorialPopup";
					break;
				case TutorialShowPopupStep.TutorialPopupType.BattleTips:
					popupResource = "Tutorial/BattleTipTutorialPopup";
					break;
				default:
					// An unknown type throws before anything opens, so the open flag stays unset.
					throw new UnityEngine.UnityException("TutorialPopupView.Show error");
				}
				TutorialPopupView popupView = PopUpController.Instance.showPopUp(popupResource).GetComponent<TutorialPopupView>();
				popupView.Init(titleKey, textKey);
				TutorialPopupView._popupOpened = true;
			}
		}
		private void Init(string titleKey, string textKey)
		{
			if (this._title != null)
			{
				this._title.text = this.GetLocalizedText(titleKey);
			}
			if (this._text != null)
			{
				this._text.text = this.GetLocalizedText(textKey);
			}
			if (this._panel != null)
			{
				// Resets the scroll panel so each new text starts from the panel's reset position.
				this._panel.ResetPosition();
			}
		}
		private string GetLocalizedText(string textKey)
		{
			string text = AstroLordsLocalization.getValue(textKey);
			// Every {PLAYERNAME} placeholder in the localized text becomes the current player's
			// name.
			text = text.Replace("{PLAYERNAME}", PlayerModel.CurrPlayer.Name);
			return text;
		}
		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}
		private void OnPopupClosed()
		{
			// Clearing the flag is what lets the next Show open a popup.
			TutorialPopupView._popupOpened = false;
		}
	}
}
