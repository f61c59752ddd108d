/*
 * The OK button on this screen quits the application.
 */
using UnityEngine;

public class DownloadFailedController : MonoBehaviour
{
    public void OnButtonOk()
    {
        Application.Quit();
    }
}
