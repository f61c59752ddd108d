/*
 * Holds the shared sound state: the one-shot sound IDs, the music and sound volumes, the list of
 * live one-shot AudioSource objects and the music packs keyed by environment. The volume setters
 * notify observers, and SoundController listens so that music volume changes take effect.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Observers;

public class SoundModel : Observable
{
	/// <summary>
	/// PlayGameSound turns the member name into an asset path, so renaming a member changes which
	/// file loads. Unity serializes enum fields by number, so changing a number changes the sound
	/// any saved field refers to.
	/// </summary>
	public enum SoundTypes
	{
		building_destroy = 1,
		button_outfit = 3,
		panel_open = 2,
		
		ship_move = 5,
		shot_rocket = 6,
		shot_worm = 7,
		shot_momental_lazer = 8,
		ship_explosion = 9,
		ship_hit_shield = 10,
		ship_hit = 11,
		ship_respawn = 12,
		ship_take_bonus = 4,
		
		
		//BaseSounds
		building_start = 18,
		building_finish = 19,
		
		science_start = 13,
		
		popup_take_award = 14,
		button_click = 17,
		popup_open = 15,
		popup_close = 16,
		
		conveyer_finish = 20,
		
		popup_battle_win = 21,
		popup_battle_fail = 22,
		
		conveyer_start = 23,

		mission_attack = 25,
		
		ship_shield_respawn = 26,
		
		message_council = 27,
		
		message_new_quest = 28,
		
		science_finish = 29,
		
		popup_levelup = 30,
		
		dron_explosion = 31,
		
		shot_black_hole = 32,
		
		black_hole_open = 33,
		
		starbase_portal = 34,
		
		construction_open = 35,
		
		mission_new = 36,
		
		mission_attack_timer = 37,
		
		mission_send = 38,
		
		new_mail = 39,
		
		incomingAtack = 40,
		
		createMission = 41,
		
		DailyFinishRotateOneRes = 42,
		DailyMultiplyButtonPressing = 43,
		DailyMultiplyFail = 44,
		DailyMultiplyOneResSuccess = 45,
		DailyMultiplyRun = 46,
		DailyMultiplySuccess = 47,
		DailyRotateRun = 48,
		DailyCollect = 49,
		DailyMultiplyOneResFail = 50,
	}
	
	private float _soundVolume;
	private float _musicVolume;
	
	/// <summary>
	/// Filled by SoundController.PlaySound and pruned by RemoveUnusedSounds.
	/// </summary>
	public List<GameObject> ActiveAudioSources;
	/// <summary>
	/// Replaced in full by SoundController.ParseMusic.
	/// </summary>
	public Dictionary<string, MusicPackInfo> MusicPacksDic = new Dictionary<string, MusicPackInfo>();
	public MusicPackInfo CurrentSceneMusicPackInfo;
	
	public class MusicPackInfo
	{
		public string SceneName;
		public List<string> AudioClipNames;
		public string BundleURL;
		
		public AssetBundle MusicBundle;
		
		public int currentSongIndex;
		
		public MusicPackInfo (string sceneName, List<string> audioClips, string bundleURL)
		{
			SceneName = sceneName;
			AudioClipNames = audioClips;
			BundleURL = bundleURL;
			
			MusicBundle = null;
		}
	}
	
	public float SoundVolume
	{
		get
		{
			return _soundVolume;
		}
		
		// Notifies on every set, including when the value is unchanged.
		set
		{
			_soundVolume = value;
			NotifyObservers ();
		}
	}
	
	public float MusicVolume
	{
		get
		{
			return _musicVolume;
		}
		
		set
		{
			_musicVolume = value;
			NotifyObservers ();
		}
	}
	
	
	
	public static SoundModel Instance
	{
		get;
		private set;
	}
	
	public SoundModel ()
	{
		ActiveAudioSources = new List<GameObject>();
	}
	
	/// <summary>
	/// A second call logs an error but still replaces the instance, so observers on the old
	/// instance are no longer notified.
	/// </summary>
	public static void InitInstance()
	{
		if (Instance != null)
		{
			Debug.LogError ("SoundModel already exists");
		}
		
		Instance = new SoundModel();
	}
}
