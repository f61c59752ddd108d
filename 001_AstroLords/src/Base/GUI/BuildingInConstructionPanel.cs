/*
 * Drives one slot of the base construction panel. Slots with Index 1–3 show buildings in the
 * construction line, and slots with Index 4 and up show the build queue. ConstructionPanelView
 * calls UpdateData, which binds the slot to a building id from the shown base's ConstructionLine;
 * TangleToSlot then draws the building's picture and status icons. Update refreshes progress and
 * pause state twice a second, and every frame it decides whether the slot is opened by studied
 * science or by a premium account. OnClick reads the icons that this decision leaves active, so
 * its prompts depend on UpdateAccessibilityIcons having run.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;

using Assets.Scripts.Base.Logic;
using Assets.Scripts.Common;

using UnityEngine;
using BaseLogic;

namespace Base.GUI
{
    public class BuildingInConstructionPanel : MonoBehaviour
    {
        /// <summary>
        /// Slot position: 1–3 are construction line slots and 4 and up are queue slots. Both
        /// UpdateData and UpdateAccessibilityIcons derive list positions from it.
        /// </summary>
        public int Index;

        /// <summary>
        /// Science names looked up in ScienceService storage; OfferedScienceName picks the queue
        /// name for queue slots.
        /// </summary>
        private string ConstructionScienceName = "building";
        private string ConstructionQueueScienceName = "queue";

        [SerializeField] private UISlider _progressSlider;
        [SerializeField] private UISprite _buildingIco;
        [SerializeField] private UISprite _notEnoughEnergyIco;
        [SerializeField] private UISprite _notEnoughWorkerIco;
        [SerializeField] private UISprite _pausedIco;

        [SerializeField] private UISprite _plusIco;
        [SerializeField] private GameObject ClosedByScienceTip;

        /// <summary>
        /// Shared by every panel, so a second click on the same building through any slot opens its
        /// popup.
        /// </summary>
        private static Assets.Scripts.Base.Building _prevBuildingClicked;

        /// <summary>
        /// Id of the bound building; -1 means the slot is empty, and hover and the selection part
        /// of OnClick then do nothing.
        /// </summary>
        private long _buildingId = -1;

        private GameObject _mainCamera;

        /// <summary>
        /// Last seen presence of a conveyor process; UpdateData calls UpdateIcons only when this
        /// differs from the current state.
        /// </summary>
        private bool _processExists = true;
        /// <summary>
        /// Cached state used to toggle the paused icon only when it changes; Refresh resets both
        /// flags to true.
        /// </summary>
        private bool _wasPaused = true;
        private bool _wasNotEnoughWorkersEnergy = true;

        /// <summary>
        /// Accumulated time and the time of the last throttled refresh in Update.
        /// </summary>
        private float timer;
        private float prevTime;

        /// <summary>
        /// Every panel adds itself here in Awake.
        /// </summary>
        public static List<BuildingInConstructionPanel> _constractionPanelList = new List<BuildingInConstructionPanel>();

        /// <summary>
        /// Looked up by id on each access, so it follows the shown base; null when no base is
        /// shown, otherwise whatever GetBuildingById returns for the stored id.
        /// </summary>
        public IReadonlyBuildingModel Building
        {
            get
            {
                return BaseView2.ShownBase != null ? BaseView2.ShownBase.GetBuildingById(_buildingId) : null;
            }
        }

        /// <summary>
        /// Found by name on first use and cached; searched again while the cached object is missing
        /// or destroyed.
        /// </summary>
        private GameObject MainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = GameObject.Find("MainCamera");
                }
                return _mainCamera;
            }
        }    

        /// <summary>
        /// Hover highlighting is wired only in the base scene and only when the object carries a
        /// UIEventListener.
        /// </summary>
        void Awake()
        {
            if (Scene.CurrentScene == "base")
            {
                UIEventListener listener = gameObject.GetComponent<UIEventListener>();
                if ( listener != null)
                {
                    gameObject.GetComponent<UIEventListener>().onHover += OnSlotHover;
                }
            }

            AddToList();
        }

        void AddToList()
        {
            _constractionPanelList.Add(this);
        }

        void Update()
        {
            timer += Time.deltaTime;

            float gap = timer - prevTime;

            // Throttles the refresh to once per half second. Example: at 0.2 s per frame the gap
            // reaches 0.6 on the third frame, so the block runs then, and the next run comes at
            // 1.2.
            if (gap >= 0.5f)
            {
                prevTime = timer;

                if (_buildingId != -1 && Building != null)
                {

                    bool isPaused = false;
                    if (Building != null && Building.CurrProcessConveyor != null)
                    {
                        // Queued processes count as paused for the icon.
                        isPaused = Building.CurrProcessConveyor.IsPaused || Building.CurrProcessConveyor.IsInQueue;
                    }
                    _pausedIco.gameObject.SetActive(isPaused);

                    // The slot clears itself when both the line and the queue are empty, or when
                    // its process has completed and its Index is below 3; after completion, slot 3
                    // and queue slots stay bound.
                    if ((Building.CurrProcessConveyor != null && Building.CurrProcessConveyor.IsCompleted && Index < 3) ||
                        (BaseView2.ShownBase.ConstructionLine.BuildingsInLineCount == 0 &&
                          BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount == 0))
                    {
                        Refresh();
                        SetShown(false);
                        _pausedIco.gameObject.SetActive(false);
                        if (_progressSlider != null)
                        {
                            _progressSlider.gameObject.SetActive(false);
                        }
                    }

                    // Stops here, leaving icons unchanged, when there is no building, slider or
                    // running process.
                    if (Building == null || _progressSlider == null || Building.CurrProcessConveyor == null)
                    {
                        return;
                    }

                    _progressSlider.gameObject.SetActive(true);
                    _progressSlider.sliderValue = Building.CurrProcessConveyor.Progress;

                    // A completed or unassigned process shows an empty bar instead of its progress
                    // value.
                    if (Building.CurrProcessConveyor.IsCompleted || !Building.CurrProcessConveyor.IsAssigned)
                    {
                        _progressSlider.sliderValue = 0;
                    }

                    UpdateIcons();
                }
            }

            // Runs every frame, outside the half-second throttle.
            UpdateAccessibilityIcons();
        }

        /// <summary>
        /// Index 4 and up are queue slots.
        /// </summary>
        private bool IsQueue
        {
            get { return Index >= 4; }
        }
        private string OfferedScienceName
        {
            get { return IsQueue ? ConstructionQueueScienceName : ConstructionScienceName; }
        }
        private TreeScienceType OfferedScienceCategory
        {
            get { return TreeScienceType.CONSTRUCTION; }
        }
        /// <summary>
        /// True while UpdateAccessibilityIcons shows the plus icon; OnClick uses it to offer
        /// premium.
        /// </summary>
        private bool OffersPremiumAccount
        {
            get
            {
                if (_plusIco != null)
                {
                    return _plusIco.gameObject.activeSelf;
                }
                return false;
            }
        }

        /// <summary>
        /// True while the science lock tip is shown, which UpdateAccessibilityIcons also decides.
        /// </summary>
        private bool OffersScienceLearning
        {
            get
            {
                if (ClosedByScienceTip == null)
                {
                    return false;
                }
                else
                {
                    return ClosedByScienceTip.gameObject.activeSelf;
                }
            }
        }

    	/// <summary>
    	/// Counts how many of the three places per row are open: the studied level of the offered
    	/// science, plus one for an active premium account. premiumPseudoIndex maps Index 1,2,3 and
    	/// 4,5,6 to 0,1,2. Example: science level 1 without premium gives 1 open place, so Index 1
    	/// is open, Index 2 shows the science tip and Index 3 shows the plus icon. Returns without
    	/// changes when PremiumServices is null.
    	/// </summary>
    	private void UpdateAccessibilityIcons()
        {
            if (BaseModel.PremiumServices == null)
            {
                return;
            }
            int availableCount = 0;
            int scienceAvailableCount = 0;
            // Without a science service or storage, only premium can open places.
            if (BaseService<ScienceService>.instance != null && BaseService<ScienceService>.instance.Storage != null)
            {
                scienceAvailableCount += BaseService<ScienceService>.instance.Storage.ScienceStudiedLevel(this.OfferedScienceName);
            }
            availableCount += scienceAvailableCount;
            if (BaseModel.PremiumServices.IsPremiumAccountActive)
            {
                ++availableCount;
            }
            
            int premiumPseudoIndex = (Index - 1) % 3;
            bool isAvailable = premiumPseudoIndex < availableCount;
            if (isAvailable)
            {
                if (_plusIco != null)
                {
                    _plusIco.gameObject.SetActive(false);
                }
                if (ClosedByScienceTip != null)
                {
                    ClosedByScienceTip.SetActive(false);
                }
            }
            else
            {
                // Only the third place offers premium, and only while premium is inactive; every
                // other closed place points to science.
                bool isLastRegularAvailablePlace = premiumPseudoIndex == 2 && BaseModel.PremiumServices.IsPremiumAccountActive == false;
                if (isLastRegularAvailablePlace)
                {
                    if (_plusIco != null)
                    {
                        _plusIco.gameObject.SetActive(true);
                    }
                    if (ClosedByScienceTip != null)
                    {
                        ClosedByScienceTip.SetActive(false);
                    }
                }
                else
                {
                    if (_plusIco != null)
                    {
                        _plusIco.gameObject.SetActive(false);
                    }
                    if (ClosedByScienceTip != null)
                    {
                        ClosedByScienceTip.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Binds this slot to the building at its position in the construction line or queue, then
        /// syncs the status icons. listIndex is the 1-based position in its list: Index 5 gives
        /// listIndex 2 and reads GetBuildingInQueue(1). The loop walks positions from the list's
        /// first slot and binds only when it reaches Index, which happens exactly when listIndex
        /// &lt;= count; otherwise Refresh has already cleared the slot.
        /// </summary>
        public void UpdateData()
        {
            bool isMain = false;
            // Without a MainBuilding, every slot, including 1–3, reads the queue count and the
            // queue list.
            if (BaseView2.ShownBase.MainBuilding != null)
            {

                isMain = Index <= 3;
            }
            int firstIndex = Index > 3
                                 ? 4
                                 : 1;
            int listIndex = Index < 4
                                ? Index
                                : Index - 3;

            int count = isMain
                            ? BaseView2.ShownBase.ConstructionLine.BuildingsInLineCount
                            : BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount;

            // Slot lies beyond the list length: clear the binding so the block below hides it.
            if (listIndex > count)
            {
                Refresh();
            }
            
            for (int counter = 0; counter < count; counter++)
            {
                if (firstIndex == Index)
                {
                    TangleToSlot(isMain
                                     ? BaseView2.ShownBase.ConstructionLine.GetBuildingInLine(listIndex - 1)
                                     : BaseView2.ShownBase.ConstructionLine.GetBuildingInQueue(listIndex - 1));
                }
                ++firstIndex;
            }
            

            // Calls UpdateIcons only when a process has appeared or disappeared since its last
            // call.
            if (Building != null && _processExists != (Building.CurrProcessConveyor != null))
            {
                UpdateIcons();
            }
            
            // Empty slot or no process: hide the icons, picture and slider, and clear the tutorial
            // name.
            if (Building == null || Building.CurrProcessConveyor == null)
            {
                _pausedIco.gameObject.SetActive(false);
                _notEnoughEnergyIco.gameObject.SetActive(false);
                _notEnoughWorkerIco.gameObject.SetActive(false);
                _notEnoughWorkerIco.gameObject.SetActive(false);
                SetShown(false);
                SetTurialControlName(EntityType.None);
                if (_progressSlider != null)
                {
                    _progressSlider.gameObject.SetActive(false);
                }
            }
            else
            {
                // Starting from true, the first non-paused building turns the icon off; later
                // calls touch it only on a change.
                if (_pausedIco != null && _wasPaused != Building.CurrProcessConveyor.IsPaused)
                {
                    _pausedIco.gameObject.SetActive(Building.CurrProcessConveyor.IsPaused);
                    _wasPaused = Building.CurrProcessConveyor.IsPaused;
                }
                // Compares the base's free energy with the process consumption; the energy and
                // worker icons below come instead from the conveyor's own checks.
                bool isNotEnoughWorkersEnergy = BaseView2.ShownBase.FreeEnergy < Building.CurrProcessConveyor.EnergyConsumption;
                if (_wasNotEnoughWorkersEnergy != isNotEnoughWorkersEnergy)
                {
                    _wasNotEnoughWorkersEnergy = isNotEnoughWorkersEnergy;
                }


                if (_notEnoughEnergyIco != null)
                {
                    bool isNotEnoughEnergy = !Building.CurrProcessConveyor.EnoughEnergyWhenActive();
                    _notEnoughEnergyIco.gameObject.SetActive(isNotEnoughEnergy);
                    _wasNotEnoughWorkersEnergy = isNotEnoughWorkersEnergy;
                }

                if (_notEnoughWorkerIco != null)
                {
                    bool isNotEnoughWorker = !Building.CurrProcessConveyor.EnoughWorkersWhenActive();
                    _notEnoughWorkerIco.gameObject.SetActive(isNotEnoughWorker);
                    _wasNotEnoughWorkersEnergy = isNotEnoughWorkersEnergy;
                }
            }
        }

        /// <summary>
        /// Sets every status icon from the current process. Paused or queued shows the paused icon,
        /// and missing energy or workers show their icons; with no process the icons and slider are
        /// hidden. Building must be non-null here.
        /// </summary>
        private void UpdateIcons()
        {
            _processExists = Building.CurrProcessConveyor != null;

            bool isPausedByPreviouseConstructionEnd = false;
            if (_processExists)
            {
                isPausedByPreviouseConstructionEnd = Building.CurrProcessConveyor.IsPaused || Building.CurrProcessConveyor.IsInQueue;
            }

            if (_pausedIco != null)
            {
                _pausedIco.gameObject.SetActive(isPausedByPreviouseConstructionEnd);
            }

            if (_notEnoughEnergyIco != null)
            {
                _notEnoughEnergyIco.gameObject.SetActive(_processExists && !Building.CurrProcessConveyor.EnoughEnergyWhenActive());
            }

            if (_notEnoughWorkerIco != null)
            {
                _notEnoughWorkerIco.gameObject.SetActive(_processExists && !Building.CurrProcessConveyor.EnoughWorkersWhenActive());
            }
            if (_progressSlider != null)
            {
                _progressSlider.gameObject.SetActive(_processExists);
            }
            SetShown(_processExists);
        }

        /// <summary>
        /// Unbinds the slot and resets the change-tracking flags to their initial true values
        /// without touching any icon.
        /// </summary>
        private void Refresh()
        {
            _buildingId = -1;
            _wasPaused = true;
            _wasNotEnoughWorkersEnergy = true;
        }

        /// <summary>
        /// Stores the id first, because Building resolves through it. It then shows the picture for
        /// the building's type and level and names the tutorial control after the type.
        /// </summary>
        private void TangleToSlot(long buildingId)
        {
            _buildingId = buildingId;

            if (Building == null)
            {
                SetTurialControlName(EntityType.None);
                SetShown(false);
                return;
            }

            // Without the picture sprite, the slot stays bound but is not drawn.
            if (_buildingIco == null)
            {
                return;
            }

            BuildingConfig _bConfig = BuildingConfig.GetBuildingConfig(Building.BuildingType);

            SetShown(true);
            AtlasManager.SetBuildingPicture(Building.BuildingType, Building.Level, _buildingIco);
            SetTurialControlName(Building.BuildingType);
            UpdateIcons();
        }

        /// <summary>
        /// Shows or hides only the building picture.
        /// </summary>
        private void SetShown(bool shown)
        {
            _buildingIco.gameObject.SetActive(shown);
        }
        
        /// <summary>
        /// Lets tutorial steps find the slot by the building's entity name; an empty name detaches
        /// it.
        /// </summary>
        private void SetTurialControlName(EntityType buildingType)
        {
            TutorialButtonControl control = transform.GetComponent<TutorialButtonControl>();
            if (control != null)
            {
                if (buildingType != EntityType.None)
                {
                    control.Name = Entity.EntityTypeToName(buildingType);
                }
                else
                {
                    control.Name = string.Empty;
                }
            }
        }

        /// <summary>
        /// Highlights the bound building's view in the base while the pointer is over the slot.
        /// </summary>
        private void OnSlotHover(GameObject buttonObject, bool isOver)
        {
            if (_buildingId == -1)
            {
                return;
            }

            BaseView2.ShownBaseAsteroidModel.GetBuildingView(Building.Id).Highlight(isOver);
        }

        /// <summary>
        /// Ignored while an alien base is shown. A slot offering premium or science shows the same
        /// purchase prompt instead of selecting. Otherwise every click turns the camera to the
        /// building, and a second click on the same building opens its popup.
        /// </summary>
        private void OnClick()
        {
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
            {
                return;
            }

    		if (OffersPremiumAccount && !BaseModel.PremiumServices.IsPremiumAccountActive)
            {
                PopUpController.Instance.showAlertWithMessageKey("PREMIUM_BUY_INCREASE_BUILDING_QUEUE_SIZE_QUESTION");
                return;
            }
            
            if (string.IsNullOrEmpty(OfferedScienceName) == false && OffersScienceLearning)
            {
                PopUpController.Instance.showAlertWithMessageKey("PREMIUM_BUY_INCREASE_BUILDING_QUEUE_SIZE_QUESTION");
                return;
            }
            
            if (_buildingId == -1)
            {
                return;
            }

            Assets.Scripts.Base.Building building = BaseView2.ShownBaseAsteroidModel.GetBuildingView(Building.Id);
            // The second argument tells the camera whether the model is a starbase.
            Assets.Scripts.Common.MainCamera.Instance.InertialCamera.RotateToObject(building.transform, building.BuildingModel is IReadonlyStarbaseModel);

            if (_prevBuildingClicked == building)
            {
                BaseClient.ShowBuildingPopup(building.BuildingModel.Id);
            }
            else
            {
                _prevBuildingClicked = building;
            }
        }
    }
}
