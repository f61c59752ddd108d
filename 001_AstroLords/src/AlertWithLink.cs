/*
 * Shows a popup with localized text and a link. Show looks up the text code, opens the popup
 * prefab and fills it through Init. Pressing the link opens the stored address, and OnClick closes
 * the popup.
 */
using UnityEngine;

public class AlertWithLink : MonoBehaviour 
{
    [SerializeField] UILabel _linkLabel;
    [SerializeField] UILabel _textLabel;
    private string _link;

    public void Init(string text, string link)
    {
        _textLabel.text = text;
        _linkLabel.text = link;
        _link = link;
    }

    public void OnLinkPressed()
    {
        Application.OpenURL(_link);
    }

    public static void Show(string textCode, string link)
    {
        string text = AstroLordsLocalization.getValue(textCode);

        AlertWithLink popup = PopUpController.Instance.showPopUp("General/AlertWithLink").GetComponent<AlertWithLink>();

        popup.Init(text, link);
    }

    public void OnClick()
    {
        PopUpController.Instance.closePopup();
    }
}
