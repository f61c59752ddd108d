/*
 * Forwards zoom-in and zoom-out button presses to the shared main camera instance.
 */
using Assets.Scripts.Common;
using UnityEngine;

public class ScaleInertialCameraByButtons : MonoBehaviour
{
    public void OnZoomInPressed()
    {
        MainCamera.Instance.OnZoomInPressed();
    }

    public void OnZoomOutPressed()
    {
        MainCamera.Instance.OnZoomOutPressed();
    }    
}
