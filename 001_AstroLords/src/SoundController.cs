/*
 * Plays one-shot game sounds and per-scene background music through a single persistent instance.
 * One-shot sounds each get their own temporary AudioSource object, which is listed in
 * SoundModel.ActiveAudioSources and destroyed by Update once it stops playing. Music uses one
 * non-looping AudioSource on this object. Every frame Update checks it, and when it is idle Update
 * picks a random track from the scene's pack in SoundModel.MusicPacksDic and fades it in.
 * ParseSoundConfig fills that dictionary and sets _soundConfigStopped. Scene changes fade the
 * music out, rebuild the source and start again. Game systems reach the sound handlers by
 * subscribing them to their events through the Set/Remove method pairs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Domain;
using Astrolords.Datatypes;
using Battle;

public class SoundController : MonoBehaviour, IObserver
{

	/// <summary>
	/// Raised once a fade-in in PlayMusic reaches the target music volume. It is not raised when
	/// the fade is cut short or the clip fails to load.
	/// </summary>
	public event Action OnSounPlay;
	/// <summary>
	/// Volume step applied once per frame in both directions. Fading to a music volume of 0.6 takes
	/// 60 frames, so the fade time depends on frame rate.
	/// </summary>
	const float _volumeGainWhileCrossFade = 0.01f;
	
	[HideInInspector]
	public static SoundController Instance;
	[HideInInspector]
	bool _soundConfigStopped = true;
	/// <summary>
	/// True while the scene-change fade-out runs. It makes PlayMusic's fade-in loop exit so that
	/// two coroutines do not change the volume against each other.
	/// </summary>
	bool _musicFadingOut;
	/// <summary>
	/// Music component on this object. TryPlayMusic replaces it, and StopMusicInstantly sets it to
	/// null.
	/// </summary>
	AudioSource _musicAudioSource;
	AudioClip _currAudioClip;
	AudioClip _nextAudioClip;
	AudioClip _musicAudioClip;
	CommandData _soundConfig;
	List<string> _musicRequestsList;
	
	public SoundController()
	{
	}
	
	/// <summary>
	/// Stops all one-shot sounds and restores the stopped state, so that sounds and non-login music
	/// stay off until ParseStatus is called again. It does nothing if no instance exists.
	/// </summary>
	public static void Reset()
	{
		if (Instance == null)
		{
			return;
		}
		
		Instance.StopAllSounds ();
		Instance._soundConfigStopped = true;
	}
	
	#region SoundPlayMethods
	
	#region Controller_Flow
	
	/// <summary>
	/// Keeps the first instance. Any later copy destroys its own GameObject before touching shared
	/// state, so SoundModel is created only once per kept controller.
	/// </summary>
	public void Awake()
	{				
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);				
			return;
		}
			
		Instance = this;
		SoundModel.InitInstance();
		BaseClient.DontDestroyOnLoad(gameObject, false);
			
		// Register scene change callback
		Scene.OnSceneLoad += OnSceneChanged;
	}
		
	/// <summary>
	/// Volumes are loaded before the controller registers as an observer, so those first volume
	/// changes do not call back into UpdateData.
	/// </summary>
	public void Start()
	{
		LoadMusicParams();
		LoadSoundParams();
		
		SoundModel.Instance.AddObserver(Instance);
		Instance.SetAdvisorNotificationSoundSource(AdvisorNotificationController.Instance);
		
		PlayMusicOnLogin();
	}
	
	/// <summary>
	/// Destroys finished one-shot sounds, then polls the music source. When the non-looping track
	/// has ended, this poll starts the next random track.
	/// </summary>
	public void Update()
	{
		RemoveUnusedSounds();
		
		PlayBackgroundMusic ();
	}
	#endregion
	
	void OnSceneChanged(string scene)
	{
		StartCoroutine(StartFadingOutInMusicOnSceneChange());
	}
	
	/// <summary>
	/// Sets the flag first so that any running fade-in stops. It waits for the fade-out to finish,
	/// then builds a new music source and starts music for the new scene.
	/// </summary>
	IEnumerator StartFadingOutInMusicOnSceneChange()
	{
		_musicFadingOut = true;
		yield return StartCoroutine(StopBackgroundMusic());
		_musicFadingOut = false;
		
		TryPlayMusic ();
	}
	
	public void PlayBackgroundMusicForBattleOrArena()
	{
		TryPlayMusic ();
	}
	
	void PlayMusicOnLogin()
	{
		TryPlayMusic ();
	}
	
	/// <summary>
	/// Replaces the music AudioSource with a fresh, non-looping component set to the current music
	/// volume. Destroy is deferred in Unity, so the new component exists alongside the old one
	/// until the frame ends.
	/// </summary>
	void TryPlayMusic()
	{
		DebugLog ("TryPlayMusic called");
		StopCoroutine ("CheckIfMusicFinished");
		
		AudioSource prevAudioSource = gameObject.GetComponent<AudioSource> ();
		if (prevAudioSource != null)
		{
			Destroy(prevAudioSource);
		}
		
		DebugLog ("TryPlayMusic called2");
		_musicAudioSource = gameObject.AddComponent<AudioSource> ();
		_musicAudioSource.loop = false;
		_musicAudioSource.volume = SoundModel.Instance.MusicVolume;
		
		DebugLog ("TryPlayMusic called3, volume = " + SoundModel.Instance.MusicVolume);
		
		// The login scene always uses the bundled login theme. Other scenes go through the
		// per-environment packs.
		if (Scene.CurrentScene != "login")
		{
			PlayBackgroundMusic ();
		}
		else
		{
			PlayBackgroundMusicForLoginScene ();	
		}
	}
	
	#region Music_Params
	void LoadMusicParams()
	{
		LoadMusicVolume();
	}
	
	/// <summary>
	/// Mute forces 0. Setting MusicVolume notifies SoundModel observers.
	/// </summary>
	void LoadMusicVolume()
	{
		SoundModel.Instance.MusicVolume = GraphicsSettingBehaviour.Mute ? 0 : GraphicsSettingBehaviour.MusicVolume;
		DebugLog ("Music volume loaded " + SoundModel.Instance.MusicVolume);
	}
	
	void UpdateMusicParams()
	{
		UpdateMusicVolume (); 
	}
	
	/// <summary>
	/// Applies a volume change right away, even in the middle of a fade. It is skipped while no
	/// source or no clip is assigned.
	/// </summary>
	void UpdateMusicVolume()
	{
		if (_musicAudioSource == null)
		{
			return;
		}
		
		if (_musicAudioSource.clip == null)
		{
			return;
		}
		
		_musicAudioSource.volume = SoundModel.Instance.MusicVolume;
		DebugLog ("Setting music volume to: " + SoundModel.Instance.MusicVolume);
	}
	#endregion
	#region Music_Flow
	/// <summary>
	/// Loads the login theme from Resources, so it does not depend on the sound config or the music
	/// packs.
	/// </summary>
	void PlayBackgroundMusicForLoginScene()
	{				
		AudioClip audioClip = Resources.Load<AudioClip> ("LoginTheme");
				
		if (audioClip != null)
		{
			DebugLog ("LoadMusicClipFromBundleForScene called3");
			_musicAudioClip = audioClip;
			_musicAudioSource.clip = _musicAudioClip;
			StartCoroutine (PlayMusic ());
		}
		else
		{
			DebugLog("Error while loading music clip from music bundle for scene: ");
		}
	}
	
	/// <summary>
	/// Clears both references. After this, PlayBackgroundMusic returns early until TryPlayMusic
	/// creates a new source.
	/// </summary>
	public void StopMusicInstantly()
	{
		_musicAudioClip = null;
		if (_musicAudioSource != null)
		{
			_musicAudioSource.Stop ();
			_musicAudioSource = null;
		}
	}
	
	/// <summary>
	/// Starts nothing while a track is playing. Outside login it stays silent until the sound
	/// config enables sound. After a login track ends, this call also looks up the pack by scene
	/// name.
	/// </summary>
	public void PlayBackgroundMusic()
	{
		if (_soundConfigStopped && Scene.CurrentScene != "login")
			return;
	
		if (_musicAudioSource == null)
		{
			return;
		}
		
		if (_musicAudioSource.isPlaying)
		{
			return;
		}
		
		string currentEnvironment = GetCurrMusicEnvironment();
		if (SoundModel.Instance.MusicPacksDic.ContainsKey (currentEnvironment))
		{
			DebugLog ("PlayBackgroundMusic called5");
			SoundModel.MusicPackInfo musicPackInfo = SoundModel.Instance.MusicPacksDic[currentEnvironment];
			DebugLog ("PlayBackgroundMusic called6");
			// True means the pack cannot supply a track, so nothing is loaded.
			if (CheckMusicClip (musicPackInfo))
				return;
			
			DebugLog ("PlayBackgroundMusic called7");
			StartCoroutine (LoadMusicClipFromBundleForCurrEnvironment (currentEnvironment));
		}
		else
		{
			DebugLog ("There is no music for current scene in configSound", LogType.Warning);
			return;
		}
	}
	
	/// <summary>
	/// The "fight" scene has two packs, chosen by whether a battle has been entered. Every other
	/// scene uses its scene name as the pack key.
	/// </summary>
	string GetCurrMusicEnvironment()
	{
		if (Scene.CurrentSceneName == "fight")
		{
			if (BattleClient.BattleEntered)
			{
				return "battle";
			}
			else
			{
				return "arena";
			}
		}
				
		return Scene.CurrentSceneName;
	}
	
	/// <summary>
	/// The body has no yield return, so the coroutine runs to completion inside the StartCoroutine
	/// call that starts it.
	/// </summary>
	IEnumerator LoadMusicClipFromBundleForCurrEnvironment(string currentEnvironment)
	{
		DebugLog ("LoadMusicClipFromBundleForCurrEnvironment called");
		SoundModel.MusicPackInfo musicPackInfo = SoundModel.Instance.MusicPacksDic[currentEnvironment];
		if (musicPackInfo == null)
		{
			yield break;
		}
		
		// The integer overload excludes the upper bound. With 3 track names the index is 0, 1 or
		// 2. CheckMusicClip has already ensured the count is at least 1.
		int randomMusicIndex = UnityEngine.Random.Range (0, musicPackInfo.AudioClipNames.Count);
		
		DebugLog("Trying to play music name: " + musicPackInfo.AudioClipNames[randomMusicIndex] + " for scene: " + currentEnvironment);
		
		string assetBundleName = null;
		// An environment missing from this switch leaves the bundle name null.
		switch (currentEnvironment)
		{
		case "base":
			assetBundleName = "MusicBase";
			break;
		case "hangar":
			assetBundleName = "MusicHangar";
			break;
		case "arena":
			assetBundleName = "MusicArena";
			break;
		case "battle":
			assetBundleName = "MusicBattle";
			break;
		case "oortCloud":
			assetBundleName = "MusicOortCloud";
			break;
		}

		DebugLog ("LoadMusicClipFromBundleForScene called2");

		// For example, the battle pack and track "t1" load "Music/battle/t1" from "MusicBattle".
		AudioClip audioClip = DLC.Load(string.Format("Music/{0}/{1}", currentEnvironment, musicPackInfo.AudioClipNames[randomMusicIndex]), assetBundleName) as AudioClip;
		if (audioClip != null)
		{
			DebugLog ("LoadMusicClipFromBundleForScene called3");
			_musicAudioClip = audioClip;
			_musicAudioSource.clip = _musicAudioClip;
			StartCoroutine (PlayMusic ());
		}
		else
		{
			DebugLog("Error while loading music clip from music bundle for scene: " + musicPackInfo.SceneName, LogType.Log);
		}
	}
	
	/// <summary>
	/// Starts the clip at volume 0 and raises it by one step per frame until it reaches
	/// MusicVolume. It stops early if the source is cleared or a scene-change fade-out begins.
	/// </summary>
	IEnumerator PlayMusic()
	{
		DebugLog ("PlayMusic called");
		
		if (_musicAudioSource != null 
		    && _musicAudioSource.clip != null 
		    && _musicAudioClip != null)
		{	
			DebugLog ("PlayMusic called2");
			_musicAudioSource.clip = _musicAudioClip;		
			_musicAudioSource.volume = 0;
			_musicAudioSource.Play ();
			
			DebugLog ("PlayMusic called3");
			while (true)
			{
				if (_musicAudioSource == null)
				{
					DebugLog ("PlayMusic failed, _musicAudioSource = null");
					yield break;
				}
				
				if (_musicFadingOut)
				{
					yield break;
				}
				
				// When MusicVolume is 0 (muted), this check passes on the first pass, so the clip
				// plays silently and OnSounPlay fires at once.
				if (_musicAudioSource.volume >= SoundModel.Instance.MusicVolume)
				{
					break;
				}
				
				_musicAudioSource.volume += _volumeGainWhileCrossFade;
				
				DebugLog ("Fade in music finished1, volume = " + _musicAudioSource.volume);
				
				yield return new WaitForEndOfFrame();
			}
			
			DebugLog ("Fade in music finished2, volume = " + _musicAudioSource.volume);
			
			if (OnSounPlay != null)
			{
				OnSounPlay();
			}
			else
			{
				DebugLog ("OnSounPlay not set", LogType.Log);
			}
		}
		else
		{
			DebugLog ("Background music was not loaded", LogType.Error);
		}
	}
	
	IEnumerator CheckIfMusicFinished()
	{
		yield break;
	}
	
	/// <summary>
	/// Returns true when the pack is missing, has no name list, or has an empty name list. Each
	/// case logs a warning and blocks loading.
	/// </summary>
	bool CheckMusicClip(SoundModel.MusicPackInfo musicPackInfo)
	{
		DebugLog ("CheckMusicClip called");
		
		if (musicPackInfo == null)
		{
			DebugLog ("Music pack was not loaded for current scene", LogType.Warning);
			return true;
		}
		
		if (musicPackInfo.AudioClipNames == null)
		{
			DebugLog ("Music tracks was not initialized for current scene", LogType.Warning);
			return true;
		}
		
		if (musicPackInfo.AudioClipNames.Count < 1)
		{
			DebugLog ("Music tracks was not added for current scene", LogType.Warning);
			return true;
		}
		
		return false;
	}
	#endregion
	#endregion
	
	public void StopSoundAndMusic()
	{
		StopAllSounds ();
	}
	
	#region Music_Stop
	/// <summary>
	/// Lowers the volume by one step per frame until it is at or below 0. It never calls Stop. The
	/// caller then replaces the source through TryPlayMusic.
	/// </summary>
	IEnumerator StopBackgroundMusic()
	{
		
		if (_musicAudioSource != null
			&& _musicAudioSource.clip != null)
		{
			DebugLog ("StopBackgroundMusic called2");
			while (true)
			{
				if (_musicAudioSource == null)
				{
					DebugLog ("_musicAudioSource == null");
					yield break;
				}
				
				// Ending at "<= 0" rather than "== 0" ensures the loop finishes even if float
				// subtraction steps past zero.
				if (_musicAudioSource.volume <= 0)
				{
					DebugLog ("volume == 0");
					yield break;
				}
				
				_musicAudioSource.volume -= _volumeGainWhileCrossFade;
				
				DebugLog ("volume set to " + _musicAudioSource.volume);
				
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			DebugLog ("Can't stop music", LogType.Log);
		}
	}
	#endregion
	
	#region Sound_Params
	void LoadSoundParams()
	{
		LoadSoundVolume();
	}
	
	void LoadSoundVolume()
	{
		SoundModel.Instance.SoundVolume = GraphicsSettingBehaviour.Mute ? 0 : GraphicsSettingBehaviour.SoundVolume; 
		DebugLog ("Sound volume loaded, mute = " + SoundModel.Instance.SoundVolume);
	}
	#endregion
	
	#region Sound_Play
	/// <summary>
	/// Loads the clip from the "Sound" bundle and plays it from a new temporary GameObject at the
	/// given position. Nothing plays while sound is disabled or that bundle cannot yet be loaded.
	/// </summary>
	void PlaySound(Vector3 soundPosition, string soundNameWithPath)
	{
		if (_soundConfigStopped) 
			return;
		
		if (!DLC.CanLoad("Sound"))
		{
			DebugLog ("Trying to play sound while preloading it, " + soundNameWithPath);
			return;
		}
		
		AudioClip audioClip = DLC.Load(soundNameWithPath, "Sound") as AudioClip;
		if (audioClip == null) 
			return;
		
		GameObject audioSourceGameObject = new GameObject ("SoundSource");
		audioSourceGameObject.transform.position = soundPosition;

		AudioSource audioSource = audioSourceGameObject.AddComponent<AudioSource> ();
		audioSource.clip = audioClip;
		audioSource.volume = SoundModel.Instance.SoundVolume;
		
		if (audioSource.clip == null)
		{
			Destroy (audioSource.gameObject);
			return;
		}
		
		audioSource.Play ();
		
		// Registering the object lets RemoveUnusedSounds destroy it after the clip ends.
		SoundModel.Instance.ActiveAudioSources.Add (audioSource.gameObject);
	}
	
	public void PlayGameSound(Vector3 soundPosition, SoundModel.SoundTypes soundName)
	{
		// The enum member name becomes the asset name. SoundTypes.ship_hit loads "Sound/ship_hit".
		string soundNameWithPath = string.Format("Sound/{0}", Enum.GetName(typeof(SoundModel.SoundTypes), soundName));
		PlaySound(soundPosition, soundNameWithPath);
	}
	
	public void PlayGameSound (SoundModel.SoundTypes soundName)
	{
		// Plays the sound at the UI camera's position.
		PlayGameSound (UICamera.mainCamera.transform.position, soundName);
	}
	
	SoundModel.SoundTypes ClearFlag(SoundModel.SoundTypes  value, SoundModel.SoundTypes  flag)
	{
		return value & ~flag;
	}
	#endregion 
	
	
	/// <summary>
	/// Collects entries that have been destroyed (Unity's overloaded null) or are no longer
	/// playing, then removes and destroys them in a second pass. Removing inside the first loop
	/// would change the list while it is being enumerated. Entries without an AudioSource are kept.
	/// </summary>
	void RemoveUnusedSounds()
	{
		List<GameObject> removeGameObjectsList = new List<GameObject>();
		foreach (GameObject gameObject in SoundModel.Instance.ActiveAudioSources)
		{
			if (gameObject == null)
			{
				removeGameObjectsList.Add (gameObject);
				continue;
			}
			
			AudioSource audioSource = gameObject.GetComponent<AudioSource>();
			
			if (audioSource != null)
			{
				if (!audioSource.isPlaying)
				{
					removeGameObjectsList.Add (gameObject);
				}
			}
		}
		
		foreach (GameObject gameObject in removeGameObjectsList)
		{
			SoundModel.Instance.ActiveAudioSources.Remove (gameObject);
			Destroy (gameObject);
		}
		
		removeGameObjectsList.Clear ();
	}
	
	public void PlayDoorLockedSound(Vector3 soundPosition)
	{
	}
	
	/// <summary>
	/// Stopped sources stop reporting isPlaying, so the following RemoveUnusedSounds call destroys
	/// every one of them in the same call.
	/// </summary>
	void StopAllSounds()
	{
		foreach (GameObject gameObject in SoundModel.Instance.ActiveAudioSources)
		{
			if (gameObject != null)
			{
				AudioSource audioSource = gameObject.GetComponent<AudioSource>();
				
				if (audioSource != null)
				{
					if (audioSource.isPlaying)
					{
						audioSource.Stop();
					}
				}
			}
		}
		
		RemoveUnusedSounds ();
	}

	
	#region SoundParsingMethods
	/// <summary>
	/// The status must be parsed before the music, because ParseMusic returns early while sound is
	/// stopped.
	/// </summary>
	public void ParseSoundConfig(CommandData data)
	{				
		_soundConfig = data;
		
		ParseStatus(data.GetInt("Status"));
		
		CommandData musicPacksData = data.GetCommandData("MusicPacks");
		ParseMusic(musicPacksData);
	}
	
	/// <summary>
	/// 0 disables sound. Any other value enables it.
	/// </summary>
	public void ParseStatus(int status)
	{
		if (status == 0)
		{
			DebugLog ("Sound disabled", LogType.Log);
			_soundConfigStopped = true;	
		}
		else
		{
			_soundConfigStopped = false;
		}
	}
	
	void RequestMusicForScene(string currentScene)
	{
	}
	
	/// <summary>
	/// Replaces the whole pack dictionary, so packs from an earlier config do not survive. Each key
	/// under MusicPacks names a scene or environment.
	/// </summary>
	public void ParseMusic(CommandData data)
	{
		if (_soundConfigStopped)
			return;
		
		SoundModel.Instance.MusicPacksDic = new Dictionary<string, SoundModel.MusicPackInfo> ();
		_musicRequestsList = new List<string> ();
		
		foreach (string sceneNameForMusic in data.GetKeys())
		{
			CommandData currentSceneData = data.GetCommandData(sceneNameForMusic);
			
			string bundeleUrl = currentSceneData.GetString("URL");
			ArrayList tracks = currentSceneData.GetArray("Music_tracks");

			ParseMusicForScene(sceneNameForMusic, bundeleUrl, tracks);
		}
	}
	
	/// <summary>
	/// Each element of tracks is cast to CommandData, so an element of another type throws.
	/// Dictionary.Add throws if the scene name is already present.
	/// </summary>
	void ParseMusicForScene(string sceneName, string bundeleUrl, ArrayList tracks)
	{
		List<string> audioClipNames = new List<string>();
		foreach (CommandData trackData in tracks)
		{
			string name = trackData.GetString("Name");
			audioClipNames.Add (name);
		}
		
		SoundModel.MusicPackInfo musicPackInfo = new SoundModel.MusicPackInfo (sceneName, audioClipNames, bundeleUrl);
		SoundModel.Instance.MusicPacksDic.Add (sceneName, musicPackInfo);
	}
	
	IEnumerator LoadBundleForScene(string sceneName)
	{
		yield break;
	}
	
	IEnumerator GetMusicClipsForScene(string sceneName, ArrayList tracks)
	{
		yield break;
	}
	
	public void ParseSound(CommandData data)
	{
		if (_soundConfigStopped)
			return;
	}
	#endregion
	#region IObserver implementation
	/// <summary>
	/// Called whenever SoundModel changes SoundVolume or MusicVolume. Only the music volume is
	/// reapplied here, because each one-shot sound takes its volume when it is created.
	/// </summary>
	public void UpdateData (IObservable data)
	{
		UpdateMusicParams ();
	}
	#endregion
	
	#region Debug_Methods
	void DebugLog(string message)
	{
		DebugLog (message, LogType.Log);
	}
	
	void DebugLog(string message, LogType logType)
	{
	}
	#endregion
	
	
	/// <summary>
	/// These are ordinary C# events. Calling this twice for one source subscribes every handler
	/// twice, so each event plays its sound twice.
	/// </summary>
	public void SetBattleSoundSource(IBattleSoundSource battleSoundsSource)
	{
		battleSoundsSource.OnShellShoot += OnShellShoot;
		battleSoundsSource.OnShipDestroyed +=PlayShipExploded;
		battleSoundsSource.OnShipHPDamaged +=PlayHPDamage;
		battleSoundsSource.OnShipShieldDamaged +=PlayShieldDamage;
		battleSoundsSource.OnRespawn +=PlayRespawn;
		battleSoundsSource.OnJoin += PlayShipJoined;
		battleSoundsSource.OnSurprizePicked+=PlaySurprizePicked;
		battleSoundsSource.OnBlackHoleCreated +=PlayblackHole;
		battleSoundsSource.OnConstructionCreated +=HandleOnConstructionCreated;
		battleSoundsSource.OnStarbasePortalCreated +=HandleOnStarbasePortalCreated;
		battleSoundsSource.OnBlackHoleActive +=HandleOnBlackHoleActive;
		battleSoundsSource.OnStarbasePortalActive +=HandleOnStarbasePortalActive;
	}
	
	
	/// <summary>
	/// Must be given the same instance passed to SetBattleSoundSource, or the handlers stay
	/// subscribed.
	/// </summary>
	public void RemoveBattleSoundSource (IBattleSoundSource battleSoundsSource)
	{
		if (battleSoundsSource == null)
		{
			return;
		}
		
		battleSoundsSource.OnShellShoot -= OnShellShoot;
		battleSoundsSource.OnShipDestroyed -=PlayShipExploded;
		battleSoundsSource.OnShipHPDamaged -=PlayHPDamage;
		battleSoundsSource.OnShipShieldDamaged -=PlayShieldDamage;
		battleSoundsSource.OnRespawn -=PlayRespawn;
		battleSoundsSource.OnJoin -= PlayShipJoined;
		battleSoundsSource.OnSurprizePicked-=PlaySurprizePicked;
		battleSoundsSource.OnBlackHoleCreated -=PlayblackHole;
		battleSoundsSource.OnConstructionCreated -=HandleOnConstructionCreated;
		battleSoundsSource.OnStarbasePortalCreated -=HandleOnStarbasePortalCreated;
		battleSoundsSource.OnBlackHoleActive -=HandleOnBlackHoleActive;
		battleSoundsSource.OnStarbasePortalActive -=HandleOnStarbasePortalActive;
	}
	
	public void SetBaseSoundSource(IBaseSoundSource baseSoundsSource)
	{
		baseSoundsSource.OnStartConveyor +=OnStartConveor;
		baseSoundsSource.OnBuildingDestoyed+=HandleOnDestroy;
		baseSoundsSource.OnBuildingFinished +=PlayOnBuildingFinished;
		baseSoundsSource.OnFinishConveyor +=HandleOnFinishConveyor;
	}
	
	public void RemoveBaseSoundSource (IBaseSoundSource baseSoundsSource)
	{
		baseSoundsSource.OnStartConveyor -=OnStartConveor;
		baseSoundsSource.OnBuildingDestoyed-=HandleOnDestroy;
		baseSoundsSource.OnBuildingFinished -=PlayOnBuildingFinished;
	}
	
	public void SetQuestsSoundSource (IQuestsSoundSource questsSoundsSource)
	{
		questsSoundsSource.OnNewQuestReceived +=PlayNewQuestReceived;
	}
	
	public void RemoveQuestsSoundSource (IQuestsSoundSource questsSoundsSource)
	{
		questsSoundsSource.OnNewQuestReceived -=PlayNewQuestReceived;
	}
	
	public void SetScienceSoundSource (IScienceSoundSource scienceSoundsSource)
	{
		scienceSoundsSource.OnScienceStarted +=PlayScienceStarted;
		scienceSoundsSource.OnScienceFinished +=PlayScienceFinished;
	}
	
	public void RemoveScienceSoundSource (IScienceSoundSource scienceSoundsSource)
	{
		scienceSoundsSource.OnScienceStarted -=PlayScienceStarted;
		scienceSoundsSource.OnScienceFinished -=PlayScienceFinished;
	}
	
	public void SetAdvisorNotificationSoundSource (IAdvisorNotificationSoundSource soundsSource)
	{
		soundsSource.OnInviteToBattleSound +=HandleOnInviteToBattleSound;
		soundsSource.OnTutorialTipSound +=HandleOnTutorialTipSound;
		soundsSource.OnMailReadSound +=HandleOnMailReadSound;
	}
	
	public void RemoveAdvisorNotificationSoundSource (IAdvisorNotificationSoundSource soundsSource)
	{
		soundsSource.OnInviteToBattleSound -=HandleOnInviteToBattleSound;
		soundsSource.OnTutorialTipSound -=HandleOnTutorialTipSound;
		soundsSource.OnMailReadSound -=HandleOnMailReadSound;
	}
	public void SetBattleResultSoundSource (IBattleResultSoundSource soundSource)
	{
	}
	
	public void RemoveBattleResultSoundSource (IBattleResultSoundSource soundSource)
	{
	}
	
	public void SetIncomingAtackSoundSource (IIncomingAtackSoundSource soundSource)
	{
		soundSource.OnNewIncomingAtackReceived +=HandleOnNewIncomingAtackReceived;
	}
	
	public void RemoveIncomingAtackSoundSource (IIncomingAtackSoundSource soundSource)
	{
		soundSource.OnNewIncomingAtackReceived -=HandleOnNewIncomingAtackReceived;
	}
	
	/// <summary>
	/// These event sounds play at the controller's own position rather than at a point in the
	/// world.
	/// </summary>
	public void CreateMissionSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.createMission);
	}
	
	public void FinishFactoryConveyorSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_finish);
	}
	public void GeneralLevelUpSound()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_levelup);
	}
	
	void HandleOnStarbasePortalActive ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.starbase_portal);
	}
	
	void HandleOnBlackHoleActive()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.black_hole_open);
	}
	
	void HandleOnMailReadSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnInviteToBattleSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnTutorialTipSound ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_council);
	}
	
	void HandleOnStarbasePortalCreated ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.starbase_portal);
	}
	
	void HandleOnConstructionCreated()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.construction_open);
	}
	
	void HandleOnNewIncomingAtackReceived ()
	{
		Debug.Log ("HandleOnNewIncomingAtackReceived");
		PlayGameSound(transform.position, SoundModel.SoundTypes.incomingAtack);
	}
	
	public void OnNewMail()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.new_mail);
	}
	
	public void OnBattleResultDefeat()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_battle_fail);
	}
	
	public void OnBattleResultWin()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.popup_battle_win);
	}
	
	/// <summary>
	/// Only the five listed shell types have a sound. Any other EntityType plays nothing.
	/// </summary>
	void OnShellShoot(EntityType shell)
	{
		if (shell == EntityType.Shield)
		{
			PlayShieldRestored();
		}
		else if (shell == EntityType.Move)
		{
			PlayShipMoved();
		}
		else if (shell == EntityType.Bazooka)
		{
			PlayBazookaShot();
		}
		else if (shell == EntityType.WormLaser)
		{
			PlayWormLaserShot();
		}
		else if (shell == EntityType.MomentalLaser)
		{
			PlayMomentlLaser();
		}
	}

	void PlayblackHole ()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_black_hole);
	}

	void PlayShieldRestored()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_shield_respawn);
	}
	
	void PlayShipMoved()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_move);
	}
	
	void PlayBazookaShot()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_rocket);
	}
	
	void PlayWormLaserShot()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_worm);
	}
	
	void PlayMomentlLaser()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.shot_momental_lazer);
	}

	/// <summary>
	/// Drones use a separate explosion sound from other ships.
	/// </summary>
	void PlayShipExploded(ShipType type)
	{
		if (ShipBase.IsDrone (type)) {
			PlayGameSound(transform.position, SoundModel.SoundTypes.dron_explosion);
		} else {
			PlayGameSound(transform.position, SoundModel.SoundTypes.ship_explosion);
		}		
	}
	
	void PlayShieldDamage()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_hit_shield);
	}
	
	void PlayHPDamage()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_hit);
	}
	
	void PlayRespawn()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_respawn);
	}
	
	void PlayShipJoined()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_respawn);
	}
	
	void PlaySurprizePicked()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.ship_take_bonus);
	}
	
	void PlayScienceFinished()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.science_finish);
	}
	
	void PlayScienceStarted()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.science_start);
	}
	
	void PlayNewQuestReceived(long questId)
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.message_new_quest);
	}
	
	void PlayOnBuildingFinished()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_finish);
	}
	
	void HandleOnDestroy()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_destroy);
	}
	
	public void OnStartBuilding()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.building_start);
	}
	
	void OnStartConveor()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_start);
	}
	
	void HandleOnFinishConveyor()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.conveyer_finish);
	}
	
	public void OnPanelOpen()
	{
		PlayGameSound(transform.position, SoundModel.SoundTypes.panel_open);
	}
}
