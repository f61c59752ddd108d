/*
 * Calls AppUtils.StartFixingNGUIAnchors on this object's transform each time it is enabled.
 */
using UnityEngine;

public class FixNGUIAnchorsOnEnable : MonoBehaviour 
{
	void OnEnable () 
    {
        AppUtils.StartFixingNGUIAnchors(transform);
	}
	
}
