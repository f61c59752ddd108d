/*
 * Lazily created singleton holding App Store review URL formats and an iOS major-version probe.
 * GoToAppStore and OnOpenMarket have empty bodies, so calling them opens nothing.
 */
using System;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

public class RateGameController
{	
	/// <summary>
	/// {0} takes the numeric App Store app id.
	/// </summary>
	private const string iOS7AppStoreURLFormat = "itms-apps://itunes.apple.com/app/id{0}";
	private const string iOSAppStoreURLFormat = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}";
	private long _savedId;
	private RateGameController()
	{
	}
	
	private static RateGameController _instance = null;

	public static RateGameController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RateGameController();
			}
			return _instance;
		}
	}

	private static float iOSVersion
	{ 
		get { 
			// If TryParse fails it writes 0, so -1 never survives.
			float version = -1f;
			// Strips the prefix so the version number starts at index 0.
			string strVer = UnityEngine.SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			// Only the first character is parsed: "iPhone OS 7.1" gives 7. TryParse overwrites version,
			// so a non-digit gives 0, not -1.
			float.TryParse(strVer.Substring(0,1), out version);
			return version;
		}
	}
	

	public void GoToAppStore(long savedId)
	{
	}


	private void OnOpenMarket()
	{

	}
}
