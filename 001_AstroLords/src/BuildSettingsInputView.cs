/*
 * Shows a developer-only panel for viewing and editing build settings at runtime. The panel stays
 * hidden unless the serialized settings asset enables it. One button toggles between showing the
 * current settings as editable text and applying that text. Preset buttons send fixed parameter
 * strings down the same apply path, which merges them onto the login-scene build settings, calls
 * BaseModel.LogOut, stores the result as the runtime-entered settings, re-runs Init and resets
 * ConfigMaster.
 */
using UnityEngine;

public class BuildSettingsInputView : MonoBehaviour {
    [SerializeField] private DevelopmentSettings _settings;
    [SerializeField] private GameObject _showSettingsButtonParent;
    [SerializeField] private UILabel _buttonLabel;
    [SerializeField] private GameObject _settingsParent;
    [SerializeField] private UILabel _settingsText;
    [SerializeField] private UILabel _settingsTextMobile;
    [SerializeField] private Input2 _input;
    [SerializeField] private UILabel _currServer;
    /// <summary>
    /// True while the edit panel is open. Every click of the toggle button flips it, so clicks
    /// alternate between opening the panel and applying its text.
    /// </summary>
    private bool _inputShown = false;

    private UILabel SettingsText
    {
        get { return _settingsText; }
    }

    void Start() {
        // When the flag is off, the whole button group is hidden and the server label is left as
        // it was.
        if (!_settings.ShowChangeBuildSettingsGUI) {
            _showSettingsButtonParent.SetActive(false);
            return;
        }

        _showSettingsButtonParent.SetActive(true);
        _currServer.text = DevelopmentSettings.Instance.Server.ToString();
    }

    /// <summary>
    /// The first click fills the label with the current login-scene settings in readable form and
    /// relabels the button "Apply". The next click closes the panel and applies whatever text the
    /// label then holds.
    /// </summary>
    public void OnShowApplyButtonClicked() {
        _inputShown = !_inputShown;

        _buttonLabel.text = _inputShown ? "Apply" : "Build settings";
        _settingsParent.gameObject.SetActive(_inputShown);

        if (_inputShown) {
            SettingsText.text = DevelopmentSettings.Instance._buildSettingsFromLoginScene.ToReadableString();
        } else {
            // FinishInput runs before SettingsText.text is read, so the text applied is the
            // label's content after input has been finished.
            _input.FinishInput();
            ApplyBuildSettingsString(SettingsText.text);
        }
    }

    /// <summary>
    /// Converts the text with GetParamsStringFromReadableString and layers the result onto the
    /// login-scene settings, tagged with a source description. The merged object is stored in the
    /// static BuildSettingsEnteredInRuntime before Init and ConfigMaster.Reset are called.
    /// </summary>
    void ApplyBuildSettingsString(string paramsString) {
        DevelopmentSettings.Instance._buildSettingsFromLoginScene.ApplyOnTop(DevelopmentSettings.BuildSettings.GetParamsStringFromReadableString(paramsString), "Build parameters entered in runtime");
        Assets.Scripts.Base.Logic.BaseModel.LogOut(true, true, false, null);
        DevelopmentSettings.BuildSettingsEnteredInRuntime = DevelopmentSettings.Instance._buildSettingsFromLoginScene;

        if (DevelopmentSettings.Instance != null) {
            DevelopmentSettings.Instance.Init();
        }
        ConfigMaster.Reset();
    }

    /// <summary>
    /// Each preset passes a fixed '&amp;'-joined key=value string straight to
    /// ApplyBuildSettingsString. It bypasses the edit panel and leaves _inputShown and the button
    /// label unchanged.
    /// </summary>
    public void OnProd101Click() {
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=101web");
    }

    public void OnQa100Click() {
        ApplyBuildSettingsString("Server=Qa&VersionForMasterConfig=100");
    }

    public void OnStageStageClick() {
        ApplyBuildSettingsString("Server=Stage&VersionForMasterConfig=stage");
    }

    public void OnStageExt100Click() {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test");
    }

    public void OnAutodeployClick() {
        ApplyBuildSettingsString("Server=Autodeploy&VersionForMasterConfig=100");
    }

    /// <summary>
    /// The two Prod presets differ in VersionForMasterConfig and in the TutorialEnabled value.
    /// </summary>
    public void OnProdNoTut() {
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=astrolordsru&TutorialEnabled=False");
    }

    public void OnProdTutorial() {
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnAutodeployTutorial() {
        ApplyBuildSettingsString("Server=Autodeploy&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnSextTutorial() {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnSextNoTutorial() {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test&TutorialEnabled=False");
    }
}
