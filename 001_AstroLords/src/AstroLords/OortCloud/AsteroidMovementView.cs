/*
 * Drives the Oort-cloud movement panel for the selected asteroid: it shows the current maneuver,
 * lets the owner plan a speed and bearing change or a flight to coordinates, and sends those
 * requests to the server. Every redraw goes through UpdateView, which picks a tab and fills its
 * widgets from the selected base's movement model or, for a foreign asteroid, from its reduced
 * movement storage. The planned maneuver, its prices and the one-second price-request timer are
 * static, so static entry points work without a visible panel, and Instance lets them redraw the
 * panel when one is enabled. Drag areas, the selection-change event and the own asteroid's
 * movement observer all feed back into UpdateView. Server responses deduct the stored price from
 * the base and replace its maneuver with the one returned.
 */
using UnityEngine;
using System;
using AstroLords.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Net;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Services;
using Assets.Scripts.AstroLords;
using AstroLords.MapTile;
using AstroLords.UI.Oort;

#pragma warning disable 0649 // Field is never assigned to, and will always have its default value warning

namespace AstroLords.OortCloud
{
    /// <summary>
    /// Observes the owned asteroid's movement model, so any movement change redraws the whole panel
    /// through UpdateView.
    /// </summary>
    public class AsteroidMovementView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Seconds the price timer waits after the last destination change before asking the server
        /// for a flight-to-point price.
        /// </summary>
        public const float WaitingBeforeUpdatingPriceFromServerDuration = 1f;
        /// <summary>
        /// Shared draft maneuver, held across panel instances and replaced only through
        /// SetPlannedManeuver, which destroys the previous draft first.
        /// </summary>
        public static ManeurModel plannedManeuver;
        
        /// <summary>
        /// Only one tab is visible at a time; Nube is chosen by InitTabs and hides all three
        /// maneuver tabs behind a tip.
        /// </summary>
        enum TabsEnum { CurrManeur, PlanManeur, PlanManeurToPoint, Nube }
        
        /// <summary>
        /// Hover objects are shown for tabs that are not selected; the selected tab's hover object
        /// is hidden.
        /// </summary>
        [SerializeField] GameObject _hoverCurrManeurTab;
        [SerializeField] GameObject _hoverPlanManeurTab;
        [SerializeField] GameObject _hoverPlanManeurToPointTab;
        
        [SerializeField] GameObject _CurrManeurTab;
        [SerializeField] GameObject _PlanManeurTab;
        [SerializeField] GameObject _PlanManeurToPointTab;

        [SerializeField] GameObject _nubeTip;

        /// <summary>
        /// Read by UpdateView to pick which Show...Tab method fills the panel.
        /// </summary>
        TabsEnum _selectedTab;
        
        /// <summary>
        /// The base whose movement model currently has this view as an observer, or null; kept so
        /// the observer can be removed when the selection changes or the panel is disabled.
        /// </summary>
        IReadonlyBaseModel _observedOwnAsteroid;

        [SerializeField] UILabel _formattedSpeed;
        [SerializeField] UILabel _formattedBearing;
        
        [SerializeField] UITouchArea _speedDraggingArea;
        [SerializeField] UITouchArea _angleDraggingArea;
        [SerializeField] UIInput _angleInput;

        [SerializeField] UILabel _cannonsCount;
        [SerializeField] UILabel _radarsCount;
        [SerializeField] UILabel _shellsCount;

        [SerializeField] GameObject _curentAndPlanToPointUI;
        [SerializeField] GameObject _currentManuerUI;
        [SerializeField] GameObject _currentManuerNotEnoughAccessLevel;
        // этот объект является родителем компонентов ui, который отображается при наличии у астероида выключенной станции.  
        [SerializeField] GameObject _ownStarbaseOffParent;
        [SerializeField] GameObject _plannedManuerUI;

        [SerializeField] UILabel _currSpeedLabel;
        [SerializeField] Transform _currSpeedArrow;
        [SerializeField] UILabel _plannedSpeedLabel;
        [SerializeField] Transform _plannedSpeedArrow;
        [SerializeField] UISprite _asteroidIcon;
        [SerializeField] UILabel _asteroidName;
        
        /** Reference to the game object representing the current heading of this unit */
        [SerializeField] Transform _currAngle;
        /** Reference to the game object representing the planned destination for this unit*/
        [SerializeField] Transform _targetAngle;
        /** Reference to the game object representing the center of a compass*/
        [SerializeField] Transform _centerAngle;
        
        [SerializeField] UILabel _currManeurSpendingEnergyLabel;
        [SerializeField] TimeDateLabel _currManeurRemainingTimeLabel;

        [SerializeField] UILabel _currManeurTargetXLabel;
        [SerializeField] UILabel _currManeurTargetYLabel;
        [SerializeField] GameObject _currManeurTargetUI;
        [SerializeField] GameObject _currManeurRemainingTimeUI;
        
        [SerializeField] UILabel _currManeurTitleLabel;
        [SerializeField] UILabel _currManeurDurationLabel;
        [SerializeField] GameObject _currManeurBoostButton;

        [SerializeField] UILabel _planManeurTitleLabel;
        [SerializeField] UILabel _planManeurDurationLabel;
        [SerializeField] UILabel _planManeurButtonLabel;
        
        [SerializeField] UILabel _plannedManeurEnergySpendingLabel;
        [SerializeField] UILabel _plannedManeurMineralsSpendingLabel;
        [SerializeField] TimeDateLabel _plannedManeurDurationSpendingLabel;

        [SerializeField] GameObject _planManeurToPointUI;
        [SerializeField] GameObject _startManeurButton;

        [SerializeField] UIInput _XInputLabel;
        [SerializeField] UIInput _YInputLabel;
        
        /// <summary>
        /// Re-entry guard for OnChangedDestinationCoo, which calls UpdateView and so rewrites the
        /// X/Y input texts itself.
        /// </summary>
        bool _programmaticalChangeDestinationCoo;
        
        /// <summary>
        /// Countdown in seconds before the point price is requested; any negative value means no
        /// request is pending, and -1 is the idle start state.
        /// </summary>
        static float _remainingTimeBeforeUpdatingPriceFromServer = -1;
        
        // отображает занятость во время отправки запроса о стоимости маневра до точки
        [SerializeField] WaitingArrowWithBlackout _getPriceFromServerWaiting;
        
        [SerializeField] UISprite _toPointPhasesLabel;
        [SerializeField] UILabel _currPhaseDescription;
        /// <summary>
        /// Placeholder shown in price labels when there is no planned change to price.
        /// </summary>
        static string EmptyText = "---";

        /// <summary>
        /// Last bearing and speed sampled from the running maneuver; UpdateCurrBearingShift redraws
        /// only when either one changes.
        /// </summary>
        int _prevBearing;
        int _prevSpeed;
        
        /// <summary>
        /// Raised with duration in milliseconds, energy and minerals after a point price arrives,
        /// whether or not a panel is open.
        /// </summary>
        public static event Action<long, int, int> OnFlightPriceFromServerReceived;
        
        void IObserver.UpdateData(IObservable data) => UpdateView();

        /// <summary>
        /// Latest maneuver prices, written both by the local calculation in
        /// UpdatePlannedManeurPrice and by the server's point price, and read when starting a
        /// maneuver and when deducting minerals afterwards.
        /// </summary>
        public static long plannedManeurDuration { get; private set; }
        public static int plannedManeurNeededEnergy { get; private set; }
        public static int plannedManeurNeededMinerals { get; private set; }
        static DateTime plannedManeurDurationInDateTime;
        
        /// <summary>
        /// Предварительно рассчитанные сообщение уже не нужны и их стоит сразу удалять
        /// </summary>
        public static void DestroyPlannedManeur()
        {
            // Does nothing when there is no draft, so it can be called freely; otherwise it
            // destroys the model, clears the field and tells TrajectoryPreview so the drawn path
            // goes away.
            if (plannedManeuver != null)
            {
                plannedManeuver.Destroy();
                plannedManeuver = null;
                TrajectoryPreview.OnPlannedManeurChanged();
            }
        }
        
        void InitTabs()
        {
            // The Nube tab is chosen only here at enable time; the tab-press handlers choose among
            // the other three.
            _selectedTab = ScienceService.instance.isOwnNube ? TabsEnum.Nube : TabsEnum.CurrManeur;
            UpdateTabButtons();
        }
        
        void UpdateTabButtons()
        {
            // With no asteroid selected every tab is hidden and all hovers shown, so nothing is
            // highlighted.
            if (IsNotAsteroidSelected())
            {
                _hoverCurrManeurTab.SetActive(true);
                _hoverPlanManeurTab.SetActive(true);
                _hoverPlanManeurToPointTab.SetActive(true);
                
                _CurrManeurTab.SetActive(false);
                _PlanManeurTab.SetActive(false);
                _PlanManeurToPointTab.SetActive(false);
                
                _nubeTip.SetActive(false);
                
                _curentAndPlanToPointUI.SetActive(false);
                return;
            }
            
            if (_selectedTab == TabsEnum.Nube)
            {
                _hoverCurrManeurTab.SetActive(true);
                _hoverPlanManeurTab.SetActive(true);
                _hoverPlanManeurToPointTab.SetActive(true);
                
                _CurrManeurTab.SetActive(false);
                _PlanManeurTab.SetActive(false);
                _PlanManeurToPointTab.SetActive(false);
                
                _nubeTip.SetActive(true);
                
                _curentAndPlanToPointUI.SetActive(false);
                return;
            }
            
            _nubeTip.SetActive(false);

            // Foreign asteroids can only be viewed, so only the current-maneuver tab is shown for
            // them.
            if (!OwnBaseSelected)
            {
                _CurrManeurTab.SetActive(true);
                _PlanManeurTab.SetActive(false);
                _PlanManeurToPointTab.SetActive(false);
            }
            else
            {
                _CurrManeurTab.SetActive(true);
                _PlanManeurTab.SetActive(true);
                _PlanManeurToPointTab.SetActive(true);
            }

            // No case handles Nube, because that tab returned earlier.
            switch (_selectedTab)
            {
                case TabsEnum.CurrManeur:
                    _hoverCurrManeurTab.SetActive(false);
                    _hoverPlanManeurTab.SetActive(true);
                    _hoverPlanManeurToPointTab.SetActive(true);
                    break;
                
                case TabsEnum.PlanManeur:
                    _hoverCurrManeurTab.SetActive(true);
                    _hoverPlanManeurTab.SetActive(false);
                    _hoverPlanManeurToPointTab.SetActive(true);
                    break;
                 
                case TabsEnum.PlanManeurToPoint:
                    _hoverCurrManeurTab.SetActive(true);
                    _hoverPlanManeurTab.SetActive(true);
                    _hoverPlanManeurToPointTab.SetActive(false);
                    break;
            }
        }

        void OnCurrManeurTabPressed()
        {
            SelectTab(TabsEnum.CurrManeur);
        }
        
        void OnPlanManeurTabPressed()
        {
            SelectTab(TabsEnum.PlanManeur);
        }
        
        void OnPlanManeurToPointTabPressed()
        {
            SelectTab(TabsEnum.PlanManeurToPoint);
        }

        void SelectTab(TabsEnum tab)
        {
            // Any request from a panel without an owned base is turned into the current-maneuver
            // tab; with an owned base the requested tab is kept, and the redraw follows either
            // way.
            if (!OwnBaseSelected)
            {
                _selectedTab = TabsEnum.CurrManeur;
            }
            else
            {
                _selectedTab = tab;
            }
            
            UpdateView();
        }

        public void OnTweenScaleFinished()
        {
            UpdateView();
        }
        
        public static AsteroidMovementView Instance { get; private set; }

        void OnEnable()
        {
            // Instance is set before the first redraw so static paths reached during it, such as
            // the price timer, find this panel.
            Instance = this;
            InitTabs();
            UpdateView();
            // Subscribing after UpdateView means the movement observer is attached to whatever
            // base was selected at enable time.
            Subscribe();
        }

        void OnDisable()
        {
            // Clearing Instance makes the static entry points stop redrawing a disabled panel; the
            // static draft and price timer stay as they are.
            Instance = null;
            Unsubscribe();
            HideSpeedBearing();
        }
        
        /// <summary>
        /// Non-null only when the selected object is flagged as the player's own asteroid; it then
        /// returns the player's full base model, whose Movement holds the current maneuver.
        /// </summary>
        public static IReadonlyBaseModel OwnSelectedBase {
            get
            {
                if(OortView2.Instance == null || OortView2.Instance.SelectedObject == null || !OortView2.Instance.SelectedObject.IsOwnAsteroid) return null;
                return PlayerModel.CurrPlayer.GetBaseModel(OortView2.Instance.SelectedObject.AsteroidModel.AsteroidId);
            }
        }

        /// <summary>
        /// Returns the diplomacy view of any selected asteroid, own or foreign; foreign ones expose
        /// only movementStorage speed and bearing.
        /// </summary>
        public static DiplomacyBaseInfo SelectedBase
        {
            get
            {
                if (OortView2.Instance == null || OortView2.Instance.SelectedObject == null || OortView2.Instance.SelectedObject.AsteroidModel == null) return null;
                return OortView2.Instance.SelectedObject.AsteroidModel.BaseModel;
            }
        }

        bool IsNotAsteroidSelected() => (SelectedBase == null);

        void Update()
        {
            // Per-frame work runs only for an owned base outside scene changes, so the static
            // price timer also pauses while no owned base is selected.
            if(Scene.IsSceneChanging) return;
            if(OwnSelectedBase == null) return;
            
            UpdateCurrManeurRemainingTime();
            UpdateWaitingToUpdatePriceToPoint();
            
            UpdateCurrBearingShift();
        }

        public void UpdateView()
        {
            // Tab buttons, defense counts and the speed/bearing header are refreshed on every tab
            // before the tab-specific filling.
            UpdateTabButtons();
            UpdateDefensePanel();
            UpdateFormattedSpeedBearing();
            
            switch (_selectedTab)
            {
                case TabsEnum.CurrManeur:
                    ShowCurrManeurTab();
                    break;
                
                case TabsEnum.PlanManeur:
                    ShowPlanManeurTab();
                    break;
                
                case TabsEnum.PlanManeurToPoint:
                    ShowPlanManeurToPointTab();
                    break;
            }
        }

        /// <summary>
        /// Static callers use this to redraw only when a panel is enabled.
        /// </summary>
        public static void UpdateInstanceView()
        {
            if (Instance != null) Instance.UpdateView();
        }

        void Subscribe()
        {
            // Attaches the observer to the base selected now; later selection changes rebind it
            // through OnSelectedObjChanged.
            UpdateSelectedAsteroidMovementSubscription();
            
            _speedDraggingArea.OnPositionChanged += OnSpeedPositionChangedByDragging;
            _angleDraggingArea.OnPositionChanged += OnBearingPositionChangedByDragging;
            
            OortView2.OnSelectedObjectChanged += OnSelectedObjChanged;
        }
        
        void Unsubscribe()
        {
            _speedDraggingArea.OnPositionChanged -= OnSpeedPositionChangedByDragging;
            _angleDraggingArea.OnPositionChanged -= OnBearingPositionChangedByDragging;
            
            OortView2.OnSelectedObjectChanged -= OnSelectedObjChanged;
            
            // Removes the movement observer so a disabled panel no longer receives model updates.
            if(_observedOwnAsteroid != null)
            {
                _observedOwnAsteroid.Movement.RemoveObserver(this);
                _observedOwnAsteroid = null;
            }
        }
        
        void UpdateSelectedAsteroidMovementSubscription()
        {
            IReadonlyBaseModel ownSelectedBase = OwnSelectedBase;
            // A reference comparison: when the same base is still selected the existing observer
            // is kept and nothing is re-added.
            if (_observedOwnAsteroid == OwnSelectedBase)
                return;
            
            if (_observedOwnAsteroid != null)
            {
                _observedOwnAsteroid.Movement.RemoveObserver(this);
                _observedOwnAsteroid = null;
            }
            
            // Null when a foreign asteroid or nothing is selected, in which case no observer is
            // attached.
            _observedOwnAsteroid = ownSelectedBase; 
            if (_observedOwnAsteroid != null)
                _observedOwnAsteroid.Movement.AddObserver(this);
        }
        
        void UpdateFormattedSpeedBearing()
        {
            UpdateFormattedSpeedBearing(_formattedSpeed, _formattedBearing);
        }
        
        /// <summary>
        /// Public and static so another panel can fill its own labels; with no selection both
        /// labels are hidden rather than emptied.
        /// </summary>
        public static void UpdateFormattedSpeedBearing(UILabel formattedSpeed, UILabel formattedBearing)
        {
            if (SelectedBase == null) {
                formattedSpeed.gameObject.SetActive(false);
                formattedBearing.gameObject.SetActive(false);
                return;
            }
            
            formattedSpeed.gameObject.SetActive(true);
            formattedBearing.gameObject.SetActive(true);
            
            formattedSpeed.text = GetFormattedSpeed;
            formattedBearing.text = GetFormattedBearing;
        }

        /// <summary>
        /// Own base with a running maneuver shows start and end, e.g. speeds 3 and 7 give "3&gt;7";
        /// with no maneuver it shows the current value, a foreign asteroid shows its stored value,
        /// and nothing selected gives an empty string.
        /// </summary>
        static string GetFormattedSpeed
        {
            get
            {
                if (OwnSelectedBase != null)
                {
                    if (OwnSelectedBase.Movement.CurrManeur == null)
                    {
                        return string.Format("{0:N0}", OwnSelectedBase.Movement.CurrSpeed);
                    }
                    
                    return string.Format("{0:N0}>{1:N0}", OwnSelectedBase.Movement.CurrManeur.StartSpeed, OwnSelectedBase.Movement.CurrManeur.EndSpeed);
                }

                if (SelectedBase != null)
                {
                    return string.Format("{0:N0}", SelectedBase.movementStorage.speed);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Same rules as GetFormattedSpeed, applied to bearing, e.g. 90 turning to 180 shows
        /// "90&gt;180".
        /// </summary>
        static string GetFormattedBearing
        {
            get
            {
                if (OwnSelectedBase != null)
                {
                    if (OwnSelectedBase.Movement.CurrManeur == null)
                    {
                        return string.Format("{0:N0}", OwnSelectedBase.Movement.CurrBearing);
                    }
                    
                    return string.Format("{0:N0}>{1:N0}", OwnSelectedBase.Movement.CurrManeur.StartBearing, OwnSelectedBase.Movement.CurrManeur.EndBearing);
                }

                if (SelectedBase != null)
                {
                    return string.Format("{0:N0}", SelectedBase.movementStorage.bearing);
                }

                return string.Empty;
            }
        }

        void HideSpeedBearing()
        {
            _formattedSpeed     .gameObject.SetActive(false);
            _formattedBearing   .gameObject.SetActive(false);
        }

        void OnSpeedPositionChangedByDragging(Vector2 position)
        {
            // Dragging does nothing on foreign asteroids.
            if (!OwnBaseSelected)
            {
                return;
            }
            
            // The draft must exist before SetPlannedSpeed reads its start and end values.
            GeneratePlannedManeurIfNotExist();
            
            // Maps the vertical drag from -1..1 onto 0..maxAsteroidSpeed, e.g. y = 0.2 with a max
            // of 10 gives 0.6 * 10 = 6, then caps it at the selected base's own maximum.
            float maxSpeed = ((position.y + 1) / 2) * OortCloudConfig.Instance.maxAsteroidSpeed;
            maxSpeed = Mathf.Min(maxSpeed, OortModel.Instance.maxSpeedByBaseId(SelectedBase.id));
            SetPlannedSpeed(Mathf.RoundToInt(maxSpeed), BaseView2.ShownBase.Id);
            
            // SelectTab already redraws, so the explicit UpdateView is needed only when the tab
            // stays the same.
            if (_selectedTab != TabsEnum.PlanManeur)
                SelectTab(TabsEnum.PlanManeur);
            else
                UpdateView();
        }

        /// <summary>
        /// Requires a non-null draft; keeps its start values and end bearing, caps the speed at the
        /// base's maximum, and drops any target point, so it always produces a plain speed/bearing
        /// maneuver.
        /// </summary>
        public static void SetPlannedSpeed(int plannedSpeed, long baseId)
        {
            int maxSpeed = OortModel.Instance.maxSpeedByBaseId(baseId);

            //планируемая скорость оказалась выше положенной для рассчитываения цен- установка на максимально возможной
            plannedSpeed = Mathf.Min(maxSpeed, plannedSpeed);
            // The new model's arguments are read from the old draft before SetPlannedManeuver
            // destroys it.
            SetPlannedManeuver(new ManeurModel(plannedManeuver.StartBearing, plannedManeuver.StartSpeed,
                plannedManeuver.EndBearing, Mathf.RoundToInt(plannedSpeed), null));
        }
        
        void OnBearingPositionChangedByDragging(Vector2 position)
        {
            if(!OwnBaseSelected) return;
            GeneratePlannedManeurIfNotExist();
            // Goes through the private setter, which also switches to the plan tab.
            SetPlannedAnglePrivate(GetAngleFromTouchArea(position));
        }
        
        /// <summary>
        /// Turns the drag vector's angle into a bearing by negating it and adding 90, the inverse
        /// of the -bearing + 90 used to place the compass arrows, then normalizes and rounds it to
        /// whole degrees.
        /// </summary>
        public static int GetAngleFromTouchArea(Vector2 dragPos)
        {
            return Mathf.RoundToInt(MathUtil.clampAngle(-VectorUtils.angle(Vector3.zero, dragPos) + 90));
        }

        /// <summary>
        /// Ignored for foreign asteroids; otherwise keeps the draft's bearings and speeds and sets
        /// the target, and a null pos yields a draft with no target.
        /// </summary>
        public static void SetDestinationCoo(IReadonlyOortLocationModel pos)
        {
            if(!OwnBaseSelected) return;

            GeneratePlannedManeurIfNotExist();
            
            SetPlannedManeuver(
                new ManeurModel(plannedManeuver.StartBearing, plannedManeuver.StartSpeed, 
                                plannedManeuver.EndBearing, plannedManeuver.EndSpeed,
                                pos)); // can be null    
            
            if (pos != null)
            {
                // A copy is highlighted here, replacing the highlight that SetPlannedManeuver set
                // from pos itself.
                var pos2 = new OortLocationModel(pos.Longitude, pos.Latitude);
                OortHighlightManager.Instance.HighlightedPos = pos2;
            }

            // The draft is updated even with no panel open; the tab switch and redraw happen only
            // when one exists.
            if (Instance != null)
            {
                Instance.SelectTab(TabsEnum.PlanManeurToPoint);
                Instance.UpdateView();
            }
        }


        void SetSpeedArrowYPosition(Transform transform, float speed)
        {
            // Arrow height is -74 plus 14 per speed unit, e.g. speed 5 gives -74 + 70 = -4; the
            // Max keeps negative speeds at the -74 floor.
            const float yMinValue = -74f;
            const float speedCoef = 14f;
            
            GameObjectUtils.setLocalYPosition(transform, Mathf.Max(yMinValue + speed * speedCoef, yMinValue));
        }

        /// <summary>
        /// Seeds the draft from the owned base's current state, so start and end match and the
        /// draft means "no change"; an existing draft or a foreign selection leaves everything as
        /// it is.
        /// </summary>
        public static void GeneratePlannedManeurIfNotExist()
        {
            if (OwnSelectedBase != null)
            {
                if (plannedManeuver == null)
                {
                    SetPlannedManeuver(new ManeurModel(OwnSelectedBase.Movement.CurrBearing, 
                                OwnSelectedBase.Movement.CurrSpeed, 
                                OwnSelectedBase.Movement.CurrBearing, 
                                OwnSelectedBase.Movement.CurrSpeed, 
                                null));
                }
            }
        }

        /// <summary>
        /// Keeps end speed, sets the end bearing and drops any target point, then shows the plan
        /// tab.
        /// </summary>
        void SetPlannedAnglePrivate(int angle)
        {
            if(!OwnBaseSelected) return;
            
            GeneratePlannedManeurIfNotExist();

            SetPlannedManeuver(new ManeurModel(plannedManeuver.StartBearing, plannedManeuver.StartSpeed, 
                                angle, plannedManeuver.EndSpeed, null));
            
            if(_selectedTab != TabsEnum.PlanManeur)
                SelectTab(TabsEnum.PlanManeur);
            else
                UpdateView();
        }

        /// <summary>
        /// Static version without the tab switch; the caller must make sure the draft exists, since
        /// its fields are read here.
        /// </summary>
        public static void SetPlannedAngle(int angle)
        {
            SetPlannedManeuver(new ManeurModel(plannedManeuver.StartBearing, plannedManeuver.StartSpeed, 
                angle, plannedManeuver.EndSpeed, null));
        }
        
        public void OnBearingInput()
        {
            int angle;
            // Non-numeric text is ignored and leaves the draft unchanged.
            if (!Int32.TryParse(_angleInput.text, out angle)) return;
            
            SetPlannedAnglePrivate(angle);
        }

        /// <summary>
        /// Plan tabs show the draft's end bearing; the current tab, or no draft, shows the own
        /// base's bearing, or the stored bearing for a foreign asteroid.
        /// </summary>
        void UpdateAngleLabel()
        {
            if (SelectedBase == null) return;
            
            float angle;
            if (plannedManeuver != null && _selectedTab != TabsEnum.CurrManeur)
            {
                angle = plannedManeuver.EndBearing;
            }
            else if (OwnSelectedBase != null)
            {
                angle = OwnSelectedBase.Movement.CurrBearing;
            }
            else
            {
                angle = SelectedBase.movementStorage.bearing;
            }

            // The int cast truncates, e.g. 45.7 is shown as 45.
            UpdateAngleLabel((int)angle);
        }
        
        void UpdateAngleLabel(int angle)
        {
            _angleInput.text = MathUtil.clampAngle(angle).ToString();
        }

        void UpdateDefensePanel() 
        {
            // Without a starbase the counters are hidden and their old text is left untouched.
            bool hasStarBase = SelectedBase != null && SelectedBase.starBase != null;

            if (hasStarBase)
            {
                _radarsCount.text = SelectedBase.starBase.RepairedRadarsCount.ToString();
                _cannonsCount.text = SelectedBase.starBase
                    .RepairedCannonsCount.ToString();
                _shellsCount.text = SelectedBase.starBase.getCurrentWeaponsCount.ToString();
            }

            _radarsCount.gameObject.SetActive(hasStarBase);
            _cannonsCount.gameObject.SetActive(hasStarBase);
            _shellsCount.gameObject.SetActive(hasStarBase);
        }
        
        void ShowCurrManeurTab()
        {
            // The price spinner belongs to the point tab only, so it is hidden whenever this tab
            // is drawn.
            _getPriceFromServerWaiting.Hide();
            
            UpdateOwnStarbaseOff();
            
            // A foreign asteroid shows only the shared header panel; with nothing selected the
            // whole panel is hidden and drawing stops.
            if (!OwnBaseSelected)
            {
                if (SelectedBase == null)
                {
                    _curentAndPlanToPointUI.SetActive(false);
                    _planManeurToPointUI.SetActive(false);
                    _currentManuerUI.SetActive(false);
                    _plannedManuerUI.SetActive(false);
                    return;
                }
                
                _curentAndPlanToPointUI.SetActive(true);
                _planManeurToPointUI.SetActive(false);
                _currentManuerUI.SetActive(false);
                _plannedManuerUI.SetActive(false);
            }
            else
            {
                _currentManuerUI.SetActive(true);
            }
            
            UpdateCurrPhaseText();
            
            float currSpeed, currBearing;
            IReadonlyMovementModel movement;
            bool accessLevelIsEnoughForManuever;
            // Own bases read the live movement model; foreign ones read the reduced storage and
            // have no maneuver object.
            if (OwnSelectedBase != null)
            {
                movement = OwnSelectedBase.Movement;
                currSpeed = movement.CurrSpeed;
                currBearing = movement.CurrBearing;
                accessLevelIsEnoughForManuever = true;
            }
            else
            {
                currSpeed = SelectedBase.movementStorage.speed;
                currBearing = SelectedBase.movementStorage.bearing;
                movement = null;
                // For a foreign asteroid, zero speed and zero bearing are treated as hidden data,
                // e.g. speed 0 and bearing 0 show the not-enough-access message and hide the
                // panel, while any nonzero value shows it.
                accessLevelIsEnoughForManuever = Mathf.Abs(currSpeed) > 0 ||
                                              Mathf.Abs(currBearing) > 0;
            }

            _curentAndPlanToPointUI.SetActive(true);
            _planManeurToPointUI.SetActive(false);
            
            _currentManuerNotEnoughAccessLevel.SetActive(!accessLevelIsEnoughForManuever);
            if (!accessLevelIsEnoughForManuever)
                _curentAndPlanToPointUI.SetActive(false);

            _plannedManuerUI.SetActive(false);

            // выставление спрайта в соответствии с типом базы
            _asteroidIcon.spriteName = AtlasManager.GetBaseIconPicName(SelectedBase.Type);
            _asteroidIcon.MakePixelPerfect();
            NGUIUtils.ClampSpriteScaleRelatively(_asteroidIcon, 80f, 80f, false);

            _asteroidName.text = SelectedBase.name;
            UpdateCurrSpeedView(Mathf.RoundToInt(currSpeed));
            // Title choice: no maneuver gives a direct or drift title depending on speed below 1,
            // a maneuver with a target gives the to-point title, any other maneuver the normal
            // title.
            if (movement == null || movement.CurrManeur == null)
            {
                if(!SpeedIsDrift(currSpeed))
                {
                    _currManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_DIRECT_TITLE");
                } else {
                    _currManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_DRIFT_TITLE");
                }
            }
            else if (movement.CurrManeur.TargetLocation != null)
            {
                _currManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_TOPOINT_TITLE");
                _currManeurDurationLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_TOPOINT_DURATION");
            }
            else
            {
                _currManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_NORMAL_TITLE");
                _currManeurDurationLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_NORMAL_DURATION");
            }
            float endSpeed, endBearing;
            // Without a maneuver the target arrow and planned speed simply repeat the current
            // values.
            if (movement == null || movement.CurrManeur == null)
            {
                endSpeed = currSpeed;
                endBearing = currBearing;
            }
            else
            {
                endSpeed = movement.CurrManeur.EndSpeed;
                endBearing = movement.CurrManeur.EndBearing;
            }
            
            _plannedSpeedLabel.text = GetShownSpeed(endSpeed);

            SetSpeedArrowYPosition(_plannedSpeedArrow, endSpeed);
            // -bearing + 90 converts a compass bearing into the angle used to place the arrow, and
            // the speed sets its distance from the compass center, scaled by 6 times the arrow's
            // world scale.
            OortUtils.handlePositionByBearing(_currAngle, _centerAngle.position, -currBearing + 90, currSpeed, 6 * _currAngle.lossyScale.x);
            OortUtils.handlePositionByBearing(_targetAngle, _centerAngle.position, -endBearing + 90, endSpeed, 6 * _targetAngle.lossyScale.x);

            UpdateAngleLabel();

            UpdateCurrManeurSpentEnergy();
            UpdateCurrManeurRemainingTime();
            
            UpdateCurrManeurTargetCoo();
            
            UpdateAccelerateManeurButton();
        }

        void UpdateOwnStarbaseOff()
        {
            if (_ownStarbaseOffParent != null)
            {
                var ownBaseModel = OwnSelectedBase; 
                // The starbase-off notice shows only on the plan tabs and only for an owned base
                // whose starbase is disabled.
                _ownStarbaseOffParent.SetActive(_selectedTab != TabsEnum.CurrManeur &&
                                                ownBaseModel != null &&
                                                !ownBaseModel.Starbase.Enabled);
            }
        }
        
        void UpdateCurrSpeedView(int speed)
        {
            _currSpeedLabel.text = GetShownSpeed(speed);
            SetSpeedArrowYPosition(_currSpeedArrow, speed);
        }

        void UpdateCurrManeurSpentEnergy()
        {
            // Foreign asteroids always show 0 energy.
            int energySpending = 0;
            if (OwnSelectedBase != null)
            {
                var movement = OwnSelectedBase.Movement;
                energySpending = OwnSelectedBase.Movement.EnergyConsumption;
            }
            
            _currManeurSpendingEnergyLabel.text = energySpending.ToString();
        }

        void UpdateCurrManeurRemainingTime()
        {
            if(OortModel.Instance == null) return;
            if (OwnSelectedBase == null) return;
            if (OwnSelectedBase.Movement == null) return;
            
            var movement = OwnSelectedBase.Movement;
            
            // есть сущность только для случая доступа к своей базе
            // !!! доступ к астероидам инопланетян имеет ограничения к полям movement
            bool maneurExists = (movement.CurrManeur != null);
            _currManeurRemainingTimeUI.SetActive(maneurExists);
            if (!maneurExists) return;

            // deltaTime is maneuverTime - EndTime + serverTick, so the value passed on reduces to
            // EndTime - serverTick, e.g. end 10000 and tick 7000 leave 3000; the Max clamps a
            // finished maneuver to 0.
            long deltaTime = OortUtils.getManeuverTime(movement.CurrManeur, OortCloudConfig.Instance) - 
                             movement.CurrManeur.EndTime + AppUtils.serverTick;
            
            DateTime remainingTime = AppUtils.timeByTimestampWithoutZone(Math.Max(
                OortUtils.getManeuverTime(OwnSelectedBase.Movement.CurrManeur, OortCloudConfig.Instance) - deltaTime, 0));
            
            _currManeurRemainingTimeLabel.Value = remainingTime;
        }

        void UpdateCurrManeurTargetCoo()
        {
            if (OwnSelectedBase == null)
            {
                return;
            }
            
            // Target coordinates appear only for a running maneuver that has a target point.
            bool show = OwnSelectedBase.Movement.CurrManeur != null && OwnSelectedBase.Movement.CurrManeur.TargetLocation != null;
            _currManeurTargetUI.SetActive(show);
            
            if (!show)
            {
                return;
            }
            
            // Coordinates are truncated for display, e.g. 123.9 becomes 123.
            _currManeurTargetXLabel.text = ((int)OwnSelectedBase.Movement.CurrManeur.TargetLocation.Longitude).ToString();
            _currManeurTargetYLabel.text = ((int)OwnSelectedBase.Movement.CurrManeur.TargetLocation.Latitude).ToString();
        }
        
        void UpdateAccelerateManeurButton()
        {
            // Boosting is offered only once per maneuver: the button hides once the maneuver
            // reports Accelerated.
            bool show = OwnSelectedBase != null &&
                     OwnSelectedBase.Movement.CurrManeur != null &&
                     !OwnSelectedBase.Movement.CurrManeur.Accelerated;
            
            _currManeurBoostButton.SetActive(show);
        }
        
        /// <summary>
        /// Any speed below 1, e.g. 0.6, counts as drift.
        /// </summary>
        public static bool SpeedIsDrift(float speed)
        {
            return speed < 1;
        }

        string GetShownSpeed(float speed)
        {
            // Drift speeds show the drift title instead of a number, which keeps a near-zero value
            // from appearing as 1.
            return SpeedIsDrift(speed) ? AstroLordsLocalization.getValue("OORT_DRIFT_TITLE") : speed.ToString("N0");
        }

        void ShowPlanManeurTab()
        {
            // Planning is only for owned asteroids, so the panel is hidden for anything else.
            if (!OwnBaseSelected)
            {
                _curentAndPlanToPointUI.SetActive(false);
                _planManeurToPointUI.SetActive(false);
                _currentManuerUI.SetActive(false);
                _plannedManuerUI.SetActive(false);
                return;
            }
            
            UpdateOwnStarbaseOff();
            
            _curentAndPlanToPointUI.SetActive(true);
            _planManeurToPointUI.SetActive(false);
            _currentManuerUI.SetActive(false);
            _plannedManuerUI.SetActive(true);
            
            _getPriceFromServerWaiting.Hide();
            
            _planManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_NORMAL_TITLE");
            _planManeurDurationLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_NORMAL_DURATION");
            _planManeurButtonLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_START_MANEUR");
            
            _currSpeedLabel.text = GetShownSpeed(OwnSelectedBase.Movement.CurrSpeed);
            SetSpeedArrowYPosition(_currSpeedArrow, OwnSelectedBase.Movement.CurrSpeed);

            float plannedSpeed, plannedBearing;

            // Without a draft the planned values fall back to the current ones, which shows no
            // change.
            if (plannedManeuver == null)
            {
                plannedSpeed = OwnSelectedBase.Movement.CurrSpeed;
                plannedBearing = OwnSelectedBase.Movement.CurrBearing;
            }
            else
            {
                plannedSpeed = plannedManeuver.EndSpeed;
                plannedBearing = plannedManeuver.EndBearing;
            }

            _plannedSpeedLabel.text = GetShownSpeed(plannedSpeed);

            SetSpeedArrowYPosition(_plannedSpeedArrow, plannedSpeed);
            OortUtils.handlePositionByBearing(_currAngle, _centerAngle.position, -OwnSelectedBase.Movement.CurrBearing + 90, OwnSelectedBase.Movement.CurrSpeed,
                6 * _currAngle.lossyScale.x);

            UpdateCurrBearingArrow(Mathf.RoundToInt(OwnSelectedBase.Movement.CurrBearing), Mathf.RoundToInt(OwnSelectedBase.Movement.CurrSpeed));
            UpdatePlannedBearingArrow(Mathf.RoundToInt(plannedBearing), Mathf.RoundToInt(plannedSpeed));

            UpdateAngleLabel();
            // Computing the price also rebuilds the draft from the current state, so it runs after
            // the arrows have been placed from the draft's end values.
            UpdatePlannedManeurPrice();
        }
        
        void UpdateCurrBearingArrow (int bearing, int speed)
        {     
            UpdateBearingArrow(_currAngle, _centerAngle, bearing, speed);
        }
        
        void UpdatePlannedBearingArrow (int bearing, int speed)
        {     
            UpdateBearingArrow(_targetAngle, _centerAngle, bearing, speed);
        }
        
        public static void UpdateBearingArrow (Transform arrowParent, Transform centerAngle, int bearing, int speed)
        {
            OortUtils.handlePositionByBearing(arrowParent, 
                centerAngle.position, 
                -bearing + 90, 
                speed, 6 * arrowParent.lossyScale.x);
        }

        void UpdatePlannedManeurPrice()
        {
            if (OwnSelectedBase == null)
            {
                return;
            }
            
            IReadonlyMovementModel movement = OwnSelectedBase.Movement;
            // A draft counts as a change when no maneuver is running or its end speed or end
            // bearing differs from the running one; otherwise the price labels are blanked and the
            // start button hidden.
            bool maneuverChanged = plannedManeuver != null &&
                                   (movement.CurrManeur == null || 
                                    movement.CurrManeur.EndSpeed != plannedManeuver.EndSpeed ||
                                    movement.CurrManeur.EndBearing != plannedManeuver.EndBearing);
            
            if(!maneuverChanged)
            {
                _plannedManeurEnergySpendingLabel.text = EmptyText;
                _plannedManeurMineralsSpendingLabel.text = EmptyText;
                _plannedManeurDurationSpendingLabel.SetDefaultText();
                _startManeurButton.SetActive(false);
                return;
            }

            // The minerals price is read from the draft's end speed before the draft is rebuilt;
            // the rebuild keeps those end values, so the result is the same.
            plannedManeurNeededMinerals = CalcManeurMineralsPrice();
            // Re-anchors the draft's start on the base's current speed and bearing and drops any
            // target, so duration and energy are priced from where the asteroid actually is.
            SetPlannedManeuver(new ManeurModel(
                movement.CurrBearing,
                movement.CurrSpeed,
                plannedManeuver.EndBearing,
                plannedManeuver.EndSpeed,
                null
            ));

            // The maneuver time becomes a DateTime for the duration label, with negative times
            // clamped to 0.
            DateTime maneuverTime = AppUtils.timeByTimestampWithoutZone(Math.Max(OortUtils.getManeuverTime(plannedManeuver, OortCloudConfig.Instance), 0));
            plannedManeurDurationInDateTime = maneuverTime;
            plannedManeurNeededEnergy = plannedManeuver.EnergyConsumption;

            _plannedManeurEnergySpendingLabel.text = plannedManeurNeededEnergy.ToString();
            _plannedManeurMineralsSpendingLabel.text = plannedManeurNeededMinerals.ToString();
            
            // Red marks a cost the own base cannot currently cover.
            _plannedManeurEnergySpendingLabel.          color = OwnSelectedBase.EnoughResources(EntityType.Energy,   plannedManeurNeededEnergy)   ? Color.white : Color.red;
            _plannedManeurMineralsSpendingLabel.        color = OwnSelectedBase.EnoughResources(EntityType.Minerals, plannedManeurNeededMinerals) ? Color.white : Color.red;
            
            _plannedManeurDurationSpendingLabel.Value = plannedManeurDurationInDateTime;
            
            // Start is shown only when the draft's end differs from the current speed or bearing,
            // not merely from the running maneuver's end.
            _startManeurButton.SetActive(plannedManeuver != null && (OwnSelectedBase.Movement.CurrSpeed != plannedManeuver.EndSpeed ||
                                              OwnSelectedBase.Movement.CurrBearing != plannedManeuver.EndBearing));
        }
        
        /// <summary>
        /// Requires an owned base and a draft; the cost grows linearly with the change in speed and
        /// bearing, then goes through the minerals-price buff for the shown base.
        /// </summary>
        public static int CalcManeurMineralsPrice ()
        {
            IReadonlyMovementModel movement = OwnSelectedBase.Movement;
            int speedDelta = Mathf.RoundToInt((float)Math.Abs(movement.CurrSpeed - plannedManeuver.EndSpeed));
            // DeltaAngle takes the shortest turn, e.g. 350 to 10 counts as 20 degrees, not 340.
            int angleDelta = Mathf.RoundToInt(Math.Abs(Mathf.DeltaAngle(movement.CurrBearing, plannedManeuver.EndBearing)));

            int speedDeltaNormalized = (int)Mathf.Clamp01((float)speedDelta);
            int angleDeltaNormalized = (int)Mathf.Clamp01((float)angleDelta);
                
            // The unbuffed sum is stored in the static field here; the buffed value returned below
            // is what callers store.
            plannedManeurNeededMinerals = Mathf.RoundToInt(speedDelta * OortCloudConfig.Instance.maneuverSpeedChangingPricePerUnitInMinerals);
            plannedManeurNeededMinerals += Mathf.RoundToInt(angleDelta * OortCloudConfig.Instance.maneuverDegreeChangingPricePerUnitInMinerals);

            // The buff wrapper is built only to read the adjusted value and is destroyed right
            // afterwards.
            var buffableInt = new Buffs.BuffableInt(plannedManeurNeededMinerals, "MANEUVER/MINERALS_PRICE", PlayerModel.CurrPlayer.Id, new Buffs.PredicatesCollection().AddBaseId(BaseModel.ShownBaseModel.BaseId));
            int updatedManeurMineralsPrice = buffableInt.Value;
            
            buffableInt.Destroy();
            return updatedManeurMineralsPrice;
        }
        
        public void OnStartManeurPressed()
        {
            // The same button starts either maneuver type depending on the tab; every tab other
            // than PlanManeur starts a flight to coordinates.
            if (_selectedTab == TabsEnum.PlanManeur)
                StartNormalManeur();
            else
                StartFlightToCoo();
        }
        
        void StartNormalManeur()
        {
            var model = PlayerModel.CurrPlayer.GetBaseModel(SelectedBase.id) as BaseModel2;
            // Checks the stored minerals price locally before sending, so an unaffordable request
            // is stopped with an alert.
            if(!model.EnoughResources(EntityType.Minerals, plannedManeurNeededMinerals))
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_MINERALS");
                return;
            }
            
            var ownedBaseId = SelectedBase.id;
            // The callback returns to the current-maneuver tab without checking success.
            StartNormalManeur(
                ownedBaseId, 
                plannedManeuver,
                onResponse: success => 
                {
                    SelectTab(TabsEnum.CurrManeur);
                });
        }

        /// <summary>
        /// Static so other panels can start a maneuver for any base id; a transport exception
        /// reports false, and the response handler does the rest.
        /// </summary>
        public static void StartNormalManeur(long baseId, ManeurModel plannedManeur, Action<bool> onResponse)
        {
            OortService.instance.makeManeuver(baseId, plannedManeur).AddResponder(new Responder(
                response =>
                {
                    OnMakeManeuverResponse(response, baseId, onResponse);
                },
                exception =>
                {
                    onResponse?.Invoke(false);
                }));
        }

        static void OnMakeManeuverResponse(Response response, long baseId, Action<bool> onResponse)
        {
            // An error text in the response skips all model changes.
            if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(response.data)))
            {
                onResponse?.Invoke(false);
                return;
            }
            // Applies the returned maneuver and deducts the cost before the alert and the
            // callback.
            OnManeurChangedResponse(response.data, baseId);
            PopUpController.Instance.showAlertWithMessageKey("ALERT_MANEUR_STARTED");
            onResponse?.Invoke(false);
        }

        static void OnManeurChangedResponse(CommandData data, long baseId)
        {
            var serverCommand = data.GetServerCommand();
            // Minerals are deducted using the static price current when the response arrives,
            // which for a flight to a point is the last server quote; acceleration takes the
            // configured deuterium price from the player instead.
            if (serverCommand == ServerCommand.OortMakeManeuver || serverCommand == ServerCommand.CreateManeuverToSpecificPoint) 
                PlayerModel.CurrPlayer.GetBaseModel(baseId).SubtractEntitiesCountOnBase(EntityType.Minerals, plannedManeurNeededMinerals);
            else if (serverCommand == ServerCommand.OortAccelerateManeuver) 
            {
                int price = OortCloudConfig.Instance.maneuverAccelerationPriceInDeuterium;
                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);    
            }
                            
            // The new maneuver is read from data, movement, maneuver in the response; the base
            // copies it through UpdateManeur, and the deserialized model is destroyed after that
            // call.
            CommandData manData = data.GetCommandData("data").GetCommandData("movement");
            var maneur = ManeurModelDeserializer.Create(manData.GetCommandData("maneuver"));
            var bm = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
            bm.UpdateManeur(maneur);
            maneur.Destroy();
        }

        void OnAccelerateManeurPressed()
        {
            // Returns to the current-maneuver tab only after a successful boost.
            AccelerateManeurAfterConfirmation(success =>
            {
                if (success) SelectTab(TabsEnum.CurrManeur);
            });
        }
        
        public static void AccelerateManeurAfterConfirmation ( Action<bool> onResponse )
        {
            string question = AstroLordsLocalization.getValue("ACCELERATE_MANEUVER_QUESTION");
            // The popup shows the configured deuterium price; the request is sent only after the
            // player confirms.
            SpendingConfirmationPopup.Show(delegate(bool confirmed)
            {
                OnAccelerateManeurConfirmed(confirmed, onResponse);
            }
            , question, OortCloudConfig.Instance.maneuverAccelerationPriceInDeuterium, CurrencyType.DEUTERIUM);
        }

        static void OnAccelerateManeurConfirmed ( bool confirmed, Action<bool> onResponse)
        {
            // Declining reports false and sends nothing.
            if ( !confirmed )
            {
                onResponse?.Invoke(false);
                return;
            }

            // The base id is captured before the request so the response is applied to the base
            // that was selected at send time.
            var ownedBaseId = OwnSelectedBase.Id;
            OortService.instance.accelerateManeuver(ownedBaseId).AddResponder(new Responder(
                response =>
                {
                    OnAccelerateManeuverResponse(response, ownedBaseId, onResponse);
                },
                exception =>
                {
                    onAccelerateFault(exception,onResponse);
                }));
        }   

        static void onAccelerateFault(ServiceException exception, Action<bool> onResponse)
        {
            // The server exception's message is passed as a localization key for the alert.
            PopUpController.Instance.showAlertWithMessageKey(exception.commandException.Message);
            onResponse?.Invoke(false);

        }

        static void OnAccelerateManeuverResponse(Response response, long baseId, Action<bool> onResponse)
        {
            // An error text in the response returns without any model change.
            if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(response.data)))
            {
                return;
            }
            OnManeurChangedResponse(response.data, baseId);
            PopUpController.Instance.showAlertWithMessageKey("ALERT_MANEUR_ACCELERATED");
            onResponse?.Invoke(true);
        }

        void ShowPlanManeurToPointTab()
        {
            // Flight planning is only for owned asteroids.
            if (!OwnBaseSelected)
            {
                _curentAndPlanToPointUI.SetActive(false);
                _planManeurToPointUI.SetActive(false);
                _currentManuerUI.SetActive(false);
                _plannedManuerUI.SetActive(false);
                return;
            }
            
            UpdateOwnStarbaseOff();
            
            // Swaps the shared header panel for the coordinate panel, while the planned-maneuver
            // block stays visible for prices.
            _curentAndPlanToPointUI.SetActive(false);
            _planManeurToPointUI.SetActive(true);
            _currentManuerUI.SetActive(false);
            _plannedManuerUI.SetActive(true);
            
            _planManeurTitleLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_PLANNED_TOPOINT_TITLE");
            _planManeurDurationLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_TOPOINT_DURATION");
            _planManeurButtonLabel.text = AstroLordsLocalization.getValue("OORT_MANEUR_START_FLIGHT");
            
            // Shown prices are the static ones from the last server quote, so they can lag behind
            // the inputs until the next response.
            if (SelectedBase != null && OwnSelectedBase.Movement != null &&
                plannedManeuver != null && plannedManeuver.TargetLocation != null)
            {
                // The old input texts are kept to see whether writing the draft's target changed
                // them.
                String initialXText = _XInputLabel.text;
                String initialYText = _YInputLabel.text;
                _XInputLabel.text = ((int)plannedManeuver.TargetLocation.Longitude).ToString();
                _YInputLabel.text = ((int)plannedManeuver.TargetLocation.Latitude).ToString();
                
                _plannedManeurDurationSpendingLabel.Value = plannedManeurDurationInDateTime;
                
                _plannedManeurEnergySpendingLabel.text = plannedManeurNeededEnergy.ToString();
                _plannedManeurMineralsSpendingLabel.text = plannedManeurNeededMinerals.ToString();
                
                _startManeurButton.SetActive(true);
                
                // если координаты изменились, то перезапрашивать цену
                if (initialXText != _XInputLabel.text || initialYText != _YInputLabel.text)
                {
                    Instance.StartWaitingToUpdatePriceToPoint();
                }
            }
            else
            {
                // "-" fails DestinationCooEntered, which keeps the price timer and the show button
                // idle.
                _XInputLabel.text = "-";
                _YInputLabel.text = "-";
                
                _plannedManeurDurationSpendingLabel.SetDefaultText();
                _plannedManeurEnergySpendingLabel.text = EmptyText;
                _plannedManeurMineralsSpendingLabel.text = EmptyText;
                _startManeurButton.SetActive(false);
            }
        }

        /// <summary>
        /// True only when both inputs parse as whole numbers; the discarded outputs are just the
        /// parse targets.
        /// </summary>
        bool DestinationCooEntered => int.TryParse(_XInputLabel.text, out _) && int.TryParse(_YInputLabel.text, out _);
            

        /// <summary>
        /// Invalid coordinates are ignored; a valid pair is handed to the Oort controller's show
        /// action.
        /// </summary>
        public void OnShowCooPressed()
        {
            if(!DestinationCooEntered) return;
            OortUiController.Instance.onShowClick();
        }

        public void OnShowCurrDestinationCooPressed()
        {
            // Does nothing unless the own base has a running maneuver with a target point, which
            // is then highlighted and shown.
            if(OwnSelectedBase.Movement == null) return;
            if(OwnSelectedBase.Movement.CurrManeur == null) return;
            if(OwnSelectedBase.Movement.CurrManeur.TargetLocation == null) return;

            OortHighlightManager.Instance.HighlightedPos = OwnSelectedBase.Movement.CurrManeur.TargetLocation;
            OortUiController.Instance.onShowClick();
        }

        public void OnChangedDestinationCoo()
        {
            // Returns when a call is already in progress, so input text rewritten during
            // UpdateView does not start another round.
            if (_programmaticalChangeDestinationCoo)
                return;
            _programmaticalChangeDestinationCoo = true;
            // Set directly, without SelectTab, so typing always moves to the point tab.
            _selectedTab = TabsEnum.PlanManeurToPoint;

            // An incomplete entry removes the highlight and hides start; the flag must be cleared
            // here, or later edits would be ignored.
            if (!DestinationCooEntered)
            {
                OortHighlightManager.Instance.UnhighlightLocation();
                _startManeurButton.SetActive(false);
                _programmaticalChangeDestinationCoo = false;
                return;
            }

            int destX = int.Parse(_XInputLabel.text);
            int destY = int.Parse(_YInputLabel.text);
            // Clamped to map bounds before use, so an out-of-range entry becomes the nearest edge
            // value.
            destX = Mathf.RoundToInt(OortLocationModel.ClampLongitude(destX));
            destY = Mathf.RoundToInt(OortLocationModel.ClampLatitude(destY));

            GeneratePlannedManeurIfNotExist();
            
            // Keeps the draft's bearings and speeds and replaces only the target.
            SetPlannedManeuver(
                new ManeurModel(plannedManeuver.StartBearing, plannedManeuver.StartSpeed, 
                    plannedManeuver.EndBearing, plannedManeuver.EndSpeed,
                    new OortLocationModel(destX, destY)));

            UpdateView();
            _startManeurButton.SetActive(true);
            _programmaticalChangeDestinationCoo = false;

            // The price request is only scheduled here, so rapid typing sends one request a second
            // after the last edit.
            StartWaitingToUpdatePriceToPoint();
        }

        public static void SetPlannedManeuver(ManeurModel manModel)
        {
            // The old draft is destroyed first, which also notifies TrajectoryPreview; manModel
            // must be non-null, since its target is read next.
            DestroyPlannedManeur();
            plannedManeuver = manModel;
            if (manModel.TargetLocation != null)
            {
                // A target point is highlighted on the map; a draft without one leaves the current
                // highlight as it is.
                OortHighlightManager.Instance.HighlightedPos = manModel.TargetLocation;
            }
            TrajectoryPreview.OnPlannedManeurChanged();
        }

        public void StartWaitingToUpdatePriceToPoint()
        {
            // The timer is not restarted while the inputs hold no valid pair.
            if (!DestinationCooEntered)
            {
                return;
            }
            
            StartWaitingToUpdatePriceToPoint2();
        }
        
        /// <summary>
        /// Resets the countdown to the full second, so each call pushes a pending request back; the
        /// waiting parameter is not used.
        /// </summary>
        public static void StartWaitingToUpdatePriceToPoint2(WaitingArrowWithBlackout waiting = null)
        {
            _remainingTimeBeforeUpdatingPriceFromServer = WaitingBeforeUpdatingPriceFromServerDuration;
        }

        public static void UpdateWaitingToUpdatePriceToPoint()
        {
            // Negative means idle, so nothing is counted.
            if (_remainingTimeBeforeUpdatingPriceFromServer < 0)
                return;

            _remainingTimeBeforeUpdatingPriceFromServer -= Time.deltaTime;
            // The countdown goes below zero once and stays there, so a single request is sent per
            // countdown.
            if (_remainingTimeBeforeUpdatingPriceFromServer < 0)
            {
                GetPriceFromServer();
            }
        }
        
        public static void GetPriceFromServer()
        {
            // With a panel open its inputs must parse; without one, only the draft and selection
            // are checked.
            if (Instance != null && !Instance.DestinationCooEntered)
            {
                return;
            }

            if (plannedManeuver == null || plannedManeuver.TargetLocation == null)
            {
                return;
            }
            
            // An id of -1 skips the request like a missing selection does.
            if (SelectedBase == null || SelectedBase.id == -1)
            {
                return;
            }

            // The spinner is hidden again by the response handler or by drawing a non-point tab.
            if (Instance != null)
                Instance._getPriceFromServerWaiting.ShowWaiting();
            MovementController.SendGetManeurToPointPrice(SelectedBase.id, plannedManeuver.TargetLocation.Longitude, plannedManeuver.TargetLocation.Latitude,
                OnGetPriceFromServerResponse);
        }

        static void OnGetPriceFromServerResponse(ManeurModel.ManeurToSpecificPointPrice price)
        {
            if (Instance != null)
                Instance._getPriceFromServerWaiting.Hide();
            // A null price only clears the spinner and keeps the previous prices.
            if (price == null)
            {
                return;
            }

            // The duration in milliseconds becomes ticks of a DateTime, e.g. 90000 ms reads as
            // 00:01:30 in the duration label.
            plannedManeurDurationInDateTime = new DateTime(TimeSpan.FromMilliseconds(price.Duration).Ticks);
            plannedManeurDuration = price.Duration;
            plannedManeurNeededEnergy = price.Energy;
            plannedManeurNeededMinerals = price.Minerals;

            if (Instance != null)
            {
                Instance.UpdateView();
            }

            OnFlightPriceFromServerReceived?.Invoke(price.Duration, price.Energy, price.Minerals);
        }

        void StartFlightToCoo()
        {
            // Checks the last quoted minerals price against the base before sending the flight
            // request.
            if(!PlayerModel.CurrPlayer.GetBaseModel(SelectedBase.id).EnoughResources(EntityType.Minerals, plannedManeurNeededMinerals))
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_MINERALS");
                return;
            }
            
            Debug.Log("Flight starting");
            var ownedBaseId = SelectedBase.id;
            // The callback returns to the current-maneuver tab without checking success.
            StartFlightToCoo(
                ownedBaseId, 
                plannedManeuver.TargetLocation,
                onResponse: success => 
                {
                    SelectTab(TabsEnum.CurrManeur);
                });
        }

        public static void StartFlightToCoo(long baseId, IReadonlyOortLocationModel target, Action<bool> onResponse)
        {
            // The target is sent as is; the server response supplies the maneuver applied to the
            // base.
            OortService.instance.CreateManeuverToSpecificPoint(baseId, target, false).AddResponder(new Responder(
                response =>
                {
                    OnStartManeurToPointResponse(response, baseId, onResponse);
                },
                exception =>
                {
                    onResponse?.Invoke(false);
                }));
        }

        static void OnStartManeurToPointResponse(Response response, long baseId, Action<bool> onResponse)
        {
            // An error text reports false and leaves the model unchanged.
            if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(response.data)))
            {
                onResponse?.Invoke(false);
                return;
            }
            OnManeurChangedResponse(response.data, baseId);
            PopUpController.Instance.showAlertWithMessageKey("ALERT_MANEUR_TOPOINT_STARTED");
            onResponse?.Invoke(true);
        }

        public void OnManeurPhasesInfoClick()
        {
            ShowManeurPhasesInfo();
        }

        public static void ShowManeurPhasesInfo()
        {
            // An empty argument array is passed, so the message key is shown without
            // substitutions.
            PopUpController.Instance.showAlertWithMessageKey("OORT_MANEUR_PHASES_DESCRIPTION", new object[0]);
        }
        
        void UpdateCurrPhaseText()
        {
            UpdateCurrPhaseText(_toPointPhasesLabel.gameObject, _currPhaseDescription);
        }
        
        /// <summary>
        /// Static so other panels can reuse it; it does nothing for foreign selections and hides
        /// both widgets when no maneuver is running.
        /// </summary>
        public static void UpdateCurrPhaseText(GameObject toPointPhasesInfoParent, UILabel currPhaseDescription)
        {
            if (OwnSelectedBase == null) return;

            if (OwnSelectedBase.Movement.CurrManeur == null)
            {
                currPhaseDescription.gameObject.SetActive(false);
                toPointPhasesInfoParent.SetActive(false);
                return;
            }

            // Maneuvers without a target get a single phase text chosen from whether their bearing
            // and speed change, with 0.001 as the equality tolerance.
            if (OwnSelectedBase.Movement.CurrManeur.TargetLocation == null)
            {
                currPhaseDescription.gameObject.SetActive(true);
                toPointPhasesInfoParent.SetActive(false);

                if (Mathf.Abs(OwnSelectedBase.Movement.CurrManeur.StartBearing - OwnSelectedBase.Movement.CurrManeur.EndBearing) < 0.001f)
                {
                    if (Mathf.Abs(OwnSelectedBase.Movement.CurrManeur.StartSpeed - OwnSelectedBase.Movement.CurrManeur.EndSpeed) > 0)
                    {
                        currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_SPEED_INCREASING");
                    }
                    else
                    {
                        currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_SPEED_DECREASING");
                    }
                }
                else if (Mathf.Abs(OwnSelectedBase.Movement.CurrManeur.StartSpeed - OwnSelectedBase.Movement.CurrManeur.EndSpeed) < 0.001f)
                {
                    currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_ROTATING");
                }
                else
                {
                    if (Mathf.Abs(OwnSelectedBase.Movement.CurrManeur.StartSpeed - OwnSelectedBase.Movement.CurrManeur.EndSpeed) > 0)
                    {
                        currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_SPEED_INCREASING_ROTATING");
                    }
                    else
                    {
                        currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_SPEED_DECREASING_ROTATING");
                    }
                }
                return;
            }

            // Flights to a point are described by speed: end 0 from moving (5 to 0) is stopping,
            // end 0 from rest (0 to 0) is rotating, a higher end (3 to 8) is speeding up, and
            // anything else (8 to 8) is the straight leg.
            if (OwnSelectedBase.Movement.CurrManeur.EndSpeed == 0 && OwnSelectedBase.Movement.CurrManeur.StartSpeed > 0)
            {
                currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_PHASE_STOPPING");
            }
            else if (OwnSelectedBase.Movement.CurrManeur.EndSpeed == 0)
            {
                currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_PHASE_ROTATING");
            }
            else if (((float) OwnSelectedBase.Movement.CurrManeur.EndSpeed - (float) OwnSelectedBase.Movement.CurrManeur.StartSpeed > 0))
            {
                currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_PHASE_SPEED_INCREASING");
            }
            else
            {
                currPhaseDescription.text = AstroLordsLocalization.getValue("OORT_MANEUR_PHASE_STRAIGHT_TO_POINT");
            }

            currPhaseDescription.gameObject.SetActive(true);
            toPointPhasesInfoParent.SetActive(true);
        }
        
        /// <summary>
        /// Needs the Oort model loaded as well as an own selection; OwnSelectedBase uses the
        /// selected object's own flag instead.
        /// </summary>
        public static bool OwnBaseSelected => OortModel.Instance != null && SelectedBase != null && SelectedBase.IsOwn;
        
        void UpdateCurrBearingShift()
        {
            // Runs only on the current and plan tabs, where the compass arrows show the live
            // maneuver.
            if (_selectedTab != TabsEnum.CurrManeur && _selectedTab != TabsEnum.PlanManeur)
            {
                return;
            }
            
            if (!OwnBaseSelected)
            {
                return;
            }
            
            if (OwnSelectedBase.Movement == null || OwnSelectedBase.Movement.CurrManeur == null)
            {
                return;
            }
            
            // the code will do transforms on objects, which lead to the exception on 'ShowCurrManeurTab'
            if (OwnSelectedBase == null || OwnSelectedBase.Movement == null || OwnSelectedBase.Movement.CurrManeur == null)
            {
                return;
            }
            
            int bearing, speed;
            // Samples the maneuver's speed and bearing at the current server tick; note the out
            // parameters come speed first.
            OwnSelectedBase.Movement.CurrManeur.GetBearingSpeed(AppGlobalVariables.ServerTick, out speed, out bearing);
                     
            // Rebuilding the tab every frame is skipped; it redraws only when the rounded bearing
            // or speed moves.
            if (_prevBearing == bearing && _prevSpeed == speed)
            {
                return;
            }
            
            _prevBearing = bearing;
            _prevSpeed = speed;

            // The redraw uses the current-maneuver layout even when the plan tab is selected.
            ShowCurrManeurTab();
        }
        
        void OnSelectedObjChanged() 
        {
            // The observer is rebound before redrawing so later movement updates come from the
            // newly selected base.
            UpdateSelectedAsteroidMovementSubscription();
            UpdateView();
            
            // Staying on the point tab after a selection change re-quotes the price for the new
            // base.
            if (_selectedTab == TabsEnum.PlanManeurToPoint && OwnBaseSelected)
            {
                StartWaitingToUpdatePriceToPoint();
            }
    
        }
    }
}
#pragma warning restore 0649
