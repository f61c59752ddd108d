/*
 * Static helpers holding a title, button label and message for device notifications; both public
 * display methods return without any effect.
 */
using UnityEngine;
public static class DeviceNotifications
{
    static string ASTRO_LORDS = "Astro Lords"; 
    static string OK = "Ok"; 
    static string NOT_YET_IMPLEMENTED = "Not Yet Implemented";

    public static void DisplayNotYetImplemented()
    {
    }

    public static void DisplayNotification(string message)
    {
    }

	
}
