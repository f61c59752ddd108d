/*
 * Runs a popup for requesting a switch to another fraction. On enable it shows the price, duration
 * and selectable fractions for the player's maturity level. On confirm it maps the chosen row back
 * to a fraction name and sends the request, keeping the popup open under a waiting overlay until
 * the server answers.
 */
using System.Collections.Generic;
using AstroLords.Player;

namespace AstroLords.Fractions
{
	public class ChangeFractionView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		UnityEngine.GameObject _deuteriumParent;

		[UnityEngine.SerializeField]
		UILabel _duration;

		[UnityEngine.SerializeField]
		UILabel _price;

		[UnityEngine.SerializeField]
		PopupListWithIcons _popupList;

		[UnityEngine.SerializeField]
		WaitingArrowWithBlackout _waiting;

		public static void Show()
		{
			var comp = PopUpController.Instance.showPopUp("Fractions/ChangeFractionPopup").GetComponent<ChangeFractionView>();
		}

		void OnEnable()
		{
			_waiting.Hide();

			// Maturity selects one of two setting sets, and with it the offered fractions, price
			// and duration.
			bool playerMature = ScienceRequirements.Satisfied(FractionsConfig.Instance.FractionMaturityReguirements);
			FractionsConfig.ChangingSettings set = FractionsConfig.Instance.GetChangingSettings(playerMature);

			_price.text = set.Price.Deuterium.ToString();
			_duration.text = set.Duration.ToDayHourMinutesSecondsString(3);
			_deuteriumParent.SetActive(set.Price.Deuterium > 0);

			var icons = new List<string>();
			var locNames = new List<string>();
			foreach (string fractionName in set.AllowedFractions)
			{
				// Skipping the current fraction makes popup rows the allowed list minus it, and
				// OnChangePressed depends on rebuilding exactly this sequence.
				if (fractionName == PlayerModel.CurrPlayer.Fraction.Name)
					continue;

				FractionsConfig.Fraction fractConf = FractionsConfig.Instance.Fractions[fractionName];
				locNames.Add(fractConf.LocalizedName);
				icons.Add(fractConf.Icon);
			}

			_popupList.SetItems(icons, null, locNames, null, 0);
		}

		#region click_handlers
		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}

		public void OnChangePressed()
		{
			string fractionName = string.Empty;
			int ind = _popupList.SelectedInd;
			int counter = 0;

			bool playerMature = ScienceRequirements.Satisfied(FractionsConfig.Instance.FractionMaturityReguirements);
			FractionsConfig.ChangingSettings set = FractionsConfig.Instance.GetChangingSettings(playerMature);

			// Example: allowed A, B, C with current B gives rows A and C; selected index 1 skips B
			// and matches C at counter 1. With no match the name stays empty.
			foreach (string item in set.AllowedFractions)
			{
				if (item == PlayerModel.CurrPlayer.Fraction.Name)
					continue;

				if (ind == counter)
				{
					fractionName = item;
					break;
				}

				counter ++;
			}

			_waiting.ShowWaiting();
			FractionController.SendChangeFraction(fractionName, OnFractionChanged);
		}

		void OnFractionChanged(bool success)
		{
			_waiting.Hide();
			// On failure the popup stays open, so the player can try again.
			if (success)
			{
				PopUpController.Instance.closePopup();
			}
		}
		#endregion
		
	}
}
