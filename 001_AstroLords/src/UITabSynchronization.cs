/*
 * Forwards a click on this object to the paired tab's SyncOnClick, if a pair is assigned.
 */
using UnityEngine;

public class UITabSynchronization : MonoBehaviour
{
    public UITab PairTab;

    public void OnClick()
    {
        if (PairTab != null)
        {
            PairTab.SyncOnClick();
        }
    }

}
