/*
 * Opens the popup at _popupPath on click, unless the scene is changing.
 */
using UnityEngine;

public class PopupButton : MonoBehaviour
{
    [SerializeField] string _popupPath;
    public virtual void OnClick()
    {
        if (Scene.IsSceneChanging)
            return;
        PopUpController.Instance.showPopUp(_popupPath);
    }
}
