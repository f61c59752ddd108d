/*
 * Text entry popup. Show fills in the prompt and the default text and stores the callback, and
 * both buttons close the popup before calling back.
 */
using UnityEngine;
using System;

public class InputStringPopup : MonoBehaviour
{
	[SerializeField]
	UILabel _propositionLabel;
	[SerializeField]
	UIInput _input;

	Action<string> OnApply;
	
	public static void Show(Action<string> onApply, string proposition, string inputText)
	{
		InputStringPopup popup = PopUpController.Instance.showPopUp("General/InputStringPopup").GetComponent<InputStringPopup>();

		popup._input.defaultText = inputText;
		popup._propositionLabel.text = proposition;

		popup.OnApply = onApply;
	}

	public void OnApplyClick()
	{
		PopUpController.Instance.closePopup();
		
		if(OnApply != null)
		{
			OnApply(_input.label.text);
		}
	}

	public void ClosePopup()
	{
		PopUpController.Instance.closePopup();
		
		if(OnApply != null)
		{
			// Closing without applying reports string.Empty instead of the input.
			OnApply(string.Empty);
		}
	}
}
