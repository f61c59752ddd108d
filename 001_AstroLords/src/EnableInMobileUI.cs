/*
 * On Awake, activates the first list of objects and deactivates the second when the mobile UI flag
 * is set, and does the reverse otherwise. The flag is read once, so later changes are not applied.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class EnableInMobileUI : MonoBehaviour 
{
    #pragma warning disable 649

    [SerializeField] List<GameObject> _enabledParent;
    [SerializeField] List<GameObject> _disabledParent;
    
    #pragma warning restore 649

	void Awake () 
    {
        if (_enabledParent != null)
        {
            foreach (GameObject enabledParent in _enabledParent)
            {
                enabledParent.SetActive(AppGlobalVariables.MobileUI); 
            }
        }
        
        if (_disabledParent != null)
        {
            foreach (GameObject disabledParent in _disabledParent)
            {
                disabledParent.SetActive(!AppGlobalVariables.MobileUI);
            }
        }
	}
}
