/*
 * Parses the master configuration reply into client settings, most of them static fields that stay
 * set after the object is gone. The constructor first checks the optional success flag and then
 * picks the section keyed by AppGlobalVariables.VersionForMasterConfig. It fills servers, ports,
 * bundle paths, caching, URLs and feature flags from that section, but reads tutorial codes and
 * known hosts from the top level of the reply. Error stays null until parsing ends: it becomes the
 * server error or a missing-version code on early exit, or an empty string on success. Only a
 * successful parse raises OnMasterConfigParsed. Static values persist across parses, and Reset
 * clears only Instance.
 */
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class ConfigMaster
{
	/// <summary>
	/// Holds settings from the sub-section named after the running platform, taken from
	/// Application.platform.ToString(). If the section or that platform entry is missing,
	/// TutorialVersion is empty and UpdaterURL stays null.
	/// </summary>
	public class PlatformDependantConfig
	{
		public readonly string TutorialVersion;
		/// <summary>
		/// Kept as the raw stored value, with no conversion to a string.
		/// </summary>
		public readonly object UpdaterURL;

		public PlatformDependantConfig(CommandData data)
		{
			if (data == null)
			{
				TutorialVersion = string.Empty;
				return;
			}

			data = data.GetCommandDataOrNull(Application.platform.ToString());
			if (data == null)
			{
				TutorialVersion = string.Empty;
				return;
			}

			TutorialVersion = data.GetString("TutorialVersion", string.Empty);
			// Picks one tutorial version with odds set by integer weights, and this replaces the
			// fixed TutorialVersion. With {A:1, B:3}, the bound is 4 and Range returns 0 to 3. A
			// value of 0 gives 0-1=-1, so A is chosen. A value of 2 gives 2-1=1 after A, then
			// 1-3=-2, so B is chosen. If every weight is zero, no entry drops below zero and the
			// fixed value is kept.
			var randomVersions = data.GetCommandDataOrNull("RandomVersions");
			if (randomVersions != null)
			{
				var versions = new Dictionary<string, int>();
				int randomBound = 0;
				foreach (var version in randomVersions.GetKeys())
				{
					var weight = randomVersions.GetInt(version);
					randomBound += weight;
					versions.Add(version, weight);
				}
				int randomValue = UnityEngine.Random.Range(0, randomBound);
				foreach (var version in versions.Keys)
				{
					var weight = versions[version];
					randomValue -= weight;
					if (randomValue < 0)
					{
						TutorialVersion = version;
						break;
					}
				}
			}
			UpdaterURL = data.GetRawValue("UpdaterURL");
		}
	}

	private static List<string> _serverIPS;
	public static string ServerDomain;
	public static string ConfigServer;
	public static int Port;
	public string Error = null;

	public const string AssetBundlesFileExtension = ".txt";

	public const string CheckSumsFileName = "checksums.txt";

	public static int PolicyServerPort;

	public readonly string VisualizationMode;

	public readonly Dictionary<string,GamePortal> GamePortalByLang;
	public readonly bool ShowRegisterButton;
	public readonly bool RegistrationReferral;

	public static bool VersionIsBlocked;
	
	public static string BlockedVersionMessage;
	public static string BlockedVersionTitle;
	public static string BlockedVersionButtonName;
	public static string BlockedVersionURL;

	public IEnumerable<AuthType> LinkingAllowedAuthTypes;

	public static HashSet<string> MainTask;

	public class BundlesSet
	{
		public string SceneBundlesRemotePathWebPlayer;
		public string SceneBundlesRemotePathIOS;
		public string SceneBundlesRemotePathAndroid;
		public string SceneBundlesRemotePathWindows;
		public string SceneBundlesRemotePathMac;

		public string AssetBundlesRemotePathWebPlayer;
		public string AssetBundlesRemotePathIOS;
		public string AssetBundlesRemotePathAndroid;
		public string AssetBundlesRemotePathWindows;
		public string AssetBundlesRemotePathMac;
	}


	public static BundlesSet[] BundlesSets;

	public static string AppleIAPURL;
	public static string GoogleIAPURL;
	public static string SteamIAPURL;
	public static string IranBazaarIAPURL;

	public static string UpdateClientURL;

	public static string LogoutURL;

	public static string GamePicturesURL;

	public static string CachingDomain;
	public static long CachingSize;
	public static int CachingExpiration;
	public static string CachingSignature;

	public static List<string> AllowedLogins;

	public static string LastVersionURL;

    public static Action OnMasterConfigParsed;

    public static PlatformDependantConfig PlatformDependant;

	public static string Version { get; private set; }

	public Dictionary<string, int> TutorialVersionCodes;

	private Dictionary<string, string> _knownHosts;

	public static bool ForceSetLoginPass;
	public static string ForceVersion;
	public static string ForceMasterConfigVersion;
	public static string ForceUpdateLink;

	public IEnumerable<string> GetServerIPS()
	{
		return _serverIPS;
	}

	public static bool SocialLoginEnabled { get; private set; }
	public static bool SocialVKLoginEnabled { get; private set; }
	public static bool SocialTwitterLoginEnabled { get; private set; }
	public static bool SocialFacebookLoginEnabled { get; private set; }
	public static bool SocialGooglePlusLoginEnabled { get; private set; }

	public static bool PromocodesEnabled { get; private set; }

	public static bool AccountLoginPasswordModifyingEnabled { get; private set; }
	public static bool AccountEmailModifyingEnabled { get; private set; }

	public static ConfigMaster Instance { get; private set; }
	public long ServerReadyMaxTriesCount { get; private set; }

	public ConfigMaster(CommandData data)
	{
		// Set before any validation, so Instance points at this object even when the constructor
		// exits early with Error set.
		Instance = this;
		CommandData masterConfigData = null;
		// A "success" set to false carries an error; otherwise the section for this client
		// version is required, and the reads below depend on it being set.
		if (data.ContainsKey("success"))
		{
			if (!data.GetBool("success"))
			{
				Error = data.GetString("error");
				return;
			}
		}
		masterConfigData = data.GetCommandDataOrNull(AppGlobalVariables.VersionForMasterConfig);
		if (masterConfigData == null)
		{
			Error = AppGlobalConstants.ErrorCodes.NoMasterConfigVersion;
			return;
		}

		// The Blocked* texts are written only when blocking is enabled. Otherwise they keep
		// whatever an earlier parse left in them.
		var versionBlocker = masterConfigData.GetCommandDataOrNull("VersionBlocker");
		if (versionBlocker == null)
		{
			VersionIsBlocked = false;
		}
		else
        {
			VersionIsBlocked = versionBlocker.GetBool("Enabled");
            if (VersionIsBlocked)
			{
				BlockedVersionMessage = versionBlocker.GetString("Message", String.Empty);
				BlockedVersionTitle = versionBlocker.GetString("Title", String.Empty);
				BlockedVersionButtonName = versionBlocker.GetString("ButtonCaption", String.Empty);
				BlockedVersionURL = versionBlocker.GetString("URL", String.Empty);
			}
		}

		
		// Defaults to "000" when the section has no Version key.
		Version = masterConfigData.GetString("Version", "000");

		PlatformDependant = new PlatformDependantConfig(masterConfigData.GetCommandDataOrNull("PlatformDependant"));

		_serverIPS = new List<string>();

		// A "servers" array fills the IP list and leaves ServerDomain untouched. Without the
		// array, the list stays empty and the single "server" value is used instead.
		var servers = masterConfigData.GetArray("servers", null);
		if (servers != null)
		{
			foreach (string server in servers)
			{
				_serverIPS.Add(server);
			}
		}
		else
		{
			ServerDomain = masterConfigData.GetString("server");
		}

		var linkingAllowedAuthTypes = new List<AuthType>();
		// The list is published before it is filled, so readers get the same object the loop adds
		// to.
		LinkingAllowedAuthTypes = linkingAllowedAuthTypes;

		var linkingAllowedAuthTypeArray = masterConfigData.GetArray("LinkingAllowedAuthTypes", null); 
		if (linkingAllowedAuthTypeArray != null)
		{
			foreach (string authTypeName in linkingAllowedAuthTypeArray)
			{
				// Enum.Parse throws for a name that is not an AuthType member. An unknown name in
				// the array therefore aborts the whole constructor, and Error is left null.
				var authType = (Assets.Scripts.AstroLords.Config.AuthType)Enum.Parse(typeof(Assets.Scripts.AstroLords.Config.AuthType), authTypeName);
				linkingAllowedAuthTypes.Add(authType);
			}
		}

		ConfigServer = masterConfigData.GetString("config");
		// Written into AppGlobalVariables only when the key exists; otherwise the earlier value
		// there is kept.
		if (masterConfigData.ContainsKey("policyServerPort"))
		{
			AppGlobalVariables.PolicyServerPort = masterConfigData.GetInt("policyServerPort");
		}
		Port = masterConfigData.GetInt("port");
		ArrayList bundlesSets;
		// Without "bundlesSets", the version section itself is treated as one set, so the path
		// keys can sit directly on it. Any path key that is missing becomes an empty string.
		if (masterConfigData.ContainsKey("bundlesSets"))
		{
			bundlesSets = masterConfigData.GetArray("bundlesSets");
		}
		else
		{
			bundlesSets = new ArrayList();
			bundlesSets.Add(masterConfigData);
		}
		BundlesSets = new BundlesSet[bundlesSets.Count];
		for (int i = 0; i < bundlesSets.Count; i++)
		{
			var commandData = bundlesSets[i] as CommandData;
			BundlesSets[i] = new BundlesSet();
			BundlesSets[i].SceneBundlesRemotePathWebPlayer = commandData.GetString("SceneBundlesRemotePathWebPlayer", String.Empty);
			BundlesSets[i].SceneBundlesRemotePathIOS = commandData.GetString("SceneBundlesRemotePathIOS", String.Empty);
			BundlesSets[i].SceneBundlesRemotePathAndroid = commandData.GetString("SceneBundlesRemotePathAndroid", String.Empty);
			BundlesSets[i].SceneBundlesRemotePathWindows = commandData.GetString("SceneBundlesRemotePathWindows", String.Empty);
			BundlesSets[i].SceneBundlesRemotePathMac = commandData.GetString("SceneBundlesRemotePathMac", String.Empty);

			BundlesSets[i].AssetBundlesRemotePathWebPlayer = commandData.GetString("AssetBundlesRemotePathWebPlayer", String.Empty);
			BundlesSets[i].AssetBundlesRemotePathIOS = commandData.GetString("AssetBundlesRemotePathIOS", String.Empty);
			BundlesSets[i].AssetBundlesRemotePathAndroid = commandData.GetString("AssetBundlesRemotePathAndroid", String.Empty);
			BundlesSets[i].AssetBundlesRemotePathWindows = commandData.GetString("AssetBundlesRemotePathWindows", String.Empty);
			BundlesSets[i].AssetBundlesRemotePathMac = commandData.GetString("AssetBundlesRemotePathMac", String.Empty);
		}
		


		CachingDomain = masterConfigData.GetString("CachingDomain", String.Empty);
		// A value of -1 marks caching size and expiration as not configured.
		CachingSize = masterConfigData.GetLong("CachingSize", -1);
		CachingExpiration = masterConfigData.GetInt("CachingExpiration", -1);
		CachingSignature = masterConfigData.GetString("CachingSignature", String.Empty);

		ServerReadyMaxTriesCount = masterConfigData.GetLong("ServerReadyMaxTriesCount", 5);

		// Each store URL changes only when its key is present; otherwise the value from the
		// previous parse remains.
		if (masterConfigData.ContainsKey("AppleIAPURL"))
		{
			AppleIAPURL = masterConfigData.GetString("AppleIAPURL");
		}
		if (masterConfigData.ContainsKey("GoogleIAPURL"))
		{
			GoogleIAPURL = masterConfigData.GetString("GoogleIAPURL");
		}

		if (masterConfigData.ContainsKey("IranBazaarIAPURL"))
		{
			IranBazaarIAPURL = masterConfigData.GetString("IranBazaarIAPURL");
		}

		UpdateClientURL = masterConfigData.GetString("UpdateClientURL");

		if (masterConfigData.ContainsKey("LogoutURL"))
		{
			LogoutURL = masterConfigData.GetString("LogoutURL");
		}

		if (masterConfigData.ContainsKey("LastVersionURL"))
		{
			LastVersionURL = masterConfigData.GetString("LastVersionURL");
		}
		else
		{
			LastVersionURL = "https://downloads.example/Patches/";
		}

       	SteamIAPURL = masterConfigData.GetString("SteamIAPURL", "https://pay.example/?app_id={0}");
       	GamePicturesURL = masterConfigData.GetString("GamePicturesURL", String.Empty);
       	PromocodesEnabled = masterConfigData.GetBool("PromocodesEnabled", true);
        AccountLoginPasswordModifyingEnabled = masterConfigData.GetBool("AccountLoginPasswordModifyingEnabled", false);
        AccountEmailModifyingEnabled = masterConfigData.GetBool("AccountEmailModifyingEnabled", false);

		if (masterConfigData.ContainsKey("visualizationMode"))
		{
			VisualizationMode = masterConfigData.GetString("visualizationMode");
		}
		else
		{
			VisualizationMode = "normal";
		}

		// When the key is missing, AllowedLogins is not reset, so it keeps any earlier list or
		// stays null. LoginAllowed treats null as no restriction.
		if (masterConfigData.ContainsKey("AllowedLogins"))
		{
			AllowedLogins = new List<string>();
			ArrayList logins = masterConfigData.GetArray("AllowedLogins");
			foreach (string login in logins)
			{
				AllowedLogins.Add(login);
			}
		}

        SocialLoginEnabled = masterConfigData.GetBool("SocialLoginEnabled", true);
        SocialVKLoginEnabled = masterConfigData.GetBool("SocialVKLoginEnabled", true);
        SocialTwitterLoginEnabled = masterConfigData.GetBool("SocialTwitterLoginEnabled", true);
        SocialFacebookLoginEnabled = masterConfigData.GetBool("SocialFacebookLoginEnabled", true);
        SocialGooglePlusLoginEnabled = masterConfigData.GetBool("SocialGooglePlusLoginEnabled", true);
		GamePortalByLang =  new Dictionary<string, GamePortal>();
		// The portals section is read with the non-null variant, so it is expected in every
		// version section. A value that is not a GamePortal name, such as a misspelled one, maps
		// to UNKNOWN rather than failing.
		var portalsData = masterConfigData.GetCommandData("GamePortals");
		foreach (var key in portalsData.GetKeys())
		{
			var value = portalsData.GetString(key, string.Empty);
			var portal = GamePortal.UNKNOWN; 
			if (Enum.IsDefined(typeof(GamePortal), value))
			{ 
				portal = (GamePortal)Enum.Parse(typeof(GamePortal), value);
			}
			GamePortalByLang.Add(key, portal);
		}

		var registerButton = masterConfigData.GetCommandDataOrNull("RegistrationButton");
		if (registerButton == null)
		{
			ShowRegisterButton = false;
			RegistrationReferral = false;
		}
		else
		{
			ShowRegisterButton = registerButton.GetBool("Enabled", false);
			// The key is read under the exact spelling "FileRefferal".
			RegistrationReferral = registerButton.GetBool("FileRefferal", false);
		}

		// Read from the top-level reply, so these codes are shared by every version section.
		var tutorialVersions = data.GetCommandDataOrNull("TutorialVersions");

		TutorialVersionCodes = new Dictionary<string, int>();
		if (tutorialVersions != null)
		{
			foreach (var lang in tutorialVersions.GetKeys())
			{
				TutorialVersionCodes.Add(lang, tutorialVersions.GetInt(lang));
			}
		}

		// A map from host name to replacement address, which ResolveHost consults.
		var knownHosts = data.GetCommandDataOrNull("KnownHosts");
		_knownHosts = new Dictionary<string, string>();
		if (knownHosts != null)
		{
			foreach (var key in knownHosts.GetKeys())
			{
				var value = knownHosts.GetString(key);
				_knownHosts.Add(key, value);
			}
		}

		// An empty Error marks success. It is set only after every earlier read has completed, so
		// an exception above leaves Error null.
		Error = string.Empty;
		GraphicsSettingBehaviour.UpdateVisualizationMode();

		// Rebuilt on each parse, so task names from an earlier configuration do not carry over.
		MainTask = new HashSet<string>();

		var tasks = masterConfigData.GetArray("MainTask", null);
		if (tasks != null)
		{
			foreach (string task in tasks)
			{
				MainTask.Add(task);
			}
		}

		ForceSetLoginPass = masterConfigData.GetBool("ForceSetLoginPass", false);
		ForceVersion = masterConfigData.GetString("ForceVersion", string.Empty);
		ForceMasterConfigVersion = masterConfigData.GetString("ForceMasterConfigVersion", string.Empty);
		ForceUpdateLink = masterConfigData.GetString("ForceUpdateLink", string.Empty);
        
        // Subscribers run after every static and instance field here has been set, including
        // Error.
        if (OnMasterConfigParsed != null)
        {
			OnMasterConfigParsed();
        }
    }
	
	/// <summary>
	/// Matches by exact, case-sensitive string comparison. A null list allows any login, while an
	/// empty list allows none.
	/// </summary>
	public static bool LoginAllowed(string login)
	{
		if (AllowedLogins == null)
			return true;

		foreach (var v in AllowedLogins)
		{
			if (v == login)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Clears only the instance reference; the static settings keep their parsed values.
	/// </summary>
	public static void Reset()
	{
		Instance = null;
	}

	/// <summary>
	/// Returns the mapped address if the domain is listed, else the domain unchanged. It relies on
	/// a constructor that ran to the end, because the map is built late.
	/// </summary>
	public string ResolveHost(string domain)
	{
		string ip;
		if (_knownHosts.TryGetValue(domain, out ip))
		{
			return ip;
		}
		return domain;
	}
}
