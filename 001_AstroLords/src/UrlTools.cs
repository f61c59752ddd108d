/*
 * Logs the link, then opens it through the Steam controller on Steam builds, or through Unity's
 * system handler otherwise.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public static class URLTools {
    public static void OpenURL(string url, string frameTitle = "") {
        Debug.Log("OpenURL called for " + url);
        if (AppGlobalVariables.ForSteam) {
            SteamController.OpenUrl(url);
        } else {
            Application.OpenURL(url);
        }
    }
}
