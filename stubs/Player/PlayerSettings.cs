// Stands in for what a built player and its scene files hold: the start program's settings, read from
// player.settings beside it and from "Key=Value" arguments, and handed to the client where it reads them.
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace EnginePlayer
{
    public sealed class PlayerSettings
    {
        public const string FileName = "player.settings";

        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        // Lines "Key=Value"; empty lines and lines starting with '#' are skipped.
        public static PlayerSettings Read(string file)
        {
            var settings = new PlayerSettings();
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                    settings.Set(line);
            else
                Debug.LogWarning("Player: no settings file " + file);
            return settings;
        }

        // True when the text was a setting.
        public bool Set(string text)
        {
            var line = text.Trim();
            int cut = line.IndexOf('=');
            if (line.Length == 0 || line.StartsWith("#") || cut <= 0) return false;
            _values[line.Substring(0, cut).Trim()] = line.Substring(cut + 1).Trim();
            return true;
        }

        string Get(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : string.Empty;
        }

        // The client asks its master config from ConfigServer + "/config/master/configMaster.json" when
        // the build settings' Server gives no master config address (Server=Localhost).
        public string ConfigServer { get { return Get("ConfigServer"); } }
        public string Login { get { return Get("Login"); } }
        public string Password { get { return Get("Password"); } }

        // The build settings of the login scene's DevelopmentSettings: its defaults, then the keys given here
        // (Server, forEvvitra, AutoLogin, UseDLC, ...), read by the client's own BuildSettings.ApplyOnTop.
        public DevelopmentSettings.BuildSettings BuildSettings()
        {
            var build = new DevelopmentSettings.BuildSettings();
            build.ApplyOnTop(_values);
            return build;
        }

        // Before the login scene: the config server, and the login and password saved as the client saves
        // them when "remember me" is checked, with the sign-in method that auto-login reads back.
        public void Apply()
        {
            AppGlobalVariables.ConfigServer = ConfigServer;
            if (string.IsNullOrEmpty(Login)) return;
            if (BuildSettings().EmulateMobile)
            {
                PlayerPrefs.SetString("overlayMask", Login);
                PlayerPrefs.SetString("intensity", Password);
            }
            else
            {
                PlayerPrefsX.SetEncryptedString("overlayMask", Login, SystemInfo.deviceUniqueIdentifier);
                PlayerPrefsX.SetEncryptedString("intensity", Password, SystemInfo.deviceUniqueIdentifier);
            }
            PlayerPrefs.SetInt("AuthType", (int)AuthType.LOGIN);
            PlayerPrefs.Save();
        }

        // What the login scene's file holds for its DevelopmentSettings: the build settings and MobileUI.
        public void Configure(Component component)
        {
            var development = component as DevelopmentSettings;
            if (development == null) return;
            development._buildSettingsFromLoginScene = BuildSettings();
            development.MobileUI = string.Equals(Get("MobileUI"), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
