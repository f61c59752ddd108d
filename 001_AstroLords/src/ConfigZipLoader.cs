/*
 * Downloads, or reads from disk, a zip of json configs and unpacks every entry into memory, keyed
 * by file name without .json, so the text can be served by name. Two shared instances, one for the
 * common archive and one for the language archive, are created lazily and dropped by Reset.
 * LoadZipConfig uses the cached file only when the version saved in PlayerPrefs matches
 * ConfigController.ActualConfigVersion. After a successful unpack it updates the cache if needed,
 * then calls the completion action.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;


public class ConfigZipLoader
{
    /// <summary>
    /// Resolved on every use, so a path built from the client language follows the current language
    /// at each load and cache lookup.
    /// </summary>
    private readonly Func<string> GetFilePathRelativeToServer;
    private static ConfigZipLoader _commonConfigLoader;
    private static ConfigZipLoader _localizationConfigLoader;
    /// <summary>
    /// Unpacked entries of the last load; cleared at the start of each LoadZipConfig.
    /// </summary>
    private readonly Dictionary<string, byte[]> UnzipConfigDictionary = new Dictionary<string, byte[]>();

    private Action _OnZipDownload;
    /// <summary>
    /// True from the start of a load until its callback runs; Destroy clears it so a late callback
    /// is ignored.
    /// </summary>
    private bool _inProgress;
    private WWW _loading;
    private float _progress;


    public ConfigZipLoader(string fileNameRelativeToServer)
    {
        GetFilePathRelativeToServer = () => fileNameRelativeToServer;
    }

    public ConfigZipLoader(Func<string> GetFilePathRelativeToServer)
    {
        this.GetFilePathRelativeToServer = GetFilePathRelativeToServer;
    }

    /// <summary>
    /// Cancels pending callbacks on both shared loaders and discards them, so the next property
    /// access creates fresh loaders with empty contents.
    /// </summary>
    public static void Reset()
    {
        if (_commonConfigLoader != null)
        {
            _commonConfigLoader.Destroy();
            _commonConfigLoader = null;
        }

        if (_localizationConfigLoader != null)
        {
            _localizationConfigLoader.Destroy();
            _localizationConfigLoader = null;
        }
    }

    public void Destroy()
    {
        _OnZipDownload = null;
        _inProgress = false;
    }

    public static bool InProgress
    {
        get
        {
            return _commonConfigLoader != null && _commonConfigLoader._inProgress
                   || _localizationConfigLoader != null && _localizationConfigLoader._inProgress;
        }
    }

    public static ConfigZipLoader CommonConfigLoader
    {
        get
        {
            if (_commonConfigLoader == null)
            {
                _commonConfigLoader = new ConfigZipLoader(ServiceUrlHelper.CommonZipUrl);
            }

            return _commonConfigLoader;
        }
    }

    public static ConfigZipLoader LocalizationConfigLoader
    {
        get
        {
            if (_localizationConfigLoader == null)
            {
                _localizationConfigLoader =
                    new ConfigZipLoader(Assets.Scripts.AstroLords.Config.ServiceUrlHelper.GetLocalizationZipUrl);
            }

            return _localizationConfigLoader;
        }
    }

    public float Progress
    {
        get { return _loading == null ? _progress : _loading.progress; }
    }

    /// <summary>
    /// Each shared loader weighs half: with the common archive done (1) and the language archive at
    /// 0.4, the total is 0.5 + 0.2 = 0.7. A loader not yet created adds nothing.
    /// </summary>
    public static float TotalProgress
    {
        get
        {
            var progress = 0f;
            if (_commonConfigLoader != null)
            {
                progress += _commonConfigLoader.Progress * 0.5f;
            }

            if (_localizationConfigLoader != null)
            {
                progress += _localizationConfigLoader.Progress * 0.5f;
            }

            return progress;
        }
    }

    public void LoadZipConfig(Action OnZipDownload)
    {
        // A second call while a load is running is logged and ignored, and the earlier completion
        // action stays in place.
        if (_inProgress)
        {
            Debug.LogError(
                "Previous loading was not finished, paralell downloading is not supported");
            return;
        }

        UnzipConfigDictionary.Clear();
        _OnZipDownload = OnZipDownload;

        var cachedConfigsVersion = GetCachedConfigsVersion();
        var cachedFilePath = GetCachedFilePath();
        var url = AppGlobalVariables.ConfigServer + "/" + GetFilePathRelativeToServer();
        var cachedFileExists = System.IO.File.Exists(cachedFilePath);
        if (cachedConfigsVersion != ConfigController.ActualConfigVersion || cachedConfigsVersion == -1 ||
            !cachedFileExists)
        {
            // A random query value gives each download a distinct URL, so an HTTP cache cannot
            // return an older archive.
            url = url + "?" + UnityEngine.Random.Range(0, int.MaxValue);

            DownloadConfigsFromURL(url);
        }
        else
        {
            Debug.Log("Loading zip config from path = " + cachedFilePath);
            // Set before the synchronous file read, because OnDownloadZipConfig returns
            // immediately when this flag is false.
            _inProgress = true;
            LoadFromFile(cachedFilePath, OnDownloadZipConfig);
        }
    }

    private void DownloadConfigsFromURL(string url)
    {
        Debug.Log("Downloading zip config from url = " + url);
        _inProgress = true;
        _loading = WWWLoader.Load(url, OnDownloadZipConfig);
    }

    /// <summary>
    /// Flattens the relative path into one file name, e.g. config/common/common.zip becomes
    /// config_common_common.zip in the persistent data folder.
    /// </summary>
    private string GetCachedFilePath()
    {
        var path = GetFilePathRelativeToServer();
        path = path.Replace("/", "_");
        path = Application.persistentDataPath + "/" + path;
        return path;
    }

    private string GetCachedVersionPrefName()
    {
        // Version key per archive, e.g. config/common/common.zip_version; for the language archive
        // the key changes with the language.
        return GetFilePathRelativeToServer() + "_version";
    }

    private void OnDownloadZipConfig(byte[] myByteArray, string errorMessage)
    {
        // Ignores callbacks that arrive after Destroy or Reset.
        if (!_inProgress)
        {
            return;
        }

        _inProgress = false;
        _loading = null;

        _progress = 1f;
        // On any error nothing is unpacked or cached and the completion action is not called;
        // instead a reconnect message is shown and the login form is opened.
        if (!errorMessage.IsNullOrEmpty())
        {
            Debug.LogError("OnDownloadZipConfig error = " + errorMessage);

            PopUpController.Instance.showReconnectMessage();
            LoginClient.Instance.SwitchToLoginForm();
            return;
        }

        using (var stream = new System.IO.MemoryStream(myByteArray))
        {
            using (var zipInputStream = new ZipInputStream(stream))
            {
                ZipEntry entry;
                while ((entry = zipInputStream.GetNextEntry()) != null)
                {
                    var data = new byte[entry.Size];
                    zipInputStream.Read(data, 0, data.Length);
                    // Entry names lose their .json part, so configShop.json is stored as
                    // configShop; a duplicate name is logged, and then Dictionary.Add throws
                    // ArgumentException.
                    var fileName = entry.Name.Replace(".json", string.Empty);
                    if (UnzipConfigDictionary.ContainsKey(fileName))
                    {
                        Debug.Log(fileName);
                    }

                    UnzipConfigDictionary.Add(fileName, data);
                }
            }
        }

        var cachedConfigsVersion = GetCachedConfigsVersion();
        // Writes the cache only when the version changed, so a load served from the cache does not
        // rewrite the same file.
        if (ConfigController.ActualConfigVersion != cachedConfigsVersion || cachedConfigsVersion == -1)
        {
            SaveCachedConfigsVersion(ConfigController.ActualConfigVersion);
            SaveToFile(GetCachedFilePath(), myByteArray);
        }

        _OnZipDownload();
        System.GC.Collect();
    }

    private string GetCurrConfigJsonByName(string name)
    {
        if (UnzipConfigDictionary.ContainsKey(name))
        {
            var json = System.Text.Encoding.UTF8.GetString(UnzipConfigDictionary[name]);
            return json;
        }

        return string.Empty;
    }

    public static string GetConfigJsonByName(string name)
    {
        // Reading these properties creates the shared loaders if they do not exist yet; a name
        // found in neither archive returns an empty string.
        var json = CommonConfigLoader.GetCurrConfigJsonByName(name);
        if (string.IsNullOrEmpty(json))
        {
            json = LocalizationConfigLoader.GetCurrConfigJsonByName(name);
        }

        return json;
    }

    private int GetCachedConfigsVersion()
    {
        // -1 is the PlayerPrefs default when no version was ever saved for this archive.
        return PlayerPrefs.GetInt(GetCachedVersionPrefName(), -1);
    }

    private void SaveCachedConfigsVersion(int version)
    {
        PlayerPrefs.SetInt(GetCachedVersionPrefName(), version);
    }

    private void LoadFromFile(string filePath, Action<byte[], string> onDownloadZipConfig)
    {
        // Reads the whole file synchronously and calls back at once with an empty error, so the
        // load completes inside LoadZipConfig.
        var zipConfig = System.IO.File.ReadAllBytes(filePath);
        onDownloadZipConfig(zipConfig, string.Empty);
    }

    private void SaveToFile(string filePath, byte[] configBytes)
    {
        System.IO.File.WriteAllBytes(filePath, configBytes);
    }
}
