/*
 * Shows the popup named "OldVersionPopup"; its update button opens the client update URL.
 */
using UnityEngine;

public class OldVersionPopup : MonoBehaviour
{
    public static void Show()
    {
        PopUpController.Instance.showPopUp("OldVersionPopup");
    }

    public void OnUpdatePressed()
    {
        URLTools.OpenURL(ConfigMaster.UpdateClientURL, string.Empty);
    }
}
