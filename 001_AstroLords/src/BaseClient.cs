/*
 * Drives input and server responses for the player's base scene as a scene-wide singleton. Start
 * sends the player back to login when there is no connection. Otherwise it subscribes to dialog,
 * tap and network events, shows the base, and registers the base sound source; OnDestroy removes
 * those same handlers and the sound source. Each frame, Update follows the left mouse button: it
 * highlights the nearest building under the cursor and opens that building's popup when a press is
 * released without moving. Static helpers send asteroid type and name changes to the server and
 * handle the replies. A static list tracks objects kept across scenes so they can all be destroyed
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Client;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Enemy.View.Markers;
using AstroLords.Services;
using FingerGestures_Demos.Scripts;

[System.Obsolete]
public class BaseClient : MonoSingleton<BaseClient>
{
    [SerializeField]
    private UIConstructionWindow _dialogPlaceBuilding;

    [SerializeField]
    private ErrorDialog _errorDialog;

    /// <summary>
    /// The building that currently has its highlight on. It is switched off before another building
    /// is highlighted, and whenever the mouse button is up.
    /// </summary>
    private Building _highlightedBuilding;

    /// <summary>
    /// Static, so the flag keeps its value across scene reloads and new instances of this
    /// singleton.
    /// </summary>
    private static bool _tritiumConverterResponseInited = false;

    /// <summary>
    /// Set by OnReloadConfigurationEvent when the configuration changes while a battle is running.
    /// </summary>
    public static bool ShouldLogoutAfterBattle;

    private Camera _guiCamera;
    /// <summary>
    /// These three fields track a press across frames: the button state last frame, whether the
    /// cursor has stayed put since the press began, and where the press started.
    /// </summary>
    private bool prevMouseDown;
    private bool pressWithoutMove;
    private Vector3 mouseDownCursorPos;
    private System.Action<bool> _onAsteroidNameChanged;

    public static event System.Action OnStartConveyourSound;
    public static event System.Action<long> OnBuildingClicked;
    public static event System.Action OnAsteroidNameChangedSuccessfully;
    public static event System.Action OnAsteroidNameChangedWithError;

    private static List<GameObject> _dontDestroyOnLoadObjects = new List<GameObject>();

    private void CheckCameraRotation()
    {
    }

    void Start()
    {
        // Returning here skips every subscription below. OnDestroy still removes the same
        // handlers, and removing a handler that was never added is a no-op for delegates.
        if (!NetworkClient.Instance.IsConnected)
        {
            Scene.LoadScene("login", false, false, null);
            return;
        }

        Dialog.AllDialogsClosed += Dialog_AllDialogsClosed;
        Dialog.DialogShown += Dialog_DialogShown;

        FingerGestures.OnTap += OnTap;
        
        if (!AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
            BaseModel.SubscribeToLoadBaseData();
        
        NetworkCommandsProcessor.Instance.OnLoadBaseData += OnLoadBaseData;
        NetworkCommandsProcessor.Instance.OnDestroyResponse += OnDestroyResponse;
        NetworkCommandsProcessor.Instance.OnSalvageResponse += OnSalvageResponse;
        NetworkCommandsProcessor.Instance.OnPlayerBaseError += OnError;
        NetworkCommandsProcessor.Instance.OnPauseResumeBuildingResponse += OnPauseResumeBuildingResponse;

        // Produce responses and conveyor pause/resume responses share one handler, so both show
        // the same alerts and the same conveyor sound.
        NetworkCommandsProcessor.Instance.OnProduceResponse += OnProducePauseResumeResponse;
        NetworkCommandsProcessor.Instance.OnPauseResumeConveyor += OnProducePauseResumeResponse;
        

        if (_tritiumConverterResponseInited == false)
        {
            _tritiumConverterResponseInited = true;
        }
        // Server-ready data left by the login flow is used once and then set to null. Later loads
        // of this scene go to the else branch and re-show the current base.
        if (LoginClient.ServerReadyData != null
            && !BaseModel.LoggedIn)
        {
            BaseModel.OnRerverReadyReceived(LoginClient.ServerReadyData);
            LoginClient.ServerReadyData = null;
        }
        else
        {
            BaseView2.SetShownBase(BaseView2.ShownBaseId);
        }

        SoundController.Instance.SetBaseSoundSource(BaseModel.ShownBaseModel);
    }
    void Update()
    {
        if (!CanHandleInput())
            return;

        // When the alien base is not shown, input is ignored until an asteroid instance exists and
        // it is not in building mode. This keeps clicks made while placing a building from opening
        // popups.
        if (!AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            if (HexBuilder.ShownAsteroidInstance == null ||
                HexBuilder.ShownAsteroidInstance.IsInBuildingMode)
                return;
        }
        UpdateOutlineOnMouseDown();

        BaseView2.UpdateAsteroidExpirationView();
    }

    protected override void OnDestroy()
    {
        // Clears the shown base's buildings before unsubscribing, while the scene objects still
        // exist.
        BaseModel.ShownBaseModel.ResetBuildings();

        Dialog.AllDialogsClosed -= Dialog_AllDialogsClosed;
        Dialog.DialogShown -= Dialog_DialogShown;

        FingerGestures.OnTap -= OnTap;

        NetworkCommandsProcessor.Instance.OnLoadBaseData -= OnLoadBaseData;
        NetworkCommandsProcessor.Instance.OnDestroyResponse -= OnDestroyResponse;
        NetworkCommandsProcessor.Instance.OnSalvageResponse -= OnSalvageResponse;
        NetworkCommandsProcessor.Instance.OnPlayerBaseError -= OnError;
        NetworkCommandsProcessor.Instance.OnPauseResumeBuildingResponse -= OnPauseResumeBuildingResponse;
        NetworkCommandsProcessor.Instance.OnProduceResponse -= OnProducePauseResumeResponse;

        NetworkCommandsProcessor.Instance.OnPauseResumeConveyor -= OnProducePauseResumeResponse;

        SoundController.Instance.RemoveBaseSoundSource(BaseModel.ShownBaseModel);

        base.OnDestroy();
    }

    void Dialog_DialogShown(object sender, System.EventArgs e)
    {
        CheckCameraRotation();
    }

    void Dialog_AllDialogsClosed(object sender, System.EventArgs e)
    {
        if (MainCamera.Instance != null)
        {
            CheckCameraRotation();
        }
    }

    /// <summary>
    /// Logs out straight away unless a battle has been entered. In that case it only raises
    /// ShouldLogoutAfterBattle.
    /// </summary>
    public static void OnReloadConfigurationEvent()
    {
        if (!BattleClient.BattleEntered)
        {
            BaseModel.LogOut(true,true,true);
        }
        else
        {
            UnityEngine.Debug.Log("Attention: config server was updated but we on the battle");
            ShouldLogoutAfterBattle = true;
        }
    }
    private void OnPauseResumeBuildingResponse(CommandData commandData)
    {
        // A successful reply needs no action. A failure shows the server's "error" string as a
        // localized alert key.
        if (commandData.GetBool("success"))
            return;
        UnityEngine.Debug.LogError("success == false, from server when trying Pause/Resume building.");
        PopUpController.Instance.showAlertWithMessageKey(commandData.GetString("error"));
        
    }
    private void OnProducePauseResumeResponse(CommandData inResponseData)
    {
        // The not-enough-deuterium code also triggers the playthrough alert. The generic failure
        // alert below still appears when success is false.
        if (NetworkCommandsProcessor.GetError(inResponseData) == AppGlobalConstants.ErrorCodes.NotEnoughDeuterium)
        {
            PlaythroughController.ShowPlayThroughAlertIfNeeded(NetworkCommandsProcessor.GetError(inResponseData));
        }
        if (!inResponseData.GetBool("success"))
        {
            PopUpController.Instance.showAlertWithMessageKey(inResponseData.GetString("error"));
            return;
        }
        if (OnStartConveyourSound != null)
        {
            OnStartConveyourSound();
        }
    }

    /// <summary>
    /// Nothing opens below the BUILDINGS access level. A building in any process other than NORMAL
    /// opens the upgrade view; otherwise the regular building popup opens.
    /// </summary>
    public static void ShowBuildingPopup(long id)
    {
        var building = BaseView2.ShownBase.GetBuildingById(id);

        if (BaseView2.ShownBase.AccessLevel < AstroLords.Domain.Missions.Result.ObtainedAccessLevel.BUILDINGS)
        {
            return;
        }

        if (building.CurrentProcessType != ProcessType.NORMAL)
        {
            UpgradeBuildingView.Show(id, BaseView2.ShownBaseId);
        }
        else
        {
            BuildingPopup.Show(id);
        }
    }

    public static void ShowStarbaseUpgradingPopup()
    {
        // This popup is only valid while the starbase is upgrading; any other state logs an error
        // and returns.
        if (BaseView2.ShownBase.Starbase.CurrentProcessType != ProcessType.UPGRADE)
        {
            UnityEngine.Debug.LogError("cant show starbase upgrading popup while its not upgrading");
            return;
        }
        PopUpController.Instance.showPopUp("Base/UpgradeStarbasePopUp");
    }

    public void ShowPlaceBuildingWindow()
    {
        UIConstructionWindow.Show();
    }

    private void OnLoadBaseData(CommandData data)
    {
        // The handler returns for partial updates, and for data whose username, upper-cased,
        // differs from the current player's name.
        if (data.ContainsKey("isPartial") && data.GetBool("isPartial") == true)
            return;

        string baseUserName = data.ContainsKey("username") ? data.GetString("username").ToUpper() : null;

        if (baseUserName != null && baseUserName != PlayerModel.CurrPlayer.Name)
            return;
    }

    private static void OnDestroyResponse(CommandData data)
    {
        BaseModel.ShownBaseModel.UpdateBaseDataFromServerCommand(data, ServerCommand.DestroyBuilding);
        BaseModel.SoundRemoveBuilding();
    }

    private static void OnSalvageResponse(CommandData data)
    {
        BaseModel.ShownBaseModel.UpdateBaseDataFromServerCommand(data, ServerCommand.SalvageBuilding);
    }

    private void OnError(CommandData data)
    {
        // The integer error code is cast to BaseLogic.ErrorType, and that enum's member name is
        // used as the localization key for the dialog text.
        var errorType = (BaseLogic.ErrorType)data.GetInt("error");
        _errorDialog.Text = Localization.instance.Get(errorType.ToString());

        print(string.Format("{0} - {1}", errorType, Localization.instance.Get(errorType.ToString())));

        _errorDialog.Show();
    }

    private void FindCamera()
    {
        // The GUI camera is found by object name once and then cached. The lookup expects an
        // object named "GUI Camera" with a Camera component.
        if (_guiCamera == null)
        {
            _guiCamera = GameObject.Find("GUI Camera").GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Returns true when a building is under the cursor, whether or not it was clicked. Returns
    /// false when a popup closed during this loop or when the GUI camera ray first hits the GUI
    /// layer, so clicks never pass through UI. The GUI test uses the mousePosition argument, while
    /// the building ray below uses AstroInput.mousePosition.
    /// </summary>
    public bool CheckBuildingClick(Vector2 mousePosition, bool clicked)
    {
        if (PopUpController.PopupsClosedInCurrLoop)
            return false;

        if (_guiCamera == null)
            FindCamera();

        Ray rayGui = _guiCamera.ScreenPointToRay(mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(rayGui, out hit, float.PositiveInfinity))
        {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("GUI"))
            {
                return false;
            }
        }

        Building building = null;
        float minDistance = 0;

        Ray ray = MainCamera.Instance.Camera.ScreenPointToRay(AstroInput.mousePosition);
        
        // Picks the nearest hit. For example, hits at distances 12 and 8 select the building at 8.
        // The building == null test makes sure the first hit is taken while minDistance is still
        // 0.
        foreach (Building b in BaseView2.ShownBaseAsteroidModel.Buildings)
        {
            if (!b.Raycast(ray, out hit))
            {
                continue;
            }
            if (building == null || hit.distance < minDistance)
            {
                minDistance = hit.distance;
                building = b;
            }
        }

        // Switches the old highlight off only when the building under the cursor has changed. This
        // avoids flicker while the cursor stays on the same building.
        if (building != _highlightedBuilding)
        {
            if (_highlightedBuilding != null)
            {
                _highlightedBuilding.Highlight(false);
                _highlightedBuilding = null;
            }
        }

        if (building != null)
        {
            _highlightedBuilding = building;
            building.Highlight(true);
            // A click opens the building popup first and then raises OnBuildingClicked with the
            // same id.
            if (clicked)
            {
                ShowBuildingPopup(building.Id);

                if (OnBuildingClicked != null)
                {
                    OnBuildingClicked(building.Id);
                }
            }
            return true;
        }
        return false;
    }

    private void OnTap(Vector2 fingerPos, int tapCount)
    {
        if (!CanHandleInput())
            return;

        // Uses the same gates as Update, so a tap and a mouse release cannot open popups while a
        // dialog is open or building mode is on.
        if (null == HexBuilder.ShownAsteroidInstance || HexBuilder.ShownAsteroidInstance.IsInBuildingMode)
            return;

        CheckBuildingClick(fingerPos, true);        
    }

    private static bool CanHandleInput()
    {
        // Input is blocked while any dialog is open or the debug panel is active.
        return Dialog.DialogCount <= 0 && !DebugPanel.IsActive;
    }
    /// <summary>
    /// A press is a three-step cycle: press starts (record position), held (cancel if moved too
    /// far), released (click if never cancelled). The hover check at the end runs every frame, so
    /// highlights follow the cursor even with no button held.
    /// </summary>
    private void UpdateOutlineOnMouseDown()
    {
        bool isMouseButtonDown = AstroInput.GetMouseButton(0);
        Vector3 mousePos = AstroInput.mousePosition;
        if (isMouseButtonDown)
        {
            if (prevMouseDown)
            {
                if (pressWithoutMove)
                {
                    // Compares squared pixel distance against a threshold that scales with screen
                    // height. For example, at height 1080 the threshold is 1080 × 0.0002 = 0.216,
                    // so the press is cancelled once the cursor moves about half a pixel.
                    float mouseDownDMagn = (mouseDownCursorPos - mousePos).sqrMagnitude;
                    const float distanceOfMouseDown = 0.0002f;
                    float mouseDownDistance = Screen.height * distanceOfMouseDown;
                    if (mouseDownDMagn > mouseDownDistance)
                    {
                        pressWithoutMove = false;
                    }
                    else
                    {
                        UpdatePressWithoutMove();
                    }
                }
            }
            else
            {
                mouseDownCursorPos = mousePos;
                pressWithoutMove = true;
            }
        }
        else
        {
            // On release the highlight is cleared first. A press with no movement then counts as a
            // click, and the hover check below highlights the building again.
            if (_highlightedBuilding != null)
            {
                _highlightedBuilding.Highlight(false);
                _highlightedBuilding = null;
            }
            if (prevMouseDown && pressWithoutMove)
            {
                CheckBuildingClick(AstroInput.mousePosition, true);
            }
        }

        // Must be updated after the branches above, because they compare against last frame's
        // button state.
        prevMouseDown = isMouseButtonDown;

        CheckBuildingClick(AstroInput.mousePosition, false);
    }

    private void UpdatePressWithoutMove()
    {
        CheckBuildingClick(AstroInput.mousePosition, false);
    }

    public static void ChangeAsteroidType(long baseId, BasesConfig.BaseType selectedType)
    {
        var command = new CommandData(ServerCommand.ChangeAsteroidType);
        command.SetInt("type", (int)selectedType);
        command.SetLong("baseId", baseId);
        // The reply goes to OnAsteroidTypeChanged. A server error shows an alert; success triggers
        // a full sync instead of a local change.
        NetworkCommandsProcessor.SendToServer(command, OnAsteroidTypeChanged);
    }

    private static void OnAsteroidTypeChanged(CommandData responseData, CommandData requestData)
    {
        var errorKey = NetworkCommandsProcessor.GetError(responseData);

        if (errorKey != AppGlobalConstants.ErrorCodes.None)
        {
            PopUpController.Instance.showAlertWithMessageKey(errorKey);
            return;
        }

        SyncCommand.Send();
    }

    public static EntityContainer GetChangeAsteroidNamePrice()
    {
        // The with-science price applies only when all required sciences in the name-change config
        // are studied.
        return ScienceService.AreSciencesStudied(BasesConfig.Instance.ChangeNameConfig.ScienceRequirements)
            ? BasesConfig.Instance.ChangeNameConfig.PriceWithScience
            : BasesConfig.Instance.ChangeNameConfig.PriceWithoutScience;
    }

    public void SendChangeAsteroidName(string newName, long baseId, System.Action<bool> onResponse)
    {
        // An empty or null name is ignored without any callback. A name equal to the shown base's
        // name raises the success event without a server call, and onResponse is not invoked in
        // that case.
        if (string.IsNullOrEmpty(newName))
            return;

        if (newName == BaseView2.ShownBase.Name)
        {
            if (OnAsteroidNameChangedSuccessfully != null)
            {
                OnAsteroidNameChangedSuccessfully.Invoke();
            }
            return;
        }
        var command = new CommandData(ServerCommand.ChangeAsteroidName);
        command.SetString("name", newName);
        command.SetLong("baseId", baseId);

        // Registers two reply callbacks: OnAsteroidNameChanged updates local state, and the lambda
        // passes the server's success flag to the caller's onResponse.
        NetworkCommandsProcessor.SendToServer(command, OnAsteroidNameChanged, (responseData, requestData) =>
        {
            if (onResponse != null)
                onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
        });
    }

    private void OnAsteroidNameChanged(CommandData responseData, CommandData requestData)
    {
        var errorKey = NetworkCommandsProcessor.GetError(responseData);
        var success = (errorKey == AppGlobalConstants.ErrorCodes.None);

        if (success)
        {
            // The price is deducted locally only after the server confirms, and only when it has
            // quantities. It is charged against the player's first base (index 0), not the renamed
            // base.
            EntityContainer price = GetChangeAsteroidNamePrice();
            if (price.Quantities.Count > 0)
            {
                price.SubtractFromPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id);
            }

            string newName = requestData.GetString("name");
            BaseService<BasesService>.instance.CurrentBase.name = newName;
            BaseView2.ShownBase.ChangeName(newName);

            if (OnAsteroidNameChangedSuccessfully != null)
            {
                OnAsteroidNameChangedSuccessfully.Invoke();
            }
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey(errorKey);
            if (OnAsteroidNameChangedWithError != null)
            {
                OnAsteroidNameChangedWithError.Invoke();
            }
        }
        // A one-shot callback: it is invoked with the result and then cleared, so each assignment
        // fires at most once.
        if (_onAsteroidNameChanged != null)
        {
            _onAsteroidNameChanged(success);
            _onAsteroidNameChanged = null;
        }
    }

    /// <summary>
    /// Every object is kept across scene loads. Only objects with destroyOnLogout true are tracked
    /// for DestroyAllDontDestroyOnLoadObjects; the others persist until destroyed elsewhere.
    /// </summary>
    public static void DontDestroyOnLoad(GameObject obj, bool destroyOnLogout = true)
    {
        if (destroyOnLogout)
        {
            _dontDestroyOnLoadObjects.Add(obj);
        }

        UnityEngine.Object.DontDestroyOnLoad(obj);
    }

    public static void DestroyAllDontDestroyOnLoadObjects()
    {
        foreach (GameObject go in _dontDestroyOnLoadObjects)
        {
            // Objects destroyed elsewhere compare equal to null in Unity and are skipped. The list
            // is cleared afterwards either way.
            if (go != null)
            {
                Destroy(go);
            }
        }

        _dontDestroyOnLoadObjects.Clear();
    }
}
