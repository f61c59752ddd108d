/*
 * Builds the settings for one run and copies them into AppGlobalVariables. Awake records the
 * component as Instance and calls Init. Init takes BuildSettingsEnteredInRuntime as it is when
 * set; otherwise it starts from the inspector settings and layers key=value parameters over them,
 * first from the web player's page address and then from BuildSettings.txt. The chosen server then
 * picks the master config address list and policy port, and the mobile-services key set picks
 * IAPDebug. BuildSettings converts to and from a "key=value&..." string, and the file uses a
 * readable form with one pair per line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;

[ExecuteInEditMode]
public class DevelopmentSettings : MonoBehaviour
{
	/// <summary>
	/// Init assigns this same object to actualBuildSettings when there is no runtime override, and
	/// ApplyOnTop then changes it in place, so the overlays also change what this field holds.
	/// </summary>
	public BuildSettings _buildSettingsFromLoginScene;

	/// <summary>
	/// The settings Init chose. Server reads through it, so it is null until Init has run.
	/// </summary>
	private BuildSettings actualBuildSettings;

	//----------------------------------
	//Optimization and debug
	public bool OnGUIEnabled;

	/// <summary>
	/// Copied straight to AppGlobalVariables from this component, so HTML, file and runtime
	/// overrides never change it.
	/// </summary>
	public bool MobileUI;
	public bool ShowChangeBuildSettingsGUI;
	public bool LogResourceChangeEnabled;
	/// <summary>
	/// Like MobileUI, this comes from the component and not from BuildSettings.
	/// </summary>
	public EntityType ResourceToLog;

	/// <summary>
	/// When this is non-null, Init uses the object as it is and skips the HTML and file overlays.
	/// It is static, so it outlives scene loads within the process.
	/// </summary>
	public static BuildSettings BuildSettingsEnteredInRuntime = null;
	public ServerEnum Server
	{
		get { return actualBuildSettings.Server; }
	}

	/// <summary>
	/// Set in Awake and cleared by any instance's OnDestroy, so with several instances the last one
	/// to wake wins.
	/// </summary>
	public static DevelopmentSettings Instance { get; private set; }

	public void Init()
	{
		if (BuildSettingsEnteredInRuntime == null)
		{
			actualBuildSettings = _buildSettingsFromLoginScene;

			//try get from html
			try
			{
				// Only web player builds have a page address. GetParamsFromString drops everything
				// up to the first '?'.
				if (Application.isWebPlayer)
				{
					Debug.Log("srcvalue = " + Application.srcValue);
					actualBuildSettings.ApplyOnTop(Application.srcValue, "Build params received from HTML");
				}
			}
			catch
			{
				// Any exception lands here, such as a duplicate key thrown by Dictionary.Add or an
				// unknown enum name from Enum.Parse. Keys applied before the throw keep their new
				// values and later keys are skipped.
				Debug.LogError("Error parsing build settins html params");
			}

			//try get from file
			try
			{
				// The file is applied after the HTML, so for the same key the file value wins. A
				// missing or unreadable file gives an empty string and no overlay.
				var buildParamsFromFile = GetBuildParamsFromFile();
				if (!string.IsNullOrEmpty(buildParamsFromFile))
				{
                    // A non-empty description makes ApplyOnTop log every parsed pair under this
                    // header.
                    actualBuildSettings.ApplyOnTop(buildParamsFromFile, "Build params received from file, time=" + AppGlobalVariables.ServerTimeString);
				}

			}
			catch
			{
				Debug.LogError("Error text file build settins params");
			}			
		}
		else
		{
			actualBuildSettings = BuildSettingsEnteredInRuntime;
		}


		AppGlobalVariables._loggingNetworkEnabled = actualBuildSettings.LoggingNetworkEnabled;
		AppGlobalVariables.IAPDisabled = actualBuildSettings.IAPDisabled;
		AppGlobalVariables.VersionNumber = VersionController.GetVersionNumber( actualBuildSettings.VersionNumber );
		AppGlobalVariables.UseDLC = actualBuildSettings.UseDLC;
		AppGlobalVariables.UseExternalDLC = actualBuildSettings.UseExternalDLC;
		AppGlobalVariables.DLCVersion = actualBuildSettings.DLCVersion;
		AppGlobalVariables.VersionForMasterConfig = VersionController.GetMasterConfigVersion( actualBuildSettings.VersionForMasterConfig );
		// This must stay above the server switch, because the Prod case reads this global and not
		// the settings field.
		AppGlobalVariables.ForEvvitra = actualBuildSettings.forEvvitra;
		AppGlobalVariables.UnitTestsEnabled = actualBuildSettings.UnitTestsEnabled;
		AppGlobalVariables.TutorialEnabled = actualBuildSettings.TutorialEnabled;
		AppGlobalVariables.DoNotResendCommands = actualBuildSettings.DoNotResendCommands;
		AppGlobalVariables.ExtensiveLogging = actualBuildSettings.ExtensiveLogging;
		AppGlobalVariables.ResourceToLog = ResourceToLog;
		AppGlobalVariables.OverridenQualityLevel = actualBuildSettings.OverridenQualityLevel;
		AppGlobalVariables.ForGameXP = actualBuildSettings.forGameXP;
		AppGlobalVariables.ForPlayVision = actualBuildSettings.forPlayvision;
		AppGlobalVariables.ForRALMETEC = actualBuildSettings.forRALMETEC;
		AppGlobalVariables.ForMacStore = actualBuildSettings.forMacStore;
		AppGlobalVariables.ForVKweb = actualBuildSettings.forVKweb;
		AppGlobalVariables.ForOKweb = actualBuildSettings.forOKweb;
		AppGlobalVariables.ForSteam = actualBuildSettings.forSteam;
		AppGlobalVariables.ForIranBazaar = actualBuildSettings.forIranBazaar;
		AppGlobalVariables.LogTutorial = actualBuildSettings.LogTutorial;
		AppGlobalVariables.AutoLoginSetting = actualBuildSettings.AutoLogin;
		AppGlobalVariables.ZIP_TRAFFIC = actualBuildSettings.ZipTraffic;
		AppGlobalVariables.EmulateMobile = actualBuildSettings.EmulateMobile;
		AppGlobalVariables.MobileUI = MobileUI;
		AppGlobalVariables.BundleId = actualBuildSettings.BundleId;

		// Servers with no case here, such as Dalrora, leave MasterConfigAdresses and
		// PolicyServerPort as they were.
		switch (actualBuildSettings.Server)
		{
			// Only this case also sets the name and pass globals. Every other server leaves them
			// unchanged.
			case ServerEnum.Autodeploy: //само-деплой
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.devel.astro.gamestudio.example/config/master/configMaster.json" };
				AppGlobalVariables.PolicyServerPort = 443;
				AppGlobalVariables.name = "test";
				AppGlobalVariables.pass = "TEST_PASSWORD";
				break;
			}

            case ServerEnum.Stage:
            {
				AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.stage.astro.stagehost.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
            }

            case ServerEnum.StageExternal :
                {
                    AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.stage.astro.gamestudio.example/config/master/configMaster.json" };
                    AppGlobalVariables.PolicyServerPort = 80;
                    break;
                }


			// Localhost and Belvanix replace the address list with an empty one instead of keeping
			// the previous list.
			case ServerEnum.Localhost:
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>();
				AppGlobalVariables.PolicyServerPort = 443;
				break;
			}

			case ServerEnum.Alpha:
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.alpha.astro.gamestudio.example/config/master/configMaster.json" };
				AppGlobalVariables.PolicyServerPort = 443;
				break;
			}

			case ServerEnum.Qa:
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.qa.astro.gamestudio.example/config/master/configMaster.json" };
				AppGlobalVariables.PolicyServerPort = 443;
				break;
			}

			case ServerEnum.Prod:
			{
				bool aratogDomain = true;

				// Web player builds and builds with ForEvvitra set use the named HTTPS host; all
				// other Prod builds use the plain address.
				if (AppGlobalVariables.ForEvvitra || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
				{
					aratogDomain = false;
				}

				if (aratogDomain)
				{
					AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://203.0.113.10/config/master/configMaster.json" };
				}
				else
				{
					AppGlobalVariables.MasterConfigAdresses = new List<string>() { "https://cfg.astro.gamestudio.example/config/master/configMaster.json" };
				}
				// Prod uses port 80 in both address branches.
				AppGlobalVariables.PolicyServerPort = 80;

				break;
			}

			case ServerEnum.OVH:
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.astro.gamestudio.example/config/master/configMaster.json" };
				AppGlobalVariables.PolicyServerPort = 80;
				break;
			}

			case ServerEnum.Belvanix:
			{
				AppGlobalVariables.MasterConfigAdresses = new List<string>();
				AppGlobalVariables.PolicyServerPort = 443;
				break;
			}
		}
		
		// There is no default case. A numeric string that Enum.Parse accepted but that matches
		// neither value, for example "5", leaves IAPDebug unchanged.
		switch (actualBuildSettings.mobileServicesKeys)
		{
			case MobileServicesKeysConfiguration.Aratog_QA:
			{
				AppGlobalVariables.IAPDebug = true;
				break;
			}
			
			case MobileServicesKeysConfiguration.Aratog_PROD:
			{
				AppGlobalVariables.IAPDebug = false;
				break;
			}
		}
	}

	
	/// <summary>
	/// Because of ExecuteInEditMode, Awake, and so Init, also runs in the editor outside play mode.
	/// Running Init in Awake fills the globals before any Start method runs.
	/// </summary>
	void Awake()
	{
		Instance = this;

		Init();
	}

	void OnDestroy()
	{
		Instance = null;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Update also runs in edit mode. Both helpers return at once while playing, so outside
		// play mode they keep the two debug flags forced to false.
		UpdateDefinesUpdating();
		UpdateOnGUIEnabling();
	}

	/// <summary>
	/// Writes one line per pair under the header. For example, header "H" with {Server: Qa} logs
	/// "H:\nServer=&gt;Qa\n".
	/// </summary>
	private static void LogStringDictionary(string headerText, Dictionary<string, string> dictionary)
	{
		StringBuilder sb = new StringBuilder(headerText + ":\n");
		foreach (var keyValuePair in dictionary)
			sb.Append(string.Format( "{0}=>{1}\n", keyValuePair.Key, keyValuePair.Value ));

		Debug.Log(sb.ToString() );
	}

	/// <summary>
	/// The file sits next to the player's data folder as Application.dataPath reports it.
	/// </summary>
	public static string StandaloneBuildSettingsFilePath
	{
		get { return Application.dataPath + "/BuildSettings.txt"; }
	}

	/// <summary>
	/// Reads the readable one-pair-per-line file and converts it to the '&amp;' form. Any exception
	/// gives string.Empty, which Init treats as no overlay.
	/// </summary>
	public static string GetBuildParamsFromFile()
	{
		try
		{
			var str = File.ReadAllText(StandaloneBuildSettingsFilePath);
			return BuildSettings.GetParamsStringFromReadableString(str);
		}
		catch
		{
		}

		return string.Empty;
	}


	/// <summary>
	/// Serializable so Unity can show and save it in the inspector. The field initialisers are what
	/// a new instance holds before any overlay.
	/// </summary>
	[Serializable]
	public class BuildSettings
	{
		public ServerEnum Server = ServerEnum.Autodeploy;
		public string VersionForMasterConfig = "100";
		public string BundleId;
		public MobileServicesKeysConfiguration mobileServicesKeys = MobileServicesKeysConfiguration.Aratog_QA;
		public bool forEvvitra = true;
		public bool forGameXP;
		public bool forSteam;
		public bool forIranBazaar;
		public bool forPlayvision;
		public bool forRALMETEC;
		public bool forMacStore;
		public bool forVKweb;
		public bool forOKweb;
		public bool IAPDisabled = true;
		public bool UseDLC = false;
		public bool UseExternalDLC = false;
		public string VersionNumber;
		public int DLCVersion = 1;
		public bool UnitTestsEnabled = true;
		public bool TutorialEnabled = true;
		public bool LoggingNetworkEnabled = true;
		public bool DoNotResendCommands = false;
		public bool ExtensiveLogging = false;
		public int OverridenQualityLevel = 0;
		public bool EmulateMobile = false;
		public bool ZipTraffic = true;
		public bool LogTutorial = false;
		public bool AutoLogin = false;

		/// <summary>
		/// A key that is present but not a number still changes the field: a failed TryParse writes
		/// 0, so "DLCVersion=abc" gives 0 and not the default 1.
		/// </summary>
		private void ReadIntIfExists(Dictionary<string, string> paramsDictionary, string name, ref int res)
		{
			if (paramsDictionary.ContainsKey(name))
			{
				int.TryParse(paramsDictionary[name], out res);
			}
		}

		private void ReadStringIfExists(Dictionary<string, string> paramsDictionary, string name, ref string res)
		{
			if (paramsDictionary.ContainsKey(name))
			{
				res = paramsDictionary[name];
			}
		}

		/// <summary>
		/// Case-insensitive match on "true" only. Any other present value, including "1" or "yes",
		/// sets false.
		/// </summary>
		private void ReadBoolIfExists(Dictionary<string, string> paramsDictionary, string name, ref bool res)
		{
			if (paramsDictionary.ContainsKey(name))
			{
				res = paramsDictionary[name].ToLower() == "true";
			}
		}

		/// <summary>
		/// Enum.Parse is case-sensitive and also accepts numeric strings. An unknown name throws
		/// out of ApplyOnTop to the caller.
		/// </summary>
		private void ReadEnumIfExists<T>(Dictionary<string, string> paramsDictionary, string name, ref T res)
			where T : struct, IConvertible
		{
			if (paramsDictionary.ContainsKey(name))
			{
				res = (T)Enum.Parse(typeof(T), paramsDictionary[name]);
			}
		}

		/// <summary>
		/// Keys must match exactly, and a missing key leaves its field as it was. The calls run in
		/// this order, so if an enum parse throws, the fields above it have already changed.
		/// </summary>
		public void ApplyOnTop(Dictionary<string, string> paramsDictionary)
		{
			ReadEnumIfExists(paramsDictionary, "Server", ref Server);
			ReadStringIfExists(paramsDictionary, "VersionForMasterConfig", ref VersionForMasterConfig);
			ReadStringIfExists(paramsDictionary, "BundleId", ref BundleId);
			ReadEnumIfExists(paramsDictionary, "mobileServicesKeys", ref mobileServicesKeys);
			ReadBoolIfExists(paramsDictionary, "forEvvitra", ref forEvvitra);
			ReadBoolIfExists(paramsDictionary, "forGameXP", ref forGameXP);
			ReadBoolIfExists(paramsDictionary, "forPlayvision", ref forPlayvision);
			ReadBoolIfExists(paramsDictionary, "forRALMETEC", ref forRALMETEC);
			ReadBoolIfExists(paramsDictionary, "forMacStore", ref forMacStore);
			ReadBoolIfExists(paramsDictionary, "forVKweb", ref forVKweb);
			ReadBoolIfExists(paramsDictionary, "forOKweb", ref forOKweb);
			ReadBoolIfExists(paramsDictionary, "forSteam", ref forSteam);
			ReadBoolIfExists(paramsDictionary, "forIranBazaar", ref forIranBazaar);
			ReadBoolIfExists(paramsDictionary, "IAPDisabled", ref IAPDisabled);
			ReadBoolIfExists(paramsDictionary, "UseDLC", ref UseDLC);
			ReadBoolIfExists(paramsDictionary, "UseExternalDLC", ref UseExternalDLC);
			ReadIntIfExists(paramsDictionary, "DLCVersion", ref DLCVersion);
			ReadStringIfExists(paramsDictionary, "VersionNumber", ref VersionNumber);
			ReadBoolIfExists(paramsDictionary, "UnitTestsEnabled", ref UnitTestsEnabled);
			ReadBoolIfExists(paramsDictionary, "TutorialEnabled", ref TutorialEnabled);
			ReadBoolIfExists(paramsDictionary, "LoggingNetworkEnabled", ref LoggingNetworkEnabled);
			ReadBoolIfExists(paramsDictionary, "DoNotResendCommands", ref DoNotResendCommands);
			ReadBoolIfExists(paramsDictionary, "ExtensiveLogging", ref ExtensiveLogging);
			ReadIntIfExists(paramsDictionary, "OverridenQualityLevel", ref OverridenQualityLevel);
			ReadBoolIfExists(paramsDictionary, "EmulateMobile", ref EmulateMobile);
			ReadBoolIfExists(paramsDictionary, "ZipTraffic", ref ZipTraffic);
			ReadBoolIfExists(paramsDictionary, "LogTutorial", ref LogTutorial);
			ReadBoolIfExists(paramsDictionary, "AutoLogin", ref AutoLogin);
		}


		/// <summary>
		/// A null or empty description skips the log.
		/// </summary>
		public void ApplyOnTop(string paramsString, string paramsDescription)
		{
			var paramsDictionary = GetParamsFromString(paramsString);
			if (!string.IsNullOrEmpty(paramsDescription))
			{
				LogStringDictionary(paramsDescription, paramsDictionary);
			}

			ApplyOnTop(paramsDictionary);
		}


		/// <summary>
		/// Example: "page.html?Server=Qa&amp;UseDLC='true'&amp;x" drops "page.html?", splits on
		/// '&amp;', skips "x" because it has no '=', and strips the quotes, giving {Server: Qa,
		/// UseDLC: true}. "a=b=c" stores a→b. A repeated key throws at Add.
		/// </summary>
		public static Dictionary<string, string> GetParamsFromString(string paramsString)
		{
			Dictionary<string, string> paramsDictionary = new Dictionary<string, string>();
			int finalIndex = paramsString.IndexOf('?');
			if (finalIndex != -1)
				paramsString = paramsString.Remove(0, finalIndex + 1);

			string[] paramsArray = paramsString.Split('&');
			foreach (string paramCombo in paramsArray)
			{
				string[] spl = paramCombo.Split('=');
				if (spl.Length < 2)
					continue;
				spl[1] = spl[1].Replace("'", string.Empty);
				paramsDictionary.Add(spl[0], spl[1]);
			}

			return paramsDictionary;
		}


		/// <summary>
		/// The "BuildSettings?" prefix lets GetParamsFromString strip it like a URL. The last pair
		/// has no trailing '&amp;'. A null string field writes an empty value, as in "BundleId=".
		/// Bools write "True" or "False", which ReadBoolIfExists accepts through ToLower.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("BuildSettings?");
			sb.Append(string.Format("{0}={1}&", "Server", this.Server.ToString()));
			sb.Append(string.Format("{0}={1}&", "VersionForMasterConfig", this.VersionForMasterConfig));
			sb.Append(string.Format("{0}={1}&", "BundleId", this.BundleId));
			sb.Append(string.Format("{0}={1}&", "mobileServicesKeys", this.mobileServicesKeys.ToString()));
			sb.Append(string.Format("{0}={1}&", "forEvvitra", this.forEvvitra.ToString()));
			sb.Append(string.Format("{0}={1}&", "forPlayvision", this.forPlayvision.ToString()));
			sb.Append(string.Format("{0}={1}&", "forRALMETEC", this.forRALMETEC.ToString()));
			sb.Append(string.Format("{0}={1}&", "forMacStore", this.forMacStore.ToString()));
			sb.Append(string.Format("{0}={1}&", "forVKweb", this.forVKweb.ToString()));
			sb.Append(string.Format("{0}={1}&", "forOKweb", this.forOKweb.ToString()));
			sb.Append(string.Format("{0}={1}&", "forGameXP", this.forGameXP.ToString()));
			sb.Append(string.Format("{0}={1}&", "forSteam", this.forSteam.ToString()));
			sb.Append(string.Format("{0}={1}&", "forIranBazaar", this.forIranBazaar.ToString()));
			sb.Append(string.Format("{0}={1}&", "IAPDisabled", this.IAPDisabled.ToString()));
			sb.Append(string.Format("{0}={1}&", "UseDLC", this.UseDLC.ToString()));
			sb.Append(string.Format("{0}={1}&", "UseExternalDLC", this.UseExternalDLC.ToString()));
			sb.Append(string.Format("{0}={1}&", "DLCVersion", this.DLCVersion.ToString()));
			sb.Append(string.Format("{0}={1}&", "VersionNumber", this.VersionNumber));
			sb.Append(string.Format("{0}={1}&", "UnitTestsEnabled", this.UnitTestsEnabled.ToString()));
			sb.Append(string.Format("{0}={1}&", "TutorialEnabled", this.TutorialEnabled.ToString()));
			sb.Append(string.Format("{0}={1}&", "LoggingNetworkEnabled", this.LoggingNetworkEnabled.ToString()));
			sb.Append(string.Format("{0}={1}&", "DoNotResendCommands", this.DoNotResendCommands.ToString()));
			sb.Append(string.Format("{0}={1}&", "ExtensiveLogging", this.ExtensiveLogging.ToString()));
			sb.Append(string.Format("{0}={1}&", "OverridenQualityLevel", this.OverridenQualityLevel.ToString()));
			sb.Append(string.Format("{0}={1}&", "EmulateMobile", this.EmulateMobile.ToString()));
			sb.Append(string.Format("{0}={1}&", "ZipTraffic", this.ZipTraffic.ToString()));
			sb.Append(string.Format("{0}={1}&", "LogTutorial", this.LogTutorial.ToString()));
			sb.Append(string.Format("{0}={1}", "AutoLogin", this.AutoLogin.ToString()));

			return sb.ToString();
		}

		/// <summary>
		/// Gives "BuildSettings?\nServer=Autodeploy\nVersionForMasterConfig=100\n..." with one pair
		/// per line, which is the format of the settings file.
		/// </summary>
		public string ToReadableString()
		{
			var str = ToString();
			return str.Replace("?", "?\n").Replace("&", "\n");
		}

		/// <summary>
		/// Reverses ToReadableString. Removing "\r" handles Windows line endings. A trailing
		/// newline or a blank line becomes an empty segment, and GetParamsFromString skips it.
		/// </summary>
		public static string GetParamsStringFromReadableString(string str)
		{
			return str.Replace("\r", string.Empty).Replace("?\n", "?").Replace("\n", "&");
		}
	}


	/// <summary>
	/// Секция Optimization and debug
	/// </summary>
	void UpdateOnGUIEnabling()
	{
		// While playing, the flag is left as set. Outside play mode it is reset on every editor
		// update.
		if (Application.isPlaying)
		{
			return;
		}

		OnGUIEnabled = false;
	}

	/// <summary>
	/// Same pattern as UpdateOnGUIEnabling, applied to LogResourceChangeEnabled.
	/// </summary>
	void UpdateDefinesUpdating()
	{
		if (Application.isPlaying)
			return;

		LogResourceChangeEnabled = false;
	}
	//Конец секции Optimization and debug
	//----------------------------------


	public void SaveSettings()
	{
	}

	/// <summary>
	/// Unity saves enum fields as their numbers and the members after Prod count up from 0, so
	/// reordering or inserting members changes the server that saved scenes select.
	/// </summary>
	public enum ServerEnum
	{
		Prod = 0,
		OVH,
		Autodeploy,
		Dalrora,
		Qa,
		Belvanix,
		Localhost,
		Alpha,
		Stage,
        StageExternal,
	}

	public enum MobileServicesKeysConfiguration
	{
		Aratog_QA,
		Aratog_PROD
	}
}
