/*
 * Fills and shows a titled description popup through PopUpController. Show opens the popup prefab,
 * puts empty text in either label for null or empty input, and resets the scroll panel. OnEnable
 * and OnDisable publish and clear the static Instance, and the ready handler closes the popup.
 */
using UnityEngine;

public class DescriptionPopUp : MonoBehaviour 
{
	public UIDraggablePanel DraggablePanel;
	public UILabel Title;
	public UILabel Description;
	public static DescriptionPopUp Instance { get; private set; }

    public static void Show(string title, string description)
    {
        var popUp = PopUpController.Instance.showPopUp("Tutorial/DescriptionPopup").GetComponent<DescriptionPopUp>();
		if (string.IsNullOrEmpty(title))
		{
			popUp.Title.text = string.Empty;
		}
        else 
		{
			popUp.Title.text = title;
		}
		if (string.IsNullOrEmpty(description))
		{
			popUp.Description.text = string.Empty;
		}
		else
		{
			popUp.Description.text = description;
		}
        // Returns the scrollable panel to its start position after its text has been replaced.
        popUp.DraggablePanel.ResetPosition();
    }

    void OnEnable()
    {
        Instance = this;
        Title.text = string.Empty;
        Description.text = string.Empty;
    }
   
   void OnDisable()
   {
       Instance = null;
   }

    void OnReadyClicked()
    {
        PopUpController.Instance.closePopup();
    }
}
