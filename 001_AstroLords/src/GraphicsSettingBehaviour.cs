/*
 * Drives the settings popup: each time it is enabled it fills its checkboxes, sliders, quality
 * list and resolution list from stored values (PlayerPrefs directly, through SettingsController,
 * or from SoundModel). Apply writes the widget states back and then passes quality and resolution
 * to SettingsController.SetQuality. OnLogin builds the static quality-name array, and it must
 * exist before the popup is enabled, because Init and FindQualityIndexByName read it without a
 * null check. The quality list keeps the chosen display name in _qualitySettings, which is turned
 * back into an index by its position in that array. Several static properties each wrap one
 * PlayerPrefs key holding bool.ToString() or a float, and each has its own default when the key is
 * missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class GraphicsSettingBehaviour : MonoBehaviour
{
    public const float DefaultSoundVolume = 0.3f;
    public const float DefaultMusicVolume = 0.3f;

    [SerializeField]
    private UICheckbox _fullScreen;
    [SerializeField]
    private UICheckbox _alternativeInterfaceInFight;
    [SerializeField]
    private UICheckbox _trajectoryInFight;
    [SerializeField]
    private UICheckbox _advancedEffects;
    [SerializeField]
    private UICheckbox _visualizationModes;
    [SerializeField]
    private UICheckbox _showExplorationNotifications;
    [SerializeField]
    private UICheckbox _windowsAnimation;
    [SerializeField]
    private UICheckbox _battleMessages;
    [SerializeField]
    private UICheckbox _battleResetWeapons;
    [SerializeField]
    private UICheckbox _moveScreenArrowBorder;
    [SerializeField]
    private UICheckbox _chatHideOtherLangs;
    [SerializeField]
    private UICheckbox _fps;
    [SerializeField]
    private PopupListWithIcons _qualityList;

    [SerializeField]
    private UIPopupList _resolutionPopUpList;
    [SerializeField]
    private UISlider _soundSlider;
    [SerializeField]
    private UISlider _musicSlider;
    [SerializeField]
    private UIEventListener _privacyButton;
    [SerializeField]
    private UIEventListener _supportButton;
    [SerializeField]
    private UIEventListener _moreGamesButton;
    [SerializeField]
    private GameObject _wikiParent;
    [SerializeField]
    private UILabel _aboutCreatorsLabel;

    /// <summary>
    /// Maps the "WxH" text shown in the resolution list back to a Resolution. Init rebuilds it from
    /// Screen.resolutions.
    /// </summary>
    private Dictionary<string, Resolution> _resolutions = new Dictionary<string, Resolution>();

    /// <summary>
    /// Holds the display name of the chosen quality entry, not an index. FindQualityIndexByName
    /// converts it.
    /// </summary>
    private string _qualitySettings;
    /// <summary>
    /// Only width and height are read later, in Apply and OnResolutionChange.
    /// </summary>
    private Resolution _selectedResolution;
    /// <summary>
    /// Set once the URL buttons have click handlers. This stops a re-enabled popup from stacking
    /// extra handlers, which would open a page once per handler.
    /// </summary>
    private bool _buttonsSubscribed;

    [SerializeField]
    private GameObject LegalLine;
    [SerializeField]
    private GameObject GraphicsGroup;

    public static void Show()
    {
        PopUpController.Instance.showPopUp("Base/SettingsPopup");
    }

    /// <summary>
    /// Refresh rate is left out, so 1920x1080 at 60 Hz and at 144 Hz both give "1920x1080". Init
    /// relies on this to drop duplicates.
    /// </summary>
    private static string GetResolutionString(Resolution res)
    {
        return string.Format("{0}x{1}", res.width, res.height);
    }

    /// <summary>
    /// Null until OnLogin runs. Positions in this array are used directly as quality level indices.
    /// </summary>
    private static string[] _qualityLevels = null;

    /// <summary>
    /// Linear search by exact string. An unknown or null name falls back to index 0.
    /// </summary>
    public static int FindQualityIndexByName(string name)
    {
        for (int i = 0; i < _qualityLevels.Length; ++i)
        {
            if (_qualityLevels[i].Equals(name))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds the localized names: two on mobile, four otherwise. It has to run after
    /// localization is available and before the popup opens.
    /// </summary>
    public static void OnLogin()
    {
		if (AppGlobalVariables.IsMobile)
        {
            _qualityLevels = new string[]
            { 
                AstroLordsLocalization.getValue("MOBILE_QUALITY_SIMPLE"), 
                AstroLordsLocalization.getValue("MOBILE_QUALITY_LEVEL1")
            };
        }
        else
        {
            _qualityLevels = new string[]
            { 
                AstroLordsLocalization.getValue("QUALITY_SIMPLE"), 
                AstroLordsLocalization.getValue("QUALITY_LEVEL1"), 
                AstroLordsLocalization.getValue("QUALITY_GOOD"),
                AstroLordsLocalization.getValue("QUALITY_ULTRA") 
            };
        }
    }

    /// <summary>
    /// Runs on every enable. Apart from the one-time button subscription, it re-reads every value,
    /// so unapplied changes from an earlier opening are discarded.
    /// </summary>
    private void Init()
    {
        if (_aboutCreatorsLabel != null)
            _aboutCreatorsLabel.text = (AstroLordsLocalization.getValue("SETTINGS_CREATORS").Replace("{VERSION}", AppGlobalVariables.VersionNumber));
        Resolution[] resolutions = Screen.resolutions;
		
        var qualityArr = new List<string>();
        // The same names go into two collections because SetItems takes display texts and item
        // objects separately. SelectedItem later returns one of these strings, which
        // OnSelectionChange casts back.
        var items = new System.Collections.ArrayList();
        foreach (var q in _qualityLevels)
        {
            qualityArr.Add(q);
            items.Add(q);
        }

        // Preselects the entry at the current Unity quality level, which relies on list position
        // equalling level index.
        _qualityList.SetItems(null, null, texts: qualityArr, secondaryTexts:null, selected: QualitySettings.GetQualityLevel(), items: items);
        // Copies the preselected name into _qualitySettings at once, so Apply works even if the
        // user never touches the list.
        OnSelectionChange();
        // Hides the list when the device allows only one level or a web DLC download is running.
        // The preselected value still feeds Apply.
        _qualityList.gameObject.SetActive(QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() > 1 && !CachingDLCView.IsDownloadingWebDLC);

        if (_resolutionPopUpList!=null)
        {
            // Both the list and the dictionary are cleared first, because Init runs on every
            // enable.
            _resolutionPopUpList.items.Clear();
            _resolutions.Clear();
		    for (int i = 0; i < resolutions.Length; ++i)
		    {
			    string strRes = GetResolutionString(resolutions[i]);
			    // Keeps only the first Resolution for each size string and skips later
			    // refresh-rate variants of the same size.
			    if (_resolutions.ContainsKey(strRes))
			        continue;
			    _resolutions.Add(strRes, resolutions[i]);
			    _resolutionPopUpList.items.Add(strRes);
		    }
        }

        _soundSlider.sliderValue = SoundModel.Instance.SoundVolume;
        _musicSlider.sliderValue = SoundModel.Instance.MusicVolume;

        if (_advancedEffects != null)
            _advancedEffects.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects);

        if (_alternativeInterfaceInFight != null)
            _alternativeInterfaceInFight.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface);

        if (_trajectoryInFight != null)
            _trajectoryInFight.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.TrajectoryInFight);

        // A checked box means other-language messages are not muted. Apply inverts it back.
        _chatHideOtherLangs.isChecked = !ChatModel.IsOtherLangsMessagesMuted;

        if (_fps != null)
            _fps.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.ShowFPS);

        if (_moveScreenArrowBorder != null)
            _moveScreenArrowBorder.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.MoveScreenArrowBorders);

        _battleMessages.isChecked = BattleMessagesOn;
        _battleResetWeapons.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.BattleResetWeaponAfterShot);

        // When the config mode is "normal", UpdateVisualizationMode yields "normal" whether or not
        // the box is ticked, so the box is hidden.
        _visualizationModes.gameObject.SetActive(ConfigMaster.Instance.VisualizationMode != "normal");
        _visualizationModes.isChecked = VisualizationModesEnabled;

        _showExplorationNotifications.isChecked = ExplorationNotificationsEnabled;

        if (_windowsAnimation != null)
            _windowsAnimation.isChecked = WindowsAnimationEnabled;

        // Only the privacy button is null-checked, but SubscribeButtons and the lines below also
        // use the support and more-games buttons. All three therefore have to be assigned
        // together.
        if (_privacyButton != null && !_buttonsSubscribed)
        {
            _buttonsSubscribed = true;
            SubscribeButtons();

            // Each button is shown only when the current portal config has a non-empty URL for it.
            _moreGamesButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().ForumURL));
            _moreGamesButton.onClick += delegate (GameObject go)
            {
                URLTools.OpenURL(ConfigGamePortals.GetCurr().ForumURL, AstroLordsLocalization.getValue("FORUM_TITLE"));
            };
        }
    }

    private void SubscribeButtons()
    {
        _privacyButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().PrivacyPolicyURL));
        _privacyButton.onClick += delegate(GameObject go)
        {
            URLTools.OpenURL(ConfigGamePortals.GetCurr().PrivacyPolicyURL, AstroLordsLocalization.getValue("PRIVACY_TITLE"));
        };

        _supportButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().SupportURL));
        _supportButton.onClick += delegate (GameObject go)
        {
            URLTools.OpenURL(ConfigGamePortals.GetCurr().SupportURL, AstroLordsLocalization.getValue("SUPPORT_TITLE"));
        };
    }

    /// <summary>
    /// Init must come before the resolution code below, because Init clears the resolution list and
    /// this code adds the current size to it.
    /// </summary>
    public void OnEnable()
    {
        Init();

        if (_fullScreen != null)
        {
            _fullScreen.isChecked = Screen.fullScreen;
        }
        // Starts from the actual window size rather than an entry from Screen.resolutions, so
        // Apply keeps the current size unless the user picks another.
        _selectedResolution = new Resolution();
        _selectedResolution.width = Screen.width;
        _selectedResolution.height = Screen.height;
        string strScreenResolution = GetResolutionString(_selectedResolution);

        if (_resolutionPopUpList!=null)
        {
            // A windowed size such as 1280x700 may not be among the hardware resolutions. It is
            // appended so the list can show it as selected, but it is not added to _resolutions.
            if (!_resolutionPopUpList.items.Contains(strScreenResolution))
            {
                _resolutionPopUpList.items.Add(strScreenResolution);
            }
            _resolutionPopUpList.selection = strScreenResolution;
        }

        _soundSlider.sliderValue = SoundModel.Instance.SoundVolume;
        _musicSlider.sliderValue = SoundModel.Instance.MusicVolume;

        if (_wikiParent != null)
        {
            _wikiParent.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().WikiURL));
        }
    }

    /// <summary>
    /// Defaults to true when the key is missing. Values are stored as bool.ToString(), so any other
    /// stored text reads as false.
    /// </summary>
    public static bool VisualizationModesEnabled
    {
        get
        {
            return !PlayerPrefs.HasKey("VisualizationModesEnabled") ||
                    PlayerPrefs.GetString("VisualizationModesEnabled") == true.ToString();
        }

        set
        {
            PlayerPrefs.SetString("VisualizationModesEnabled", value.ToString());
        }
    }

    public static bool ExplorationNotificationsEnabled
    {
        get
        {
            return !PlayerPrefs.HasKey("ExplorationNotificationsEnabled") ||
                    PlayerPrefs.GetString("ExplorationNotificationsEnabled") == true.ToString();
        }

        set
        {
            PlayerPrefs.SetString("ExplorationNotificationsEnabled", value.ToString());
        }
    }

    public static bool ShowAllPremiumServices { get { return _showAllPremiumServices; } set { _showAllPremiumServices = value; } }

    /// <summary>
    /// Unlike the properties above, a missing key reads as false, since it never equals the stored
    /// text of true.
    /// </summary>
    public static bool HotkeysShown
    {
        get
        {
            return PlayerPrefs.GetString("HotkeysShown") == true.ToString();
        }

        set
        {
            PlayerPrefs.SetString("HotkeysShown", value.ToString());
        }
    }

    public static bool WindowsAnimationEnabled
    {
        get
        {
            return !PlayerPrefs.HasKey("WindowsAnimationEnabled") ||
                    PlayerPrefs.GetString("WindowsAnimationEnabled") == true.ToString();
        }

        set
        {
            PlayerPrefs.SetString("WindowsAnimationEnabled", value.ToString());
        }
    }

    /// <summary>
    /// Defaults to false. Both slider handlers clear it whenever a volume is moved.
    /// </summary>
    public static bool Mute
    {
        get
        {
            return PlayerPrefs.HasKey("Mute") && PlayerPrefs.GetString("Mute") == true.ToString();
        }
        set
        {
            PlayerPrefs.SetString("Mute", value.ToString());
        }
    }

    public static bool BattleMessagesOn
    {
        get
        {
            return PlayerPrefs.GetString("BattleMessages") == true.ToString();
        }
        set
        {
            PlayerPrefs.SetString("BattleMessages", value.ToString());
        }
    }

    /// <summary>
    /// Returns DefaultSoundVolume (0.3) until Apply has stored a value once.
    /// </summary>
    public static float SoundVolume
    {
        get
        {
            return PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : DefaultSoundVolume;
        }
        set
        {
            PlayerPrefs.SetFloat("SoundVolume", value);
        }
    }

    public static float MusicVolume
    {
        get
        {
            return PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : DefaultMusicVolume;
        }
        set
        {
            PlayerPrefs.SetFloat("MusicVolume", value);
        }
    }

    /// <summary>
    /// Reads VisualizationModesEnabled, so Apply calls it only after saving that flag.
    /// </summary>
    public static void UpdateVisualizationMode()
    {
        VisualizationModeDependant.VisualizationMode = VisualizationModesEnabled ? ConfigMaster.Instance.VisualizationMode : "normal";
    }

    /// <summary>
    /// When DLC is used and the chosen level maps to a different resource quality index, the user
    /// must confirm first. Declining leaves every setting unapplied, including the checkboxes.
    /// </summary>
    public void OnApplyClick()
    {
        if (AppGlobalVariables.UseDLC && SettingsController.ApplyingQualityLevelChangesResourceQuality(FindQualityIndexByName(_qualitySettings)))
        {
            ConfirmationPopup.Show(
                delegate(bool confirmed)
                {
                    if (confirmed)
                    {
                        Apply();
                    }
                },
                AstroLordsLocalization.getValue("REDOWNLOADING_ASSETBUNDLES_CONFIRMATION_QUESTION")
            );
        }
        else 
        {
            Apply();
        }
    }

    /// <summary>
    /// Writes all widget states, closes the popup, and applies quality and resolution last, since
    /// SetQuality may unload resources and reload the scene.
    /// </summary>
    public void Apply()
    {
        if (_advancedEffects != null)
            SettingsController.SetSetting(SettingsController.SettingsEnum.AdvancedEffects, _advancedEffects.isChecked);

        if (_alternativeInterfaceInFight != null)
            SettingsController.SetSetting(SettingsController.SettingsEnum.AlternativeFightInterface, _alternativeInterfaceInFight.isChecked);

        if (_trajectoryInFight != null)
            SettingsController.SetSetting(SettingsController.SettingsEnum.TrajectoryInFight, _trajectoryInFight.isChecked);

        if (_moveScreenArrowBorder != null)
            SettingsController.SetSetting(SettingsController.SettingsEnum.MoveScreenArrowBorders, _moveScreenArrowBorder.isChecked);

        // Inverted: a ticked box means other languages are not muted.
        ChatController.SetOtherLangsMuted(!_chatHideOtherLangs.isChecked);

        if (_fps != null)
            SettingsController.SetSetting(SettingsController.SettingsEnum.ShowFPS, _fps.isChecked);

        BattleMessagesOn = _battleMessages.isChecked;
        SettingsController.SetSetting(SettingsController.SettingsEnum.BattleResetWeaponAfterShot, _battleResetWeapons.isChecked);

        VisualizationModesEnabled = _visualizationModes.isChecked;
        ExplorationNotificationsEnabled = _showExplorationNotifications.isChecked;

        if (_windowsAnimation != null)
            WindowsAnimationEnabled = _windowsAnimation.isChecked;
        
        UpdateVisualizationMode();

        // Assigned before SetQuality, which then receives Screen.fullScreen as the wanted mode.
        if (_fullScreen != null)
            Screen.fullScreen = _fullScreen.isChecked;
        // The slider handlers already changed SoundModel live. Only here are the values saved to
        // PlayerPrefs.
        MusicVolume = _musicSlider.sliderValue;
        SoundVolume = _soundSlider.sliderValue;
        PopUpController.Instance.closePopup();
        SettingsController.SetQuality(FindQualityIndexByName(_qualitySettings), _selectedResolution.width, _selectedResolution.height, Screen.fullScreen);
    }

    public void OnWikiClicked()
    {
        ControlPanel.OnWikiClicked(null);
    }

    public void OnSelectionChange()
    {
        // Stores the display name. The cast relies on the list items being the strings added in
        // Init.
        _qualitySettings = (string)_qualityList.SelectedItem;
    }

    /// <summary>
    /// Ignores the current size and any text not found in _resolutions, such as the window size
    /// appended in OnEnable. In those cases _selectedResolution stays unchanged.
    /// </summary>
    public void OnResolutionChange(string selection)
    {
        string currentScreenResoltion = GetResolutionString(_selectedResolution);
        if (currentScreenResoltion.Equals(selection) || !_resolutions.ContainsKey(selection))
        {
            return;
        }
        _selectedResolution = _resolutions[selection];
    }

    private static bool _showAllPremiumServices = false;

    /// <summary>
    /// Moving either slider unmutes and changes the live volume at once, even if Apply is never
    /// pressed.
    /// </summary>
    public void OnSoundSliderChange(float value)
    {
        Mute = false;
        SoundModel.Instance.SoundVolume = value;
    }

    public void OnMusicSliderChange(float value)
    {
        Mute = false;
        SoundModel.Instance.MusicVolume = value;
    }

    public void OnSyncClick()
    {
        SyncCommand.SendUpdateEverything();
        WaitingTimerPopup.Show();
    }

    public void OnSelfRepairClick()
    {
        SelfRepairView.Show(null, null);
    }
}
