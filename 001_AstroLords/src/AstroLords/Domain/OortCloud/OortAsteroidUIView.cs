/*
 * Displays one Oort-cloud asteroid in a Unity popup and lets the player act on it and steer it.
 * The Info panel shows starbase figures gated by access level, the owner's diplomatic status, the
 * captains on base and a button set chosen by relationship. Two other panels plan a bearing/speed
 * maneuver or a flight to coordinates. UpdateView(model) must run first, because every refresh
 * path, including the per-frame Update, reads _model. It resets the panel when the asteroid
 * changes, refills the Info data, re-attaches this view as an observer of the own asteroid's
 * Movement, and calls UpdateMovement. The planned maneuver being edited lives in static
 * AsteroidMovementView state shared with other views; this class changes it only through that
 * type's setters and reads prices back from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using AstroLords.UI.Oort;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Services;
using AstroLords.OortCloud;
using AstroLords.Observers;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// Implements IObserver so that the Movement of the observed own asteroid can push changes
    /// through UpdateData, in addition to the per-frame refresh.
    /// </summary>
    public class OortAsteroidUIView : MonoBehaviour, IObserver
    {
        #region Private Const Fields
        /// <summary>
        /// Placeholder text for starbase values the player may not see, and for a starbase HP of
        /// zero.
        /// </summary>
        private const string unknown = "??";
        #endregion

        #region Private Fields
        /// <summary>
        /// Assigned only in UpdateView(model); it is read without a null check in UpdateView,
        /// UpdateMovement and the button handlers.
        /// </summary>
        private OortAsteroidModel _model;

        [SerializeField] private GameObject _infoParent;

        [SerializeField] private GameObject _startManeurParent;
        [SerializeField] private GameObject _startFlightParent;
        [SerializeField] private GameObject _notEnoughAccessForStarbaseInfo;
        [SerializeField] private GameObject _accessLevelParent;
        [SerializeField] private UILabel _accessLevelValue;
        [SerializeField] private UILabel _starbaseLevel;
        [SerializeField] private UILabel _starbaseCannonsCount;
        [SerializeField] private UILabel _starbaseRadarsCount;
        [SerializeField] private UILabel _starbaseHP;
        [SerializeField] private UILabel _spiesCount;
        [SerializeField] private AvatarView _avatar;
        [SerializeField] private UILabel _status;
        [SerializeField] private UITable _capsTable;
        [SerializeField] private CaptainView _capPrefab;
        /// <summary>
        /// Pooled captain rows under _capsTable; the refresh resizes the pool to the captain count
        /// and binds row i to captain i.
        /// </summary>
        private List<CaptainView> _shownCaps = new List<CaptainView>();
        [SerializeField] private GameObject _noCapsParent;
        [SerializeField] private GameObject _ownAsterButtonsParent;
        [SerializeField] private GameObject _neutralAsterButtonsParent;
        [SerializeField] private GameObject _enemyAsterButtonsParent;
        [SerializeField] private GameObject _allyAsterButtonsParent;

        /// <summary>
        /// Chooses which of the three sub-panels is active. It returns to Info when a different
        /// asteroid is shown, when a maneuver or an embedded flight completes, and on cancel.
        /// </summary>
        private Panels _panel = Panels.Info;
        private IReadonlyBaseModel _observedOwnAsteroid; //maneuvers are subscribed only on own asteroids
        [SerializeField] private WaitingArrowWithBlackout _allyInspectWaiting;
        [SerializeField] private WaitingArrowWithBlackout _enemyInspectWaiting;
        [SerializeField] private GameObject _notEnoughAccessLevelForManeur;
        /// <summary>
        /// These parents are enabled exactly when _notEnoughAccessLevelForManeur is disabled, that
        /// is, when the access level is anything but NONE.
        /// </summary>
        [SerializeField] private List<GameObject> _notEnoughAccessLevelForManeurDisabledParents;
        [SerializeField] private UILabel _currSpeedLabel;
        [SerializeField] private UILabel _currBearingLabel;
        [SerializeField] private Transform _currManeurArrow;
        [SerializeField] private Transform _planManeurArrow;
        [SerializeField] private Transform _currManeurArrowParent;
        [SerializeField] private GameObject _spentEnergyParent;
        [SerializeField] private UILabel _spentEnergy;
        [SerializeField] private UILabel _maneurStatus;
        [SerializeField] private GameObject _maneurStatusInfo;
        [SerializeField] private GameObject _maneurAccelerateParent;
        [SerializeField] private GameObject _maneurExistsParent;
        [SerializeField] private GameObject _maneurNotExistsCantStartParent;
        [SerializeField] private GameObject _maneurStartNewParent;
        [SerializeField] private GameObject _maneurCantStartStarbaseOffParent;
        [SerializeField] private StarbaseSwitchView _starbaseSwitch;
        [SerializeField] private GameObject _maneurDontStartNewParent;
        [SerializeField] private GameObject _flightTargetParent;
        [SerializeField] private UILabel _flightTargetCoo;
        [SerializeField] private UILabel _flightRemainingTime;
        /// <summary>
        /// When true, the Info panel hides the existing-maneuver block and offers to start a new
        /// maneuver even though one is running. Cancel and opening either plan panel set it back to
        /// false.
        /// </summary>
        private bool _replaceManeurPressed = false;
        // flying panel variables
        [SerializeField] private WaitingArrowWithBlackout _priceWaiting;
        [SerializeField] private UILabel _flightMineralsPrice;
        [SerializeField] private UILabel _flightEnergyPrice;
        [SerializeField] private UILabel _flightDurationPrice;
        [SerializeField] private PlusMinusBehaviourWithAcceleration _XPlusMinus;
        [SerializeField] private UILabel _XFlightTarget;
        [SerializeField] private PlusMinusBehaviourWithAcceleration _YPlusMinus;
        [SerializeField] private UILabel _YFlightTarget;
        private float _remainingTimeBeforeUpdatingPriceFromServer;
        /// <summary>
        /// Cleared in OnEnable. The first UpdatePlanFlightPanel call after that seeds the
        /// destination and requests a price once.
        /// </summary>
        private bool _inited = false;
        [SerializeField] private WaitingArrowWithBlackout _startFlightWaiting;

        // maneuvering panel variables
        [SerializeField] private UILabel _plannedManeurAngle;
        [SerializeField] private Transform _plannedManeurCurrArrow;
        [SerializeField] private Transform _plannedManeurDestArrow;
        [SerializeField] private Transform _plannedManeurArrowParent;
        [SerializeField] private UISlider _plannedManeurCurrSpeed;
        [SerializeField] private UILabel _plannedManeurCurrSpeedLabel;
        [SerializeField] private UISlider _plannedManeurDestSpeed;
        [SerializeField] private UILabel _plannedManeurDestSpeedLabel;
        [SerializeField] private UILabel _plannedManeurMineralsPrice;
        [SerializeField] private UILabel _plannedManeurEnergyPrice;
        [SerializeField] private UILabel _plannedManeurDurationPrice;
        [SerializeField] private UITouchArea _plannedManeurTouchArea;
        [SerializeField] private WaitingArrowWithBlackout _startManeurWaiting;

        /// <summary>
        /// When true, the plan buttons close this popup and open the dedicated maneuvering popup
        /// instead of switching panels in place.
        /// </summary>
        [SerializeField] private bool _maneurInSeparateWindow;
        /// <summary>
        /// Marks this instance as the dedicated maneuvering popup. It closes itself after a
        /// maneuver starts, after a successful flight, on cancel, or when the selected own base
        /// changes.
        /// </summary>
        [SerializeField] private bool _onlyManeuringWindow;

        [SerializeField] private WaitingArrowWithBlackout _accelerateWaiting;

        [SerializeField] private UISprite _asterIco;
        [SerializeField] private UILabel _asterName;
        #endregion

        /// <summary>
        /// Speed sliders map 0..MaxSpeed onto 0..1. For example, speed 4 gives slider value 0.4,
        /// and slider value 0.37 rounds back to speed 4.
        /// </summary>
        private const int MaxSpeed = 10;

        private enum Panels
        {
            Info,
            StartManeur,
            StartFlight,
        }

        #region Unity
        /// <summary>
        /// Input subscriptions are made once per component lifetime and removed in OnDestroy, not
        /// OnDisable, so they persist while the popup is hidden.
        /// </summary>
        void Awake()
        {
            InitFlightToCoo();

            if (_capPrefab != null) {
                _capPrefab.gameObject.SetActive(false);
            }

            if (_plannedManeurTouchArea != null) {
                _plannedManeurTouchArea.OnPositionChanged += OnAngleChangedByDragging;
            }
        }

        /// <summary>
        /// Removing the handlers and the Movement observer keeps static and model-side callbacks
        /// from reaching a destroyed view. Removing a delegate that was never added is a no-op in
        /// C#, so the unconditional price unsubscribe is harmless.
        /// </summary>
        void OnDestroy()
        {
            if (_plannedManeurTouchArea != null) {
                _plannedManeurTouchArea.OnPositionChanged -= OnAngleChangedByDragging;
            }

            AsteroidMovementView.OnFlightPriceFromServerReceived -= OnFlightPriceFromServerReceived;

            if (_observedOwnAsteroid != null) {
                _observedOwnAsteroid.Movement.RemoveObserver(this);
                _observedOwnAsteroid = null;
            }
        }

        /// <summary>
        /// The diplomacy subscription follows the enabled state. Resetting _inited makes the flight
        /// panel re-seed its destination every time the view is shown.
        /// </summary>
        void OnEnable()
        {
            _inited = false;

            DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
        }

        void OnDisable()
        {
            DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        }
        #endregion

        #region Events
        /// <summary>
        /// Any diplomacy change triggers a full refresh, because the status label, the button sets
        /// and the access-level display all depend on relations.
        /// </summary>
        void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
        {
            UpdateView();
        }

        /// <summary>
        /// Observer callback fired by the observed own asteroid's Movement; the whole view is
        /// rebuilt rather than only the movement part.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            UpdateView();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Showing a different model resets the panel to Info, while re-showing the same model
        /// keeps the current panel. For example, refreshing asteroid A while its flight panel is
        /// open keeps that panel, but switching to asteroid B opens B's Info.
        /// </summary>
        public void UpdateView(OortAsteroidModel model)
        {
            if(_model != model)
                _panel = Panels.Info;
            _model = model;
            UpdateView();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fills the Info panel only when it is active, but always toggles the button sets, the
        /// observer subscription, the access gating and the access-level display, and then the
        /// movement panels.
        /// </summary>
        private void UpdateView()
        {
            switch (_panel) {
                default:
                case Panels.Info:
                    // Starbase details show only above BUILDINGS access; at BUILDINGS or lower every
                    // field shows "??".
                    if (_model.BaseModel.AccessLevel > ObtainedAccessLevel.BUILDINGS) {
                        if (_notEnoughAccessForStarbaseInfo != null)
                            _notEnoughAccessForStarbaseInfo.SetActive(false);
                        if (_starbaseLevel != null)
                            _starbaseLevel.text = _model.BaseModel.starBase.Level.ToString();
                        if (_starbaseCannonsCount != null)
                            _starbaseCannonsCount.text = _model.BaseModel.starBase.RepairedCannonsCount.ToString();
                        if (_starbaseRadarsCount != null)
                            _starbaseRadarsCount.text = _model.BaseModel.starBase.RepairedRadarsCount.ToString();
                        if (_starbaseHP != null) {
                            // A starbase HP of zero is displayed as unknown rather than as 0.
                            if (_model.BaseModel.starBase.HP == 0) {
                                _starbaseHP.text = unknown;
                            }
                            else {
                                _starbaseHP.text = _model.BaseModel.starBase.HP.ToString();
                            }
                        }
                        if (_spiesCount != null)
                            _spiesCount.text = _model.BaseModel.spies.ToString();
                    } else {
                        if (_notEnoughAccessForStarbaseInfo != null)
                            _notEnoughAccessForStarbaseInfo.SetActive(true);
                        if (_starbaseLevel != null)
                            _starbaseLevel.text = unknown;
                        if (_starbaseCannonsCount != null)
                            _starbaseCannonsCount.text = unknown;
                        if (_starbaseRadarsCount != null)
                            _starbaseRadarsCount.text = unknown;
                        if (_starbaseHP != null)
                            _starbaseHP.text = unknown;
                        if (_spiesCount != null)
                            _spiesCount.text = unknown;
                    }
                    if (_avatar != null)
                        _avatar.SetUser(_model.OwnerName);
                    // The status label uses the relation from DiplomacyService looked up by owner
                    // name. The button sets below use the relationship stored on the base model
                    // instead.
                    var relation = DiplomacyService.instance.getRelation(_model.OwnerName, PlayerType.USER);
                    // ENEMY and UNION have other names (WAR_INCOMING, UNION_OUTGOING, ...) and ToString may give
                    // any of them, so those two are named here.
                    if (_status != null)
                        _status.text = AstroLordsLocalization.getFormat("RELATIONSHIP_{0}_TITLE", relation.relationship == DiplomacyRelationship.ENEMY ? "ENEMY" :
                            relation.relationship == DiplomacyRelationship.UNION ? "UNION" : relation.relationship.ToString());
                    UpdateAsterNameIco();

                    if (_capsTable != null) {
                        // AdjustViewsCount runs before the loop because the loop indexes
                        // _shownCaps[i] for every i below caps.Count, so the pool must hold at
                        // least that many rows.
                        var caps = _model.BaseModel.GetCapsOnBase;

                        AppUtils.AdjustViewsCount(_shownCaps, _capsTable.gameObject, _capPrefab, caps.Count);
                        for(int i=0;i<caps.Count;i++) {
                            _shownCaps[i].SetObservedCaptain(caps[i]);
                        }

                        if(_noCapsParent != null) {
                            _noCapsParent.SetActive(caps.Count == 0);
                        }
                        // Runs after the row count may have changed so that the table lays out the
                        // current set of rows.
                        _capsTable.RepositionAfterSmallDelay();
                    }
                    break;
                // The StartManeur and StartFlight panels are filled by UpdateMovement, not here.
                case Panels.StartManeur:
                    break;
                case Panels.StartFlight:
                    break;
            }

            // Only the own-button parent is null-checked, so assigning it requires the other three
            // parents to be assigned too. An AI base with access NONE gets the neutral buttons; an
            // AI base at any higher access gets the enemy buttons.
            if (_ownAsterButtonsParent != null) {
                var noRelationship = _model.BaseModel.AccessLevel == ObtainedAccessLevel.NONE;
                var ai = _model.BaseModel.relationship.relationship == DiplomacyRelationship.AI;
                _ownAsterButtonsParent.SetActive(_model.BaseModel.relationship.relationship == DiplomacyRelationship.OWN);
                _neutralAsterButtonsParent.SetActive((_model.BaseModel.relationship.relationship == DiplomacyRelationship.NEUTRAL) || (ai && noRelationship));
                _enemyAsterButtonsParent.SetActive((_model.BaseModel.relationship.relationship == DiplomacyRelationship.ENEMY) || (ai && !noRelationship));
                _allyAsterButtonsParent.SetActive(_model.BaseModel.relationship.relationship == DiplomacyRelationship.UNION);
            }

            // Must run before UpdateMovement, because the per-frame starbase switch and the
            // popup-closing check read _observedOwnAsteroid.
            UpdateSelectedAsteroidMovementSubscription();

            // With access level NONE the maneuver and flight controls are hidden and the warning
            // is shown instead.
            var canManeurFlight = _model.BaseModel.AccessLevel != ObtainedAccessLevel.NONE;

            if (_notEnoughAccessLevelForManeur != null) {
                _notEnoughAccessLevelForManeur.SetActive(!canManeurFlight);
            }
            
            if (_notEnoughAccessLevelForManeurDisabledParents != null) {
                foreach (var parent in _notEnoughAccessLevelForManeurDisabledParents) {
                    parent.SetActive(canManeurFlight);
                }
            }

            // The access level is shown for every relation except OWN and UNION, and is hidden
            // when no relation is returned. The value is the enum's integer, and _accessLevelValue
            // must be assigned whenever the parent is.
            if (this._accessLevelParent != null) {
                var relAs = DiplomacyService.instance.getRelation(_model.OwnerName, AstroLords.Domain.Diplomacy.PlayerType.USER);
                var showAccessLevel = relAs != null && relAs.relationship != DiplomacyRelationship.OWN && relAs.relationship != DiplomacyRelationship.UNION;
                this._accessLevelParent.SetActive(showAccessLevel);
                this._accessLevelValue.text = ((int)_model.BaseModel.AccessLevel).ToString();
            }

            // The shared planned maneuver is requested before UpdateMovement, whose plan panels
            // read AsteroidMovementView.plannedManeuver without a null check.
            AsteroidMovementView.GeneratePlannedManeurIfNotExist();
            UpdateMovement();
        }

        /// <summary>
        /// Only own bases are observed, looked up in the current player's bases by asteroid id. An
        /// unchanged target returns early so the same observer is not added twice. Otherwise the
        /// old asteroid is detached before the new one is attached; for example, moving from an own
        /// asteroid to an enemy one removes the observer and leaves the field null.
        /// </summary>
        private void UpdateSelectedAsteroidMovementSubscription()
        {
            IReadonlyBaseModel selectedOwnAsteroid = null;
            if (_model.BaseModel != null && _model.BaseModel.IsOwn) {
                selectedOwnAsteroid = PlayerModel.CurrPlayer.GetBaseModel(_model.AsteroidId);
            }
           
            var shouldBeObserved = selectedOwnAsteroid;
            if (_observedOwnAsteroid == selectedOwnAsteroid)
                return;

            if (_observedOwnAsteroid != null) {
                _observedOwnAsteroid.Movement.RemoveObserver(this);
                _observedOwnAsteroid = null;
            }

            _observedOwnAsteroid = shouldBeObserved;
            if (_observedOwnAsteroid != null) {
                _observedOwnAsteroid.Movement.AddObserver(this);
            }
        }

        /// <summary>
        /// Refreshing every frame keeps the remaining-time countdown and the price waiting current.
        /// It also closes the maneuvering popup when the selection moves, and keeps the starbase
        /// switch in step.
        /// </summary>
        private void Update()
        {
            UpdateMovement();
            UpdateOnlyManeuring();
            UpdateStarbaseSwitch();
        }

        /// <summary>
        /// The switch is shown only while an own asteroid is observed, and Init is called again
        /// every frame while it is active.
        /// </summary>
        private void UpdateStarbaseSwitch()
        {
            if (_starbaseSwitch != null) {
                _starbaseSwitch.gameObject.SetActive(_observedOwnAsteroid != null);
                if (_starbaseSwitch.gameObject.activeInHierarchy) {
                    _starbaseSwitch.Init(_observedOwnAsteroid);
                }
            }
        }
        #endregion

        #region Buttons
        public void OnTransportResourcesPressed()
        {
            OortUiController.Instance.onTransportationClick();
        }

        /// <summary>
        /// An own base loads the base scene and returns. UNION uses the ally spinner, and every
        /// other relation, including NEUTRAL and AI, uses the enemy spinner. The spinner is hidden
        /// by the callback passed to WatchPlayerBase.
        /// </summary>
        public void OnInspectPressed()
        {
            var waiting = _allyInspectWaiting;
            switch (_model.BaseModel.relationship.relationship) {
                case DiplomacyRelationship.OWN:
                    Scene.LoadScene("base", false);
                    return;
                case DiplomacyRelationship.UNION:
                    waiting = _allyInspectWaiting;
                    break;
                default:
                    waiting = _enemyInspectWaiting;
                    break;
            }
           
            waiting.ShowWaiting();
            DiplomacyController.WatchPlayerBase(_model.OwnerName, _model.AsteroidId, waiting.Hide);
        }

        /// <summary>
        /// Sends captains to this asteroid as a LORDS_RELOCATION mission; no source base or target
        /// model is passed.
        /// </summary>
        public void OnTransportCaptainsPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.LORDS_RELOCATION, _model.AsteroidId, null, null);
        }

        /// <summary>
        /// Attack, espionage and support below all start from the base shown in BaseView2 and
        /// target this asteroid's base model.
        /// </summary>
        public void OnAttackPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.ROBBERY, BaseView2.ShownBaseId, _model.BaseModel, null);
        }

        public void OnSendSpiesPressed()
        {
            SendMissionWithCyborgsPopup.ShowSendEspionage(BaseView2.ShownBaseId, _model.BaseModel);
        }

        public void OnUnionCounterEspionage()
        {
            SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(BaseView2.ShownBaseId, _model.BaseModel);
        }

        public void OnSendSupportPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.SUPPORT, BaseView2.ShownBaseId, _model.BaseModel, string.Empty);
        }

        /// <summary>
        /// Panel parents are toggled before the access check, so with access NONE the right parent
        /// still shows but its contents are not refreshed.
        /// </summary>
        private void UpdateMovement()
        {
            if (_infoParent != null) {
                _infoParent.SetActive(_panel == Panels.Info);
            }
            if (_startManeurParent != null) {
                _startManeurParent.SetActive(_panel == Panels.StartManeur);
            }
            if (_startFlightParent != null) {
                _startFlightParent.SetActive(_panel == Panels.StartFlight);
            }

            var canSeeManeuvers = _model.BaseModel.AccessLevel != ObtainedAccessLevel.NONE;
            if (!canSeeManeuvers)
                return;
            switch (_panel) {
                case Panels.Info:
                    UpdateCurrMovementPanel();
                    break;
                case Panels.StartManeur:
                    UpdatePlanManeurPanel();
                    break;
                case Panels.StartFlight:
                    UpdatePlanFlightPanel();
                    break;
            }

            AsteroidMovementView.UpdateWaitingToUpdatePriceToPoint();
        }

        /// <summary>
        /// Refreshes the current-movement panel each frame: speed and bearing labels, arrows for
        /// current and planned end vectors, energy use, phase text, the block of maneuver buttons,
        /// the flight target and the remaining time.
        /// </summary>
        private void UpdateCurrMovementPanel()
        {
            var maneur = _model.BaseModel.Movement;
            if (_currSpeedLabel != null && _currBearingLabel != null) {
                AsteroidMovementView.UpdateFormattedSpeedBearing(_currSpeedLabel, _currBearingLabel);
            }
            if (_currManeurArrow != null) {
                AsteroidMovementView.UpdateBearingArrow(_currManeurArrow, _currManeurArrowParent, maneur.CurrBearing, maneur.CurrSpeed);
            }

            if (_planManeurArrow != null) {
                if (maneur.CurrManeur == null) {
                    _planManeurArrow.gameObject.SetActive(false);
                }
                else {
                    _planManeurArrow.gameObject.SetActive(true);
                    AsteroidMovementView.UpdateBearingArrow(_planManeurArrow, _currManeurArrowParent, maneur.CurrManeur.EndBearing, maneur.CurrManeur.EndSpeed);
                }
            }

            var spentEnergy = maneur.EnergyConsumption;
            if (_spentEnergyParent != null) {
                _spentEnergyParent.SetActive(spentEnergy > 0);
            }
            if (_spentEnergy != null) {
                _spentEnergy.text = spentEnergy.ToString();
            }
            if (_maneurStatus != null && _maneurStatusInfo != null) {
                AsteroidMovementView.UpdateCurrPhaseText(_maneurStatusInfo, _maneurStatus);
            }
            if (_maneurExistsParent != null) {
                _maneurExistsParent.SetActive(maneur.CurrManeur != null && !_replaceManeurPressed);
            }

            if (_maneurNotExistsCantStartParent != null) {
                _maneurNotExistsCantStartParent.SetActive(false);
            }

            // Start-new is offered when there is no maneuver or replace was pressed, and only for
            // own bases whose starbase switch is on. A base with its starbase off gets the
            // cant-start block below instead.
            if (_maneurStartNewParent != null) {
                _maneurStartNewParent.SetActive(
                     (_replaceManeurPressed || maneur.CurrManeur == null)
                     && _model.BaseModel.IsOwn
                     && PlayerModel.CurrPlayer.GetBaseModel(_model.BaseModel.id).Starbase.Switch.Enabled
                );
            }

            if (this._maneurCantStartStarbaseOffParent != null) {
                _maneurCantStartStarbaseOffParent.SetActive(
                    _model.BaseModel.IsOwn && !PlayerModel.CurrPlayer.GetBaseModel(_model.BaseModel.id).Starbase.Switch.Enabled
                );
            }

            // Reads activeSelf just set above, so it must stay after that block. It is visible
            // only in the replace case, where start-new shows while a maneuver exists.
            if (_maneurStartNewParent != null && _maneurDontStartNewParent != null) {
                _maneurDontStartNewParent.SetActive(_maneurStartNewParent.activeSelf && maneur.CurrManeur != null);
            }

            if (_maneurAccelerateParent != null) {
                _maneurAccelerateParent.SetActive(
                    maneur.CurrManeur != null 
                    && _model.BaseModel.IsOwn
                    && !maneur.CurrManeur.Accelerated
                );
            }

            if (_flightTargetParent != null) {
                if (maneur.CurrManeur == null || maneur.CurrManeur.TargetLocation == null) {
                    _flightTargetParent.SetActive(false);
                }
                else {
                    _flightTargetParent.SetActive(true);
                    if (_flightTargetCoo != null) {
                        _flightTargetCoo.text = maneur.CurrManeur.TargetLocation.ToFormattedString();
                    }
                }
            }

            if (_flightRemainingTime != null) {
                _flightRemainingTime.gameObject.SetActive(maneur.CurrManeur != null);
                if (maneur.CurrManeur != null) {
                    // Recomputed every frame from the maneuver end time minus the current server
                    // tick, so the label counts down.
                    _flightRemainingTime.text = (maneur.CurrManeur.EndTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString();
                }
            }
        }

        /// <summary>
        /// Without both plus/minus controls, neither the coordinate input nor the price
        /// subscription is set up.
        /// </summary>
        private void InitFlightToCoo()
        {
            if (_XPlusMinus == null || _YPlusMinus == null)
                return;
            _XPlusMinus.Subscribe(OnXIncreased, OnXDecreased, null);
            _YPlusMinus.Subscribe(OnYIncreased, OnYDecreased, null);

            AsteroidMovementView.OnFlightPriceFromServerReceived += OnFlightPriceFromServerReceived;
        }

        /// <summary>
        /// Handler for a static event, so it runs for any flight-price reply delivered while this
        /// view exists, and it writes straight to the three price labels.
        /// </summary>
        private void OnFlightPriceFromServerReceived(long duration, int energy, int minerals)
        {
            _flightMineralsPrice.text = minerals.ToString();
            _flightEnergyPrice.text = energy.ToString();
            _flightDurationPrice.text = duration.ToDayHourMinutesSecondsString();
        }

        /// <summary>
        /// On the first call after enable, or whenever no target is set, it keeps an existing
        /// target or falls back to (0, 0) and starts a price request. X shows Longitude and Y shows
        /// Latitude, rounded to whole numbers.
        /// </summary>
        private void UpdatePlanFlightPanel()
        {
            if (AsteroidMovementView.plannedManeuver.TargetLocation == null || !_inited) {
                _inited = true;
                AsteroidMovementView.SetDestinationCoo(AsteroidMovementView.plannedManeuver.TargetLocation ?? new OortLocationModel(0, 0));

                AsteroidMovementView.StartWaitingToUpdatePriceToPoint2(_priceWaiting);
            }

            _XFlightTarget.text = Mathf.RoundToInt(AsteroidMovementView.plannedManeuver.TargetLocation.Longitude).ToString();
            _YFlightTarget.text = Mathf.RoundToInt(AsteroidMovementView.plannedManeuver.TargetLocation.Latitude).ToString();
        }

        private void OnXIncreased(int delta)
        {
            OnFlightTargetCooInputChanged(delta, 0);
        }

        private void OnXDecreased(int delta)
        {
            OnFlightTargetCooInputChanged(-delta, 0);
        }

        private void OnYIncreased(int delta)
        {
            OnFlightTargetCooInputChanged(0, delta);
        }

        private void OnYDecreased(int delta)
        {
            OnFlightTargetCooInputChanged(0, -delta);
        }

        /// <summary>
        /// Shifts the current target, which UpdatePlanFlightPanel guarantees is set. For example,
        /// target (12, 5) with an X increase of 3 becomes (15, 5). Each step restarts the price
        /// waiting.
        /// </summary>
        private void OnFlightTargetCooInputChanged(int xShift, int yShift)
        {
            AsteroidMovementView.SetDestinationCoo(
                new OortLocationModel(AsteroidMovementView.plannedManeuver.TargetLocation.Longitude + xShift, AsteroidMovementView.plannedManeuver.TargetLocation.Latitude + yShift)
            );

            AsteroidMovementView.StartWaitingToUpdatePriceToPoint2(_priceWaiting);
        }

        /// <summary>
        /// The maneuvering popup closes only on success. The embedded view returns to Info whether
        /// or not the flight started.
        /// </summary>
        public void OnStartFlightPressed()
        {
            _startFlightWaiting.ShowWaiting();
            AsteroidMovementView.StartFlightToCoo(
                _model.AsteroidId, 
                AsteroidMovementView.plannedManeuver.TargetLocation,
                success => {
                    _startFlightWaiting.Hide();
                    if (_onlyManeuringWindow) {
                        if (success) {
                            PopUpController.Instance.closePopup();
                        }
                    }
                    else {
                        _panel = Panels.Info;
                        UpdateMovement();
                    }
                }
            );
        }
        #endregion

        /// <summary>
        /// Clearing the flight target makes the shared planned maneuver a pure bearing/speed plan.
        /// Current and planned vectors are drawn side by side, with speeds normalised by MaxSpeed.
        /// </summary>
        private void UpdatePlanManeurPanel()
        {
            if (AsteroidMovementView.plannedManeuver.TargetLocation != null) {
                AsteroidMovementView.SetDestinationCoo(null);
            }
            var maneur = _model.BaseModel.Movement;

            _plannedManeurAngle.text = AsteroidMovementView.plannedManeuver.EndBearing.ToString();
            AsteroidMovementView.UpdateBearingArrow(_plannedManeurCurrArrow, _plannedManeurArrowParent, maneur.CurrBearing, maneur.CurrSpeed);
            AsteroidMovementView.UpdateBearingArrow(_plannedManeurDestArrow, _plannedManeurArrowParent, AsteroidMovementView.plannedManeuver.EndBearing, AsteroidMovementView.plannedManeuver.EndSpeed);
            _plannedManeurCurrSpeed.sliderValue = maneur.CurrSpeed / (float)MaxSpeed;
            _plannedManeurCurrSpeedLabel.text = maneur.CurrSpeed.ToString();
            _plannedManeurDestSpeed.sliderValue = AsteroidMovementView.plannedManeuver.EndSpeed / (float)MaxSpeed;
            _plannedManeurDestSpeedLabel.text = AsteroidMovementView.plannedManeuver.EndSpeed.ToString();
            _plannedManeurEnergyPrice.text = AsteroidMovementView.plannedManeuver.EnergyConsumption.ToString();
            _plannedManeurDurationPrice.text = OortUtils.getManeuverTime(AsteroidMovementView.plannedManeuver, OortCloudConfig.Instance).ToDayHourMinutesSecondsString();
            _plannedManeurMineralsPrice.text = AsteroidMovementView.CalcManeurMineralsPrice().ToString();
        }

        /// <summary>
        /// Converts the slider back to a whole speed. For example, slider 0.64 gives
        /// RoundToInt(6.4) = 6, which is stored in the plan for this asteroid.
        /// </summary>
        public void OnPlannedSpeedSliderChanged()
        {
            var destSpeed = Mathf.RoundToInt(_plannedManeurDestSpeed.sliderValue * MaxSpeed);
            AsteroidMovementView.SetPlannedSpeed(destSpeed, _model.AsteroidId);
        }

        /// <summary>
        /// Dragging in the touch area is turned into an angle and stored as the plan's end bearing;
        /// the panel shows it on the next frame.
        /// </summary>
        private void OnAngleChangedByDragging(Vector2 position)
        {
            var angle = AsteroidMovementView.GetAngleFromTouchArea(position);
            AsteroidMovementView.SetPlannedAngle(angle);
        }

        /// <summary>
        /// Minerals are checked before energy, and either shortfall shows an alert and sends
        /// nothing. The callback returns to Info and, in the maneuvering popup, closes it
        /// regardless of success.
        /// </summary>
        public void OnStartManeurPressed()
        {
            var ourEntity = PlayerModel.CurrPlayer.GetBaseModel(_model.AsteroidId) as BaseModel2;

            if (!ourEntity.EnoughResources(EntityType.Minerals, AsteroidMovementView.CalcManeurMineralsPrice())) {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_MINERALS");
                return;
            }
            if (!ourEntity.EnoughResources(EntityType.Energy, AsteroidMovementView.plannedManeuver.EnergyConsumption)) {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_ENERGY");
                return;
            }

            _startManeurWaiting.ShowWaiting();
            AsteroidMovementView.StartNormalManeur(_model.AsteroidId, AsteroidMovementView.plannedManeuver, success => {
                _startManeurWaiting.Hide();
                _panel = Panels.Info;
                if (_onlyManeuringWindow) {
                    PopUpController.Instance.closePopup();
                }
                else {
                    UpdateMovement();
                }
            });
        }

        /// <summary>
        /// Keeps the Info panel but lets the start-new block appear over the running maneuver.
        /// </summary>
        public void OnReplaceManeurPressed()
        {
            _replaceManeurPressed = true;
            UpdateMovement();
        }

        /// <summary>
        /// Embedded views drop replace mode and return to Info. The dedicated popup instead closes
        /// and puts the camera back to inspection distance.
        /// </summary>
        public void OnCancelPlanManeurPressed()
        {
            if (!_onlyManeuringWindow) {
                _replaceManeurPressed = false;
                _panel = Panels.Info;
                UpdateMovement();
            }
            else {
                PopUpController.Instance.closePopup();
                OortView2.Instance.SetCameraState(OortCameraController.DistanceState.Inspection);
            }
        }

        /// <summary>
        /// In separate-window mode this popup closes first, and the dedicated popup then opens
        /// straight onto the maneuver panel.
        /// </summary>
        public void OnPlanManeurPressed()
        {
            if (!_maneurInSeparateWindow) {
                _panel = Panels.StartManeur;
                _replaceManeurPressed = false;
                UpdateMovement();
            }
            else {
                PopUpController.Instance.closePopup();
                ShowManeuring(_model, maneurOrFlight:true);
            }
        }

        public void OnPlanFlightPressed()
        {
            if (!_maneurInSeparateWindow) {
                _panel = Panels.StartFlight;
                _replaceManeurPressed = false;
                UpdateMovement();
            }
            else {
                PopUpController.Instance.closePopup();
                ShowManeuring(_model, maneurOrFlight:false);
            }
        }

        /// <summary>
        /// The spinner is hidden whatever the outcome of the confirmed acceleration.
        /// </summary>
        public void OnAccelerateManeurPressed()
        {
            _accelerateWaiting.ShowWaiting();
            AsteroidMovementView.AccelerateManeurAfterConfirmation(success => {
                _accelerateWaiting.Hide();
            });
        }

        public void OnManeurPhasesInfoClick()
        {
            AsteroidMovementView.ShowManeurPhasesInfo();
        }

        /// <summary>
        /// Moves the camera to Oort distance, opens the maneuvering popup prefab and shows the
        /// asteroid in it. UpdateView runs before the panel is chosen so that _model is set, and
        /// the name and icon are refreshed again last.
        /// </summary>
        public static void ShowManeuring(OortAsteroidModel asteroid, bool maneurOrFlight)
        {
            OortView2.Instance.SetCameraState(OortCameraController.DistanceState.Oort);
            var showPopupResult = PopUpController.Instance.showPopUp("OortCloud/AsteroidManeuringPopup");
            var comp = showPopupResult.GetComponent<OortAsteroidUIView>();
            comp.UpdateView(asteroid);
            if (maneurOrFlight) {
                comp.OnPlanManeurPressed();
            }
            else {
                comp.OnPlanFlightPressed();
            }
            comp.UpdateAsterNameIco();
        }

        private void UpdateAsterNameIco()
        {
            if (_asterIco != null) {
                _asterIco.spriteName = _model.Ico;
            }
            if (_asterName != null) {
                _asterName.text = _model.BaseModel.BaseName;
            }
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// While the dedicated popup is open, a change of AsteroidMovementView.OwnSelectedBase away
        /// from the observed asteroid closes it.
        /// </summary>
        private void UpdateOnlyManeuring()
        {
            if (_onlyManeuringWindow && (_observedOwnAsteroid != AsteroidMovementView.OwnSelectedBase)) {
                PopUpController.Instance.closePopup();
            }
        }

        /// <summary>
        /// Discards the shared planned maneuver held in AsteroidMovementView.
        /// </summary>
        private void OnPopupClosed()
        {
            AsteroidMovementView.DestroyPlannedManeur();
        }
    }
}
