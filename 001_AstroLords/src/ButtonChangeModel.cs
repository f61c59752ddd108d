/*
 * Enables this button and shows its parent only when the shown base's type has premium asteroid
 * variants. A click opens the premium asteroid purchase view.
 */
using AstroLords.Base;
using UnityEngine;
using AstroLords.Player;

public class ButtonChangeModel : MonoBehaviour 
{
	UIButton _button;

	[SerializeField]
	GameObject _hideableParent;

	private void OnEnable()
	{
		_button = GetComponent<UIButton>();
		// Rechecked on every enable, so the state follows whichever base is shown at that moment.
		bool isPremiumAsteroidsAvailable = BuyPremiumAsteroidView.GetPremiumAsteroidVariantsCount(BaseView2.ShownBase.Type) > 0;
		if (_button != null)
		{
			_button.isEnabled = isPremiumAsteroidsAvailable;
		}

		if (_hideableParent != null)
		{
			_hideableParent.SetActive(isPremiumAsteroidsAvailable);
		}
	}

	private void OnClick()
	{
		BuyPremiumAsteroidView.Show();
	}
}
