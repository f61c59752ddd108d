/*
 * Opens a one-button agreement popup with a localized title and button caption, and keeps a
 * callback that runs when the button is pressed.
 */
using UnityEngine;

public class AgreePopUP : MonoBehaviour
{
	System.Action _response;
	
	[SerializeField]
	UILabel _confirmationText;

	[SerializeField]
	UILabel _title;

	[SerializeField]
	UILabel _buttonCaption;

    public static void Show(System.Action onResponse, string text, string titleKey = "AGREEPOPUP", string buttonKey = "SHOP_BTN_OK")
    {
        AgreePopUP popup = PopUpController.Instance.showPopUp("General/AgreePopup").GetComponent<AgreePopUP>();
        popup.transform.localScale = Vector3.one;

        popup._response = onResponse;
        popup._confirmationText.text = text;

        popup._title        .text = AstroLordsLocalization.getValue(titleKey);
        popup._buttonCaption.text = AstroLordsLocalization.getValue(buttonKey);

    }

	public void OnOkPressed()
	{
		// The popup is closed before the callback runs, so the callback finds it already gone.
		PopUpController.Instance.closePopup();
		
		if(_response != null)
		{
			_response();
		}
	}
	
}
