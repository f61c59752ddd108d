/*
 * Dialog whose back button just deactivates its own game object.
 */
using UnityEngine;

public class UIInfoWindow : Dialog
{
    public void OnBackClick()
    {
        this.gameObject.SetActive(false);
    }
}
