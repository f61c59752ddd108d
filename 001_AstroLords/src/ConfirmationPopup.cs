/*
 * Yes/no popups opened through static Show methods, which load a prefab through PopUpController
 * and store the callbacks on the instance. Yes and No call the response callback with true or
 * false. Cancel and Hide call the optional cancel callback. Both paths close the popup before
 * calling back, while OnClosePressed only closes it.
 */
using UnityEngine;

public class ConfirmationPopup : MonoBehaviour
{
	System.Action<bool> _onResponse;
	System.Action _onCancel;
	
	[SerializeField]
	UILabel _confirmationText;
	
	[SerializeField]
	GameObject _cancelParent;
	
	[SerializeField]
    StretchByContent _stretchContent;

    [SerializeField]
    UILabel _selectTrueText;
    [SerializeField]
    UILabel _selectFalseText;

	
	public static void Show(System.Action<bool> onResponse, string text)
	{
		Show(onResponse, null, text, false);
	}
	
	public static void Show(System.Action<bool> onResponse, System.Action onCancel, string text, bool canCancel)
	{
		ConfirmationPopup popup = PopUpController.Instance.showPopUp("General/ConfirmPopup").GetComponent<ConfirmationPopup>();
		popup.transform.localScale = Vector3.one;

		popup._onResponse = onResponse;
		popup._onCancel = onCancel;
		popup._confirmationText.text = text;

		if(popup._cancelParent != null)
		{
			// The cancel controls show only when canCancel is true; the one-argument Show passes
			// false.
			popup._cancelParent.SetActive(canCancel);
		}

		// Content stretching starts 0.1 seconds later, not during Show itself.
		MonoBehaviourInstance.ExecuteAfterDelay(
			0.1f, 
			delegate
			{
				if(popup._stretchContent != null)
				{
					popup._stretchContent.StartStretching();
				}
			}
		);
	}


    public static void ShowSelectBool(System.Action<bool> onResponse, string text, string trueOptionText, string falseOptionText)
    {
        // Uses a different prefab with custom labels for both options and leaves the cancel
        // callback unset.
        ConfirmationPopup popup = PopUpController.Instance.showPopUp("General/SelectBoolPopup").GetComponent<ConfirmationPopup>();
        popup.transform.localScale = Vector3.one;

        popup._onResponse = onResponse;
        popup._confirmationText.text = text;

        popup._selectTrueText.text = trueOptionText;
        popup._selectFalseText.text = falseOptionText;
    }
	
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	public void Hide()
	{
		Cancel();
	}
	
	public void OnYesPressed()
	{
		Respond(true);
	}
	
	public void OnNoPressed()
	{
    	Respond(false);
	}
	
	public void OnCancelPressed()
	{
		Cancel();
	}

	void Respond(bool yes)
	{
		PopUpController.Instance.closePopup();
		
		if(_onResponse != null)
		{
			_onResponse(yes);
		}
	}

	void Cancel()
	{
		PopUpController.Instance.closePopup();
		
		if(_onCancel != null)
		{
			_onCancel();
		}
	}
	
}
