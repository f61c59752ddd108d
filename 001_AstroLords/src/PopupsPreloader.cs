/*
 * Once popups are ready, opens and immediately closes each listed popup with popup sounds muted,
 * then turns the sounds back on. It does nothing when the mobile UI is active.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System.Collections.Generic;


public class PopupsPreloader : MonoBehaviour 
{
    [SerializeField] List<string> _popupsToPreload;

    private void PreloadPopups()
    {
        if (AppGlobalVariables.MobileUI) return;

        PopupSounds.SoundsEnabled = false;

        foreach (string popup in _popupsToPreload)
        {
            PopUpController.Instance.showPopUp(popup);
            PopUpController.Instance.closePopup();
        }

        PopupSounds.SoundsEnabled = true;
    }
  
    void Start()
    {
        GameController.Instance.WaitForPopupsInitedAndCall(PreloadPopups);
    }
}
