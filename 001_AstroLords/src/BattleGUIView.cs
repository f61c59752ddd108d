/*
 * Drives the battle HUD. It counts down to battle start, shows overlays for other visible ships
 * and a control widget for the player's own ship, and shows the time left until the battle's end
 * time, labelled from the preset's timeout aim. It also runs the auto-shooting and autopilot
 * toggles, a stats table, the spectate-leave panel and the fullscreen tweens. OnBattlePreAwaken
 * registers the view as an observer of the ship manager, after which UpdateData refreshes the
 * overlays and top bar on each notification. Update runs three per-frame countdowns. The static
 * Instance and the static _programmaticalChangesEnabled flag are shared with static refresh
 * methods, so checkbox changes made from code are not handled as user toggles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battle;
using Battle.Weapons;
using Battle.Effects;
using Assets.Scripts.Common;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.UI;

public class BattleGUIView : MonoBehaviour, AstroLords.Observers.IObserver
{
    [SerializeField] private GameObject _battleCountdownGameObject;
    [SerializeField] private UILabel _battleWaitingLabel;
    /// <summary>
    /// Seconds left before the battle starts. OnBattlePreAwaken sets it and Update lowers it every
    /// frame; the countdown object hides once it drops below zero.
    /// </summary>
    private float _preAwakeRemainingTime;

    [SerializeField] private ShipGUI _otherShipGUIPrefab;

    [SerializeField] private ShipControllingGUI _currentShipGUICircle;    
    [SerializeField] private ShipControllingGUI _currentShipGUILineInInterface;
    [SerializeField] private ShipControllingGUI _currentShipGUILineOnShip;
    /// <summary>
    /// The control widget in use, one of the three above, chosen on each UpdateShipsGUI call.
    /// OnHotKeysEnabledChanged acts on it, so it stays null until UpdateShipsGUI has run.
    /// </summary>
    private ShipControllingGUI _currentShipGUI;
    [SerializeField] private GameObject _editButtonParent;

    [SerializeField] private List<GameObject> _disableOnReplay;

    /// <summary>
    /// Pooled overlays for other visible ships, resized through AppUtils.AdjustViewsCount and
    /// reused in order.
    /// </summary>
    private List<ShipGUI> _shownOtherShipGUIs = new List<ShipGUI>();
    public GameObject WorldPositionedParent;

    public DamageNotificationView DamageNotificationPrefab;
    public SurpriseNotificationView SurpriseNotificationPrefab;

    [SerializeField] private UILabel _endBattleTimer;
    [SerializeField] private TweenAlpha _endBattleAlert;
    /// <summary>
    /// Composite format with one {0} slot for the remaining time, built by InitEndBattleTime. While
    /// it is null or empty, the end timer is not updated.
    /// </summary>
    private string _timeoutLabelFormat;

    [SerializeField] private UISprite _controlledCapFace;
    [SerializeField] private GameObject _controlledCapIsDead;

    [SerializeField] private List<GameObject> _replayParent;

    [SerializeField]
    private GameObject _teamsExistParent;
    [SerializeField]
    private GameObject _teamsNotExistParent;

    private bool _autoShootingCheckboxInited;
    [SerializeField]
    private List<UICheckbox> _autoShootingCheckboxes;
    [SerializeField]
    private GameObject _autoShootingParent;

    private bool _autoPilotCheckboxInited;
    [SerializeField]
    private List<UICheckbox> _autoPilotCheckboxes;
    [SerializeField]
    private GameObject _autoPilotParent;
    public static BattleGUIView Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// Static so the static Update*View methods can set it. While it is true the checkbox handlers
    /// return early. A user toggle also sets it until the server callback clears it, so a second
    /// toggle during a pending request is ignored.
    /// </summary>
    private static bool _programmaticalChangesEnabled;

    [SerializeField]
    private GameObject _spectateLeaveParent;
    /// <summary>
    /// Seconds before the spectate-leave panel opens. Negative means idle, 6 is set when the player
    /// has no live ship, and float.MaxValue from OnSpectatePressed keeps it from reaching zero.
    /// </summary>
    private float _timeBeforeShowSpectateLeavePopup;

    [SerializeField]
    private GameObject _statsParent;
    [SerializeField]
    private UITable _teamsTableParent;
    [SerializeField]
    private UITable _alphaTeamParent;
    [SerializeField]
    private UITable _betaTeamParent;
    [SerializeField]
    private UserRow _userRowPrefab;
    private bool _statsOpened;
    private List<UserRow> _shownAlphaUserViews = new List<UserRow>();
    private List<UserRow> _shownBetaUserViews = new List<UserRow>();
    /// <summary>
    /// Ship ids listed in the stats table, index-aligned with the row views of the same team.
    /// </summary>
    private List<long> _shownAlphaShipIds = new List<long>();
    private List<long> _shownBetaShipIds = new List<long>();

    [SerializeField]
    private GameObject _enableOnHotkeysShown;

    /// <summary>
    /// Fullscreen state the tweens were last played for. It is compared with the saved setting so
    /// the tweens only play on a change.
    /// </summary>
    private bool _fullscreenShown;
    [SerializeField]
    private CheckboxWith3States _fullScreenCheckbox;
    [SerializeField]
    private List<TweenPosition> _fullScreenTweens;

    /// <summary>
    /// Hides all three control widgets and the overlay prefab so only instances placed by
    /// UpdateShipsGUI appear, and blanks the timer text until a format exists.
    /// </summary>
    void Awake()
    {
        if (_currentShipGUILineInInterface != null)
        {
            _currentShipGUILineInInterface.gameObject.SetActive(false);
        }
        if (_currentShipGUILineOnShip != null)
        {
            _currentShipGUILineOnShip.gameObject.SetActive(false);
        }
        _currentShipGUICircle.gameObject.SetActive(false);

        InitAutoShootingAutopilot();

        _otherShipGUIPrefab.gameObject.SetActive(false);

        _endBattleTimer.text = string.Empty;

        AutopilotController.Init();//init on very start
    }

    void OnEnable()
    {
        DamageNotificationPrefab.gameObject.SetActive(false);
        SurpriseNotificationPrefab.gameObject.SetActive(false);

        // Static views such as UpdateAutoShootingView reach the checkboxes through Instance, and
        // OnDisable clears it, so those calls only touch checkboxes while this view is enabled.
        Instance = this;

        _spectateLeaveParent.SetActive(false);
        _timeBeforeShowSpectateLeavePopup = -1;

        // Closes the stats panel on every enable; the early return in SetStatsOpened means no ship
        // list is read here.
        SetStatsOpened(false);

        InitScreenView();
        _enableOnHotkeysShown.SetActive(GraphicsSettingBehaviour.HotkeysShown);
    }
    void OnDisable()
    {
        Instance = null;
    }
    void Update()
    {
        UpdateBattleStartTimer();
        UpdateEndBattleTimer();
        UpdateSpectateLooseShowing();
    }

    /// <summary>
    /// Observer callback that handles only notifications from the current battle's ship manager,
    /// which InitShipsGUI subscribes to.
    /// </summary>
    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        if (data == Battle.BattleInstance.Instance.shipManager)
        {
            UpdateShipsGUI();
            UpdateTopView();
        }
    }

    public void OnBattlePreAwaken(long ticksBeforeStart)
    {
        WaitForPlayersTip.Instance.Hide();

        // Scaled by 0.001 into seconds: 5500 becomes 5.5, shown as 5, then 4 and so on until it
        // falls below zero.
        _preAwakeRemainingTime = ticksBeforeStart * 0.001f;
        _battleCountdownGameObject.gameObject.SetActive(true);

        // Registering here means UpdateData gets ship manager changes only once the battle is
        // about to begin.
        InitShipsGUI();
        InitEndBattleTime();
        UpdateTopView();

        _spectateLeaveParent.SetActive(false);
        // -1 disarms the spectate-leave countdown so a panel from an earlier battle does not
        // reopen.
        _timeBeforeShowSpectateLeavePopup = -1;
    }
    private void UpdateBattleStartTimer()
    {
        if (_battleWaitingLabel == null || _battleCountdownGameObject == null)
        {
            return;
        }

        // Keeps decreasing after zero; the countdown object is then hidden again each frame.
        _preAwakeRemainingTime -= Time.deltaTime;
        if (_preAwakeRemainingTime < 0)
        {
            _battleCountdownGameObject.gameObject.SetActive(false);
            return;
        }

        // The cast truncates, so 0.7 seconds left shows 0.
        _battleWaitingLabel.text = ((int)_preAwakeRemainingTime).ToString();
    }

    public void OnExitBattle()
    {
        // Unregistering stops ship manager calls to UpdateData after leaving; the overlays
        // themselves are not removed here.
        HideShipsGUI();
    }

    private void InitShipsGUI()
    {
        BattleInstance.Instance.shipManager.AddObserver(this);
        UpdateShipsGUI();
    }
    private void HideShipsGUI()
    {
        if (BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null)
        {
            BattleInstance.Instance.shipManager.RemoveObserver(this);
        }
    }

    public void OnShipVisibleChanged()
    {
        UpdateShipsGUI();
    }

    private void UpdateShipsGUI()
    {
        ShipBase currentShip = null;

        // Objects in this list are shown only outside replays.
        _disableOnReplay.ForEach(o => o.SetActive(!BattleRepeatController.ReplayIsPlaying));

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            // In a replay currentShip stays null, so no control widget is shown and the spectate
            // countdown below is not started.
            if (BattleInstance.CurrentShip != null && !BattleInstance.CurrentShip.IsDestroyed)
            {
                currentShip = BattleInstance.CurrentShip;
            }
        }

        // The pool first grows to the number of alive ships, the most that can be visible, so the
        // loop's indexes stay in range; the second call below trims it to the count filled.
        // Example: 8 alive ships, one current and two invisible, fill 5 overlays and the pool
        // shrinks to 5.
        AppUtils.AdjustViewsCount(_shownOtherShipGUIs, WorldPositionedParent, _otherShipGUIPrefab, ShipManager.Instance.ShipsAlive.Count, false, 0);
        int shownCount = 0;
        for (int i = 0; i < ShipManager.Instance.ShipsAlive.Count; i++)
        {
            // The player's own ship gets the control widget instead of an overlay, and hidden
            // ships get nothing.
            if (ShipManager.Instance.ShipsAlive[i].IsCurrent || !ShipManager.Instance.ShipsAlive[i].IsVisible)
            {
                continue;
            }
            _shownOtherShipGUIs[shownCount].SetShip(ShipManager.Instance.ShipsAlive[i]);
            shownCount++;
        }
        AppUtils.AdjustViewsCount(_shownOtherShipGUIs, WorldPositionedParent, _otherShipGUIPrefab, shownCount, false, 0);
        
        // The circle widget is used unless the alternative interface setting is on and the app
        // runs on mobile; only then do the line widgets and edit button appear.
        if (SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface) == false
            || AppGlobalVariables.IsMobile == false)
        {
            if (_editButtonParent != null)
            {
                _editButtonParent.SetActive(false);
            }
            // SetShip is called even with null, which happens when the player has no live ship.
            _currentShipGUICircle.gameObject.SetActive(currentShip != null);
            _currentShipGUICircle.SetShip(currentShip);
            _currentShipGUI = _currentShipGUICircle;

            if (_currentShipGUILineInInterface != null)
            {
                _currentShipGUILineInInterface.gameObject.SetActive(false);
            }
            if (_currentShipGUILineOnShip != null)
            {
                _currentShipGUILineOnShip.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_editButtonParent != null)
            {
                _editButtonParent.SetActive(true);
            }

            if (_currentShipGUILineInInterface != null)
            {
                _currentShipGUILineInInterface.gameObject.SetActive(currentShip != null);
                if (currentShip != null)
                {
                    _currentShipGUILineInInterface.SetShip(currentShip);
                }
                _currentShipGUI = _currentShipGUILineInInterface;
            }
            if (_currentShipGUILineOnShip != null)
            {
                _currentShipGUILineOnShip.gameObject.SetActive(currentShip != null);
                _currentShipGUILineOnShip.SetShip(currentShip);
                // When both line widgets exist, this later assignment wins, so hotkey toggles go
                // to the on-ship widget.
                _currentShipGUI = _currentShipGUILineOnShip;
            }

            _currentShipGUICircle.gameObject.SetActive(false);
        }

        // Starts the 6 second countdown only when it is idle, so repeated updates while shipless
        // do not restart it, and never during a respawn.
        if (currentShip == null && !BattleRepeatController.ReplayIsPlaying && _timeBeforeShowSpectateLeavePopup < 0f && !RespawnWindow.RespawnInProcess)
        {
            _timeBeforeShowSpectateLeavePopup = 6f;
        }
        // A live ship or a respawn cancels any running countdown, including the float.MaxValue set
        // by OnSpectatePressed.
        if (currentShip != null || RespawnWindow.RespawnInProcess)
        {
            _timeBeforeShowSpectateLeavePopup = -1f;
        }
    }

    public void OnSpectatePressed()
    {
        // float.MaxValue minus frame times never drops below zero, and UpdateShipsGUI only arms
        // the countdown from a negative value. The panel therefore stays closed until a ship or
        // respawn resets the timer to -1.
        _timeBeforeShowSpectateLeavePopup = float.MaxValue;
    }

    public void OnBattleConfigReceived()
    {
        MiniMapController.Init();
    }

    public Transform CurrentShipGUIPos
    {
        get
        {
            return null;
        }
    }

    private void UpdateEndBattleTimer()
    {
        UpdateEndBattleTimer(_endBattleTimer, _endBattleAlert, _timeoutLabelFormat);
    }

    /// <summary>
    /// Static so other views can show the same timer with their own label, alert and format.
    /// </summary>
    public static void UpdateEndBattleTimer(UILabel endBattleLabel, TweenAlpha endBattleAlert, string timeoutLabelFormat)
    {
        if (endBattleLabel == null || endBattleAlert == null || BattleInstance.Instance == null
            || string.IsNullOrEmpty(timeoutLabelFormat))
        {
            return;
        }

        // Milliseconds left, clamped to zero once the end time has passed.
        long time = MathHlp.Max(0L, BattleInstance.Instance.EndTime - AppGlobalVariables.ServerTick);
        // 259,200,000 ms is three days; anything longer hides the label entirely.
        if (time > 3 * 24 * 3600 * 1000) // 3 дня
        {
            endBattleLabel.gameObject.SetActive(false);
            return;
        }
        else
        {
            endBattleLabel.gameObject.SetActive(true);
        }

        // Below one minute, for example 45,000 ms left, the label turns red and the alert tween
        // runs. Otherwise the label is white and the tween is disabled.
        if (time < 60 * 1000)
        {
            endBattleLabel.color = Color.red;
            if (endBattleAlert != null)
            {
                endBattleAlert.enabled = true;
            }
        }
        else
        {
            endBattleLabel.color = Color.white;
            if (endBattleAlert != null)
            {
                endBattleAlert.enabled = false;
            }
        }

        string timeStr = time.ToDayHourMinutesSecondsString(3);
        if (timeStr != null && timeoutLabelFormat != null && endBattleLabel != null)
        {
            endBattleLabel.text = String.Format(timeoutLabelFormat, timeStr);
        }
    }
    /// <summary>
    /// Takes the first timeout aim in the battle preset, and its team picks the localized sentence.
    /// Any team other than Alpha or Beta gets the everybody-loses text. Without a preset or a
    /// timeout aim the label shows only the time.
    /// </summary>
    public void InitEndBattleTime()
    {
        BattlePresetConfig config = BattlePresetsConfig.GetConfig(BattleInstance.Instance.PresetName);
        if (config == null)
        {
            _timeoutLabelFormat = "{0}";
            return;
        }
        BattleAimTimeout timeout = null;

        foreach (BattleAim aim in config.AimsList)
        {
            timeout = aim as BattleAimTimeout;
            if (timeout != null)
            {
                break;
            }
        }
        if (timeout == null)
        {
            _timeoutLabelFormat = "{0}";
            return;
        }        

        if (timeout.Team == AppGlobalConstants.UserTeam.Alpha)
        {
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_ALPHA_WINS");
        }
        else if (timeout.Team == AppGlobalConstants.UserTeam.Beta)
        {
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_BETA_WINS");
        }
        else
        {
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_EVERYBODY_LOSES");
        }
        // Appends the slot that UpdateEndBattleTimer fills through String.Format.
        _timeoutLabelFormat += " {0}";
    }

    private void UpdateTopView()
    {
        // Deathmatch has no teams, so exactly one of these two parents is active.
        _teamsExistParent.SetActive(BattleInstance.Instance.Type != BattleType.DeathMatch);
        _teamsNotExistParent.SetActive(BattleInstance.Instance.Type == BattleType.DeathMatch);
        if (_controlledCapFace != null)
        {
            if (BattleRepeatController.ReplayIsPlaying)
            {
                _controlledCapFace.gameObject.SetActive(false);
                _controlledCapIsDead.gameObject.SetActive(false);
                foreach (var p in _replayParent)
                {
                    p.SetActive(true);
                }
            }
            else
            {
                // Outside replays, the captain face shows for a live ship and the dead marker
                // otherwise, and the replay-only objects are hidden.
                bool capAlive = (BattleInstance.CurrentShip != null) && !BattleInstance.CurrentShip.IsDestroyed;
                _controlledCapFace.gameObject.SetActive(capAlive);
                _controlledCapIsDead.gameObject.SetActive(!capAlive);
                if (capAlive)
                {
                    long lordId = BattleInstance.CurrentShip.LordId;
                    // The icon comes from the current player's general whose id matches the ship's
                    // LordId.
                    LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId, false);
                    _controlledCapFace.spriteName = AtlasManager.GetLordIcon(lord.type);
                }
                foreach (var p in _replayParent)
                {
                    p.SetActive(false);
                }
            }
        }
    }

    #region AutoShooting
    /// <summary>
    /// Checkbox handler. It ignores changes before the battle client is awake, changes made from
    /// code, and ships that are missing, destroyed or still under join immortality. It then asks
    /// the server to flip the current auto-shooting state.
    /// </summary>
    public void OnAutoShootingCheckedChanged()
    {
        if (!BattleClient.Awaken)
        {
            return;
        }

        if (_programmaticalChangesEnabled)
        {
            return;
        }

        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null
            || BattleInstance.Instance.shipManager.CurrentShip == null
            || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed
            || BattleInstance.Instance.shipManager.CurrentShip.HasEffect(EffectType.ImmortalityAfterJoin))
        {
            return;
        }

        // Battles limited to autopilot refuse manual toggles with an alert and leave the flag
        // clear.
        if (BattleInstance.Instance.OnlyAutopilot)
        {
            PopUpController.Instance.showAlertWithMessageKey("AUTOPILOT_ONLY_ALERT");
            return;
        }

        if (!_autoShootingCheckboxInited)
        {
            _autoShootingCheckboxInited = true;
        }

        if (BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null
            && BattleInstance.Instance.shipManager.CurrentShip != null
            && !BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
        {
            _programmaticalChangesEnabled = true;
            // The new value is the opposite of the controller's state, not the checkbox value, so
            // the request follows what the controller last recorded.
            bool enableAutoShooting = !AutopilotController.AutoShootingOn;
            SetAutoShootingEnabled(enableAutoShooting);
        }
    }

    /// <summary>
    /// Sends the request through AutopilotController. The callback runs OnAutoShootingChanged and
    /// clears the shared flag. When enabling, it also unchecks and hides the autopilot controls.
    /// </summary>
    public void SetAutoShootingEnabled(bool enableAutoShooting)
    {
        AutopilotController.SetAutoShootingEnabled(enableAutoShooting, delegate(CommandData responseData, CommandData requestData)
        {
            OnAutoShootingChanged(responseData, requestData);
            // Cleared here rather than by the caller, so the handlers stay blocked until the
            // server answers.
            _programmaticalChangesEnabled = false;
            if (enableAutoShooting)
            {
                foreach (UICheckbox check in _autoPilotCheckboxes)
                {
                    check.isChecked = false;
                }
                if (_autoPilotParent != null)
                {
                    _autoPilotParent.SetActive(false);
                }
            }
        });
    }
    private void OnAutoShootingChanged(CommandData responseData, CommandData requestData)
    {
        // The controller is updated only when GetError returns string.Empty, using the enabled
        // value from the request that was sent.
        if (NetworkCommandsProcessor.GetError(responseData) == string.Empty)
        {
            AutopilotController.OnAutoShootingEnabledResponse(requestData.GetBool("enabled"));
        }
    }

    /// <summary>
    /// Copies the controller's auto-shooting state onto every checkbox, with the flag raised around
    /// the assignments so the handlers ignore them. It shows nothing when no view is enabled.
    /// </summary>
    public static void UpdateAutoShootingView()
    {
        _programmaticalChangesEnabled = true;
        if (Instance != null)
        {
            foreach (UICheckbox check in Instance._autoShootingCheckboxes)
            {
                check.isChecked = AutopilotController.AutoShootingOn;
            }
            if (Instance._autoShootingParent != null)
            {
                Instance._autoShootingParent.SetActive(AutopilotController.AutoShootingOn);
            }
        }
        _programmaticalChangesEnabled = false;
    }

    #endregion //AutoShooting
    #region Autopilot

    /// <summary>
    /// Same guards as the auto-shooting handler, plus replays, which cannot change autopilot.
    /// </summary>
    public void OnAutoPilotCheckedChanged()
    {
        if (!BattleClient.Awaken)
        {
            return;
        }

        if (_programmaticalChangesEnabled)
        {
            return;
        }

        if (BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }

        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null
            || BattleInstance.Instance.shipManager.CurrentShip == null
            || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed
            || BattleInstance.Instance.shipManager.CurrentShip.HasEffect(EffectType.ImmortalityAfterJoin))
        {
            return;
        }

        if (BattleInstance.Instance.OnlyAutopilot)
        {
            PopUpController.Instance.showAlertWithMessageKey("AUTOPILOT_ONLY_ALERT");
            return;
        }

        _programmaticalChangesEnabled = true;

        bool enableAutoPilot = !AutopilotController.AutopilotOn;
        SetAutopilotEnabled(enableAutoPilot);
    }

    public void SetAutopilotEnabled(bool enableAutoPilot)
    {
        // Unlike the auto-shooting callback, this one does not read the response before clearing
        // the flag. When enabling, it also hides the auto-shooting controls.
        AutopilotController.SetAutopilotEnabled(enableAutoPilot, delegate(CommandData responseData, CommandData requestData)
        {
            _programmaticalChangesEnabled = false;
            if (enableAutoPilot)
            {
                foreach (UICheckbox check in _autoShootingCheckboxes)
                {
                    check.isChecked = false;
                }
                if (_autoShootingParent != null)
                {
                    _autoShootingParent.SetActive(false);
                }
            }
        });
    }

    /// <summary>
    /// Autopilot counterpart of UpdateAutoShootingView, with the same flag set around the checkbox
    /// updates.
    /// </summary>
    public static void UpdateAutoPilotView()
    {
        _programmaticalChangesEnabled = true;
        if (Instance != null)
        {
            foreach (UICheckbox check in Instance._autoPilotCheckboxes)
            {
                check.isChecked = AutopilotController.AutopilotOn;
            }
            if (Instance._autoPilotParent != null)
            {
                Instance._autoPilotParent.SetActive(AutopilotController.AutopilotOn);
            }
        }
        _programmaticalChangesEnabled = false;
    }

    #endregion //Autopilot
    /// <summary>
    /// Called from Awake: both modes start unchecked with their indicators hidden. During a replay
    /// the checkboxes' parent objects are hidden so they cannot be toggled.
    /// </summary>
    private void InitAutoShootingAutopilot()
    {
        _programmaticalChangesEnabled = false;

        foreach (UICheckbox check in _autoPilotCheckboxes)
        {
            check.isChecked = false;
            check.transform.parent.gameObject.SetActive(!BattleRepeatController.ReplayIsPlaying);
        }
        if (_autoPilotParent != null)
        {
            _autoPilotParent.SetActive(false);
        }

        foreach (UICheckbox check in _autoShootingCheckboxes)
        {
            check.isChecked = false;
            check.transform.parent.gameObject.SetActive(!BattleRepeatController.ReplayIsPlaying);
        }
        if (_autoShootingParent != null)
        {
            _autoShootingParent.SetActive(false);
        }
    }

    private void LeaveButtonPressed()
    {
        // && binds tighter than ||, so the immortality check applies only to a live current ship,
        // and leaving is blocked while it lasts.
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null
            || BattleInstance.Instance.shipManager.CurrentShip != null
                && !BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed &&
                BattleInstance.Instance.shipManager.CurrentShip.HasEffect(EffectType.ImmortalityAfterJoin))
        {
            return;
        }

        // With no live ship the battle is left at once, with no popup.
        if (BattleInstance.Instance.shipManager.CurrentShip == null
            || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
        {
            BattleClient.ExitBattle();
            return;
        }

        if (!BattleRepeatController.ReplayIsPlaying && LeaveBattlePopup.Config == null)
        {
            return;
        }

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            if (BattleInstance.Instance.shipManager.CurrentShip != null
                && !BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            {
                LeaveBattlePopup.Show();
            }
            else//spectator already out of pop up
            {
                _spectateLeaveParent.SetActive(true);
            }
        }
        else
        {
            // In a replay the player confirms first, and OnExitReplayConfirmed leaves only on
            // acceptance.
            ConfirmationPopup.Show(OnExitReplayConfirmed, AstroLordsLocalization.getValue("BATTLE_LEAVE_REPLAY_QUESTON"));
        }
    }

    private void OnExitReplayConfirmed(bool confirmed)
    {
        if (!confirmed) return;

        BattleClient.ExitBattle();
    }

    /// <summary>
    /// Counts down only while armed. The frame it crosses zero opens the panel, and after that the
    /// negative value makes this return early.
    /// </summary>
    private void UpdateSpectateLooseShowing()
    {
        if (_timeBeforeShowSpectateLeavePopup < 0f)
        {
            return;
        }
        _timeBeforeShowSpectateLeavePopup -= Time.deltaTime;
        if (_timeBeforeShowSpectateLeavePopup < 0f)
        {
            _spectateLeaveParent.SetActive(true);
        }
    }

    public void OnStatsPressed()
    {
        SetStatsOpened(!_statsOpened);
    }
    /// <summary>
    /// Rebuilt from the alive ships every time the panel opens; closing only hides it.
    /// </summary>
    private void SetStatsOpened(bool opened)
    {
        _statsOpened = opened;
        _statsParent.SetActive(opened);

        if (!opened)
        {
            return;
        }

        _userRowPrefab.gameObject.SetActive(false);
        _shownAlphaShipIds.Clear();
        _shownBetaShipIds.Clear();
        foreach (var ship in BattleInstance.Instance.shipManager.ShipsAlive)
        {
            // Drones get no row.
            if (ShipBase.IsDrone(ship.Type))
            {
                continue;
            }

            // Every ship not on Alpha goes to the Beta table.
            if (ship.UserTeam == AppGlobalConstants.UserTeam.Alpha)
            {
                _shownAlphaShipIds.Add(ship.Id);
            }
            else
            {
                _shownBetaShipIds.Add(ship.Id);
            }
        }
        // Rows are reused and resized to the id count, then filled in index order, so row i shows
        // ship id i.
        AppUtils.AdjustViewsCount(_shownAlphaUserViews, _alphaTeamParent.gameObject, _userRowPrefab, _shownAlphaShipIds.Count, true, 0);
        for (int i = 0; i < _shownAlphaShipIds.Count; i++)
        {
            _shownAlphaUserViews[i].Show(_shownAlphaShipIds[i]);
        }
        AppUtils.AdjustViewsCount(_shownBetaUserViews, _betaTeamParent.gameObject, _userRowPrefab, _shownBetaShipIds.Count, true, 0);
        for (int i = 0; i < _shownBetaShipIds.Count; i++)
        {
            _shownBetaUserViews[i].Show(_shownBetaShipIds[i]);
        }
        
        // Each table is repositioned after a short delay once its rows are set.
        _alphaTeamParent.RepositionAfterSmallDelay();
        _betaTeamParent.RepositionAfterSmallDelay();
        _teamsTableParent.RepositionAfterSmallDelay();
    }

    public void OnOpenPresseed()
    {
        ChatView.Show();
    }

    public void OnHotKeysEnabledChanged()
    {
        // _currentShipGUI is assigned in UpdateShipsGUI, so this expects that method to have run.
        _currentShipGUI.ToggleHotkeysShown();
        _enableOnHotkeysShown.SetActive(GraphicsSettingBehaviour.HotkeysShown);
    }

    private void InitScreenView()
    {
        // The checkbox is set from the saved setting. The tweens are reset and _fullscreenShown is
        // cleared, so the update below plays them forward only when fullscreen is saved as on.
        _fullScreenCheckbox.Checked = SettingsController.GetSetting(SettingsController.SettingsEnum.BattleFullscreenMode);

        foreach(var t in _fullScreenTweens)
        {
            t.Reset();
        }
        _fullscreenShown = false;
        UpdateFullScreenView();
    }

    private void UpdateFullScreenView()
    {
        bool battleFullscreenMode = SettingsController.GetSetting(SettingsController.SettingsEnum.BattleFullscreenMode);
        // Nothing plays when the saved value matches what was last shown, so repeated calls do not
        // restart the tweens.
        if (_fullscreenShown == battleFullscreenMode)
        {
            return;
        }

        _fullscreenShown = battleFullscreenMode;
        foreach(var t in _fullScreenTweens)
        {
            t.Play(battleFullscreenMode);
        }
    }

    public void OnFullscreenEnabledChanged()
    {
        // Flips the saved setting itself rather than reading the checkbox, then plays the tweens
        // toward the new state.
        SettingsController.SetSetting(SettingsController.SettingsEnum.BattleFullscreenMode, !SettingsController.GetSetting(SettingsController.SettingsEnum.BattleFullscreenMode));
        UpdateFullScreenView();
    }
}
