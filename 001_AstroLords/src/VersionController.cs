/*
 * Compares the running client version with the versions published in the master config. It stops
 * login and either shows the blocked-version popup or the old-version popup. On an old version it
 * may also launch an external updater and quit. Separately, it stores and applies forced version
 * overrides, kept in PlayerPrefs as "from|to" strings.
 */
using Assets.Scripts.AstroLords.Config;
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class VersionController : MonoBehaviour {
    private const string ForceVersionChangePrefKey = "ForceVersion";
    private const string ForceMasterConfigVersionChangePrefKey = "ForceMasterConfig";

    private static Action awf;

    public static VersionController Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
    }

    void Start() {
        UnityEngine.Debug.Log("Game version number " + AppGlobalVariables.VersionNumber);
    }

    /// <summary>
    /// If the client is at least the required version nothing happens. Otherwise login stops and
    /// the version alert is shown.
    /// </summary>
    public static void CheckVersion(string versionFromMasterConfig) {
        bool isOK = UpdaterLogic.VersionGreaterEqual(AppGlobalVariables.VersionNumber,versionFromMasterConfig);
        if (isOK) { return; }
        LoginController.Stop();
        if (Instance != null) {
            Instance.ShowVersionPopup();
        } else {
            // Without a live instance, the login scene is loaded first. The callback dereferences
            // Instance, so that scene must have created one by the time it runs.
            Scene.LoadScene("login", false, true, () => { Instance.ShowVersionPopup(); });
        }
    }

    public void OnMasterConfigDownloaded() {
        // A blocked version takes priority over the plain version comparison and ends the method.
        if (ConfigMaster.VersionIsBlocked) {
            LoginController.Stop();
            if (LoginClient.Instance.View.BlockedVersionPopup != null) {
                LoginClient.Instance.View.BlockedVersionPopup.Show(ConfigMaster.BlockedVersionMessage, ConfigMaster.BlockedVersionTitle,
                    ConfigMaster.BlockedVersionButtonName, ConfigMaster.BlockedVersionURL);
            }
            return;
        }
        // An up-to-date client falls into the empty branch and nothing else happens.
        if (UpdaterLogic.VersionGreaterEqual(AppGlobalVariables.VersionNumber, ConfigMaster.Version)) {
        } else {
            LoginController.Stop();
            OldVersionPopup.Show();
            TryUpdateUsingUpdater();
        }
    }

    private void TryUpdateUsingUpdater() {
        // A null URL means this platform has no updater, so only the popup remains.
        if (ConfigMaster.PlatformDependant.UpdaterURL == null)
            return;
        UpdateUsingUpdater();
    }

    /// <summary>
    /// Builds the updater's argument list, starts the updater from the data folder, and quits the
    /// game.
    /// </summary>
    private void UpdateUsingUpdater() {
        List<string> list = new List<string>();
        // List form: the marker "NoPrefix" comes first, followed by each URL as given.
        if (ConfigMaster.PlatformDependant.UpdaterURL is ArrayList) {
            list.Add("NoPrefix");
            foreach (string url in (ArrayList)ConfigMaster.PlatformDependant.UpdaterURL) {
                list.Add(url);
            }
        } else {
            string url = (string)ConfigMaster.PlatformDependant.UpdaterURL;
            // String form: the last three characters are a file count. For example, ".../part012"
            // gives the prefix ".../part" and the count 12.
            string fileNumberStr = url.Substring(url.Length - 3);
            string noFileNumber = url.Remove(url.Length - 3);
            list.Add(noFileNumber);

            int fileNumberInt;
            if (!int.TryParse(fileNumberStr, out fileNumberInt)) {
                UnityEngine.Debug.LogError("Cant parse last part update url");
                // A non-numeric suffix logs an error and returns without launching anything or
                // quitting.
                return;
            }
            string format = String.Empty;
            for (int i = 0; i < 3; ++i) {
                format += "0";
            }
            // With format "000" and a count of 12, this appends "001" through "012" after the
            // prefix.
            for (int i = 1; i <= fileNumberInt; ++i) {
                list.Add(i.ToString(format));
            }
        }

        string updaterFileName = "updater3.0.exe";
        string lang = AppGlobalVariables.ClientLanguage;
        string localizationFileUrl = string.Format("{0}/config/ui/UILocalization_{1}_update.json", ConfigMaster.ConfigServer, lang);
        // The language-specific update localization file and the master-config version always come
        // last.
        list.Add(localizationFileUrl);
        string versionNumber = AppGlobalVariables.VersionForMasterConfig;
        list.Add(versionNumber);

        StringBuilder sb = new StringBuilder();
        sb.Append(updaterFileName);
        foreach (var l in list) {
            sb.Append(" ");
            sb.Append(l);
        }
        UnityEngine.Debug.Log(sb.ToString());

        var process = new Process {
            StartInfo = {
                FileName = Application.dataPath + "/" + updaterFileName,
                Arguments = String.Join(" ", list.ToArray())
            }
        };
        process.Start();
        Application.Quit();
    }

    private void ShowVersionPopup() {
        LoginClient.Instance.View.VersionAlert.SetActive(true);
        LoginClient.Instance.View.VersionAlertUpdateButton.onClick += UpdateClicked;
    }

    private void UpdateClicked(GameObject go) {
        string url = ConfigMaster.UpdateClientURL;
        URLTools.OpenURL(url, string.Empty);
    }

    // forced version change

    public static string GetVersionNumber(string versionFromBuildSettings) {
        // An unset key reads as an empty string. It splits into one part, so the build version is
        // returned unchanged.
        string forceChangeVersionSettings = PlayerPrefs.GetString(ForceVersionChangePrefKey);
        string[] forcedChangeParts = forceChangeVersionSettings.Split(new[] { '|' });
        if (forcedChangeParts.Length != 2) {
            return versionFromBuildSettings;
        }
        // For example, a stored "1.2|1.3" turns build "1.2" into "1.3" but leaves "1.4" untouched.
        if (versionFromBuildSettings == forcedChangeParts[0])  // using from version
            return forcedChangeParts[1];                   // return to version
        else
            return versionFromBuildSettings;                   // otherwise return unchanged
    }

    /// <summary>
    /// The override survives restarts and takes effect the next time GetVersionNumber is called.
    /// </summary>
    public static void SetForceVersionChange(string from, string to) {
        string value = from + '|' + to;
        PlayerPrefs.SetString(ForceVersionChangePrefKey, value);
        UnityEngine.Debug.Log("Forced version change from " + from + " to " + to);
    }

    public static void SetForceMasterConfigVersionChange(string from, string to) {
        string value = from + '|' + to;
        PlayerPrefs.SetString(ForceMasterConfigVersionChangePrefKey, value);
        UnityEngine.Debug.Log("Forced master config version change from " + from + " to " + to);
    }

    /// <summary>
    /// Same "from|to" rule as GetVersionNumber, applied to the master-config version key.
    /// </summary>
    public static string GetMasterConfigVersion(string versionFromBuildSettings) {
        string forceChangeVersionSettings = PlayerPrefs.GetString(ForceMasterConfigVersionChangePrefKey);
        string[] forcedChangeParts = forceChangeVersionSettings.Split(new[] { '|' });
        if (forcedChangeParts.Length != 2) {
            return versionFromBuildSettings;
        }
        if (versionFromBuildSettings == forcedChangeParts[0])  // using from version
            return forcedChangeParts[1];                   // return to version
        else
            return versionFromBuildSettings;                   // otherwise return unchanged
    }
}
