/*
 * Shows a popup that compares a base building's current level with the next level for an upgrade,
 * a branch change, a construction preview or a salvage. The static Show methods open the popup
 * prefab through PopUpController and call Init. Init picks the process to show and the selected
 * branch, then hands them to the Init* helpers. Each helper toggles and fills its own sub-view and
 * skips any serialized reference left unassigned. While a building is shown, the view observes it,
 * and every change notification re-runs Init. Update polls UpdateClosing, which closes the popup
 * once a process seen running has ended or the building has left the shown base.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Datatypes;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.GUI.AdditionalGUIComponents;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Domain.Config;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Observers;
using Battle;
using Common;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Observes at most one building model at a time. Init removes the old registration before
    /// adding the new one, and OnDisable removes it.
    /// </summary>
    public class UpgradeBuildingView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Buff names skipped by GetBuildingUpgradeParameters, matched exactly against each
        /// next-level buff name. The loop checks the list for null, so a null list turns the filter
        /// off.
        /// </summary>
        public static List<string> ShownBuffsNamesExceptions = new List<string>() { "CONSTRUCTION_SLOT/MAX_ORDER_COUNT", "POINTS" };

        /// <summary>
        /// Set by every Init that gets past UpdateClosing and cleared by Close. OnDisable leaves it
        /// as it is.
        /// </summary>
        public static UpgradeBuildingView Instance { get; private set; }

        /// <summary>
        /// Opens the upgrade popup prefab by resource path and returns its component. The caller
        /// must call Init before the popup shows any content.
        /// </summary>
        private static UpgradeBuildingView OpenPopup()
        {
            return PopUpController.Instance.showPopUp("Base/Buildings/UpgradePopup").
                GetComponent<UpgradeBuildingView>();
        }

        /// <summary>
        /// Opens for an existing building with no preferred branch. Init falls back to the first
        /// branch that BuildingChooseBranchView offers unless None is among them.
        /// </summary>
        public static void Show(long id, long baseId)
        {
            Show(id, EntityType.None, baseId);
        }

        /// <summary>
        /// An idle building at or above its max level, with no branch to change to, gets an alert
        /// instead of the popup. A max-level building in a process still opens it.
        /// </summary>
        public static void Show(long id, EntityType selectedBranch, long baseId)
        {
            // The building is looked up in the base with baseId of the currently shown player.
            var building = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(baseId).GetBuildingById(id);
            // Example: with MaxLevel 10, a building at level 10 in process NORMAL with no branches
            // gets the alert. The same building during an UPGRADE process still opens the popup.
            if (building.Level >= building.Configuration.MaxLevel
                && building.CurrentProcessType == ProcessType.NORMAL
                && building.CurrLevelConfig.BranchesCount == 0)
            {
                PopUpController.Instance.showAlertWithMessageKey(
                "GAME_BUILDING_CANT_UPGRADE_MAX_LEVEL");
                return;
            }
            var view = OpenPopup();
            view.Init(building, building.BuildingType, selectedBranch);
        }

        /// <summary>
        /// Construction preview for a type that has no model yet. Init receives a null building, so
        /// the process becomes CONSTRUCTION and the selected branch becomes the type itself.
        /// </summary>
        public static void Show(EntityType buildingType)
        {
            var view = OpenPopup();
            view.Init(buildingType);
        }

        /// <summary>
        /// Depends on _building.BaseId, so it can only be read while a building is set.
        /// UpdateClosing reads it only after its own null check.
        /// </summary>
        private IReadonlyBaseModel ShownBase
        {
            get
            {
                return AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(_building.BaseId);
            }
        }

        /// <summary>
        /// The observed model, or null for the construction preview.
        /// </summary>
        private IReadonlyBuildingModel _building = null;
        /// <summary>
        /// The process the popup presents, derived in Init. It can differ from the model's process:
        /// an idle building shows UPGRADE or CHANGE_BRANCH.
        /// </summary>
        private ProcessType _shownProcess;
        /// <summary>
        /// Branch whose next-level config is compared. It persists across Init calls, so
        /// UpdateData, ShowBranch and the arrow buttons keep the current choice.
        /// </summary>
        private EntityType _selectedBranch;
        /// <summary>
        /// The shown building's own type, or the previewed type when there is no building.
        /// </summary>
        private EntityType _buildingType;

        [SerializeField]
        private UILabel _title;
        [SerializeField]
        private UILabel _processTitle;
        [SerializeField]
        private GameObject _upgradeParent;

        [SerializeField]
        private GameObject _backButton;

        /// <summary>
        /// Alternative icon layouts. InitUpgradeBranches decides which are active from salvage, the
        /// switchable flag in the config and the branch count of the current level.
        /// </summary>
        [SerializeField]
        private BuildingUpgradeIcons _upgradeIconsNoBranches;
        [SerializeField]
        private BuildingChooseBranchView _upgradeIconsChooseBranchSmall;
        [SerializeField]
        private BuildingUpgradeIconsRow _upgradeIconsSmall;

        [SerializeField]
        private BuildingUpgradeIcons _upgradeIconsWithBranches;
        [SerializeField]
        private BuildingChooseBranchView _upgradeIconsChooseBranchBig;

        /// <summary>
        /// Specialised sub-views, each enabled only for its kind of building by the matching Init*
        /// helper.
        /// </summary>
        [SerializeField]
        private SwitchableBuildingUpgradeView _switchableBuildingUpgrade;
        [SerializeField]
        private FactoryBuildingUpgradeView _factoryUpgradeView;
        [SerializeField]
        private BuildingModificationView _buildingModificationView;
        [SerializeField]
        private UpgradeStarbaseView _starbaseUpgradeView;
        [SerializeField]
        private MainBuildingUpgradeView _mainBuildingUpgradeView;

        public IReadonlyBuildingModel Building
        {
            get
            {
                return _building;
            }
        }

        /// <summary>
        /// Set by UpdateClosing once a running process conveyor is seen on a building still in the
        /// shown base. After that, losing either one closes the popup. Init and OnDisable reset it.
        /// </summary>
        private bool _processExisted = false;

        /// <summary>
        /// Inactive templates that AppUtils.AdjustViewsCount clones under the table to fill
        /// parameter and conveyor rows.
        /// </summary>
        [SerializeField]
        private ParameterUpgradeView _parameterUpgradeViewPrefab;
        [SerializeField]
        private FactoryConveyorUpgradeView _conveyorUpgradeViewPrefab;

        /// <summary>
        /// Row pools kept across Init calls and resized to the current row count, so only the
        /// surplus or the missing views change.
        /// </summary>
        private List<ParameterUpgradeView> _parameterUpgradeViews =
            new List<ParameterUpgradeView>();
        private List<FactoryConveyorUpgradeView> _conveyorUpgradeViews =
            new List<FactoryConveyorUpgradeView>();

        /// <summary>
        /// Scroll panel and table holding the rows. InitGenericBuilding resets the panel's position
        /// and repositions the table after filling them.
        /// </summary>
        [SerializeField]
        private UIDraggablePanel _upgradeViewPanel;
        [SerializeField]
        private UITable _upgradeViewTable;

        [SerializeField]
        private LevelChangePanel _levelsPanel;

        [SerializeField]
        GameObject _prevNextButtonsParent;



        /// <summary>
        /// Level of the shown building, or 0 for the construction preview.
        /// </summary>
        private int BuildingLevel
        {
            get
            {
                return _building == null ? 0 : _building.Level;
            }
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Detaches the observer, so later model changes can't re-run Init on a hidden view, then
        /// drops the building and the process flag. On mobile it hands the camera back to the
        /// asteroid, undoing FollowBuilding from Init.
        /// </summary>
        private void OnDisable()
        {
            _processExisted = false;
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = null;
            if ( AppGlobalVariables.MobileUI )
            {
                MainCameraOnBase.FollowAsteroid();
            }
        }

        public void OnClosePressed()
        {
            Close();
        }

        /// <summary>
        /// Observer callback. Only building-model notifications re-run Init, which keeps the stored
        /// _selectedBranch so the chosen branch survives updates.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            if (data is IReadonlyBuildingModel)
            {
                Init(data as IReadonlyBuildingModel);
            }
        }

        /// <summary>
        /// Clears Instance before asking PopUpController to close the popup.
        /// </summary>
        private void Close()
        {
            Instance = null;
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// Re-initialises for a building while keeping the stored branch. Used by observer updates
        /// and the arrow buttons.
        /// </summary>
        private void Init(IReadonlyBuildingModel building)
        {
            Init(building, building.BuildingType, _selectedBranch);
        }

        /// <summary>
        /// Re-initialises the construction preview for a type while keeping the stored branch.
        /// </summary>
        private void Init(EntityType buildingType)
        {
            Init(null, buildingType, _selectedBranch);
        }

        /// <summary>
        /// Fixes the model, the shown type, the shown process and the selected branch in that
        /// order, because the titles and every sub-view read these fields afterwards.
        /// </summary>
        private void Init(
            IReadonlyBuildingModel building, EntityType buildingType, EntityType selectedBranch)
        {
            // If the process seen earlier has just ended, the popup closes instead of rebuilding.
            if (UpdateClosing())
            {
                return;
            }
            Instance = this;
            // The old building is unregistered first so this view never receives notifications
            // from two models.
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = building;
            if (_building != null)
            {
                _building.AddObserver(this);
                _buildingType = _building.BuildingType;
                _shownProcess = _building.CurrentProcessType;
                // An idle building is compared against the field _selectedBranch, which still
                // holds the previous selection, not the selectedBranch argument. Example: with the
                // field equal to the building's type, UPGRADE is shown; with any other value,
                // CHANGE_BRANCH is shown.
                if (_shownProcess == ProcessType.NORMAL)
                {
                    _shownProcess = _building.BuildingType == _selectedBranch
                                        ? ProcessType.UPGRADE
                                        : ProcessType.CHANGE_BRANCH;
                }
            }
            else
            {
                _buildingType = buildingType;
                _shownProcess = ProcessType.CONSTRUCTION;
            }
            // While a branch change runs, the conveyor's result type is shown, overriding any
            // requested branch.
            if (_building != null && _building.CurrProcessConveyor != null
                && _shownProcess == ProcessType.CHANGE_BRANCH)
            {
                _selectedBranch = _building.CurrProcessConveyor.ResultType;
            }
            else if (_building == null || _shownProcess == ProcessType.SALVAGE)
            {
                // Salvage and the construction preview always show the building's own type.
                _selectedBranch = _buildingType;
            }
            else if (!IsSalvage)
            {
                // The requested branch is kept only if GetShownBuildings offers it for this type
                // and level. Example: a request for None where the list is [A, B] shows A.
                _selectedBranch = selectedBranch;
                List<EntityType> shownBranches = BuildingChooseBranchView.GetShownBuildings(
                    _buildingType, _building.Level, false);
                if (!shownBranches.Contains(_selectedBranch))
                {
                    _selectedBranch = shownBranches[0];
                }
            }
            // The title uses the selected branch, so a branch change is titled with its target
            // type.
            _title.text = AstroLordsLocalization.GetBuildingTitle(_selectedBranch);
            if (_processTitle != null)
            {
                _processTitle.text = BuildingModificationView.GetProcessLocalizedTitle(_shownProcess);
            }
            if (_upgradeParent != null)
            {
                // The upgrade section is visible for upgrade, branch change and construction, and
                // hidden for salvage and any other process.
                _upgradeParent.SetActive(
                    _shownProcess == ProcessType.UPGRADE
                    || _shownProcess == ProcessType.CHANGE_BRANCH
                    || _shownProcess == ProcessType.CONSTRUCTION);
            }
            // The back button appears only while the main building or a starbase is upgrading and
            // the building belongs to the base currently shown.
            _backButton.SetActive(
                _building != null && _building.CurrentProcessType == ProcessType.UPGRADE
                && (_buildingType == EntityType.MainBuilding
                    || StarbaseModel.IsStarbase(_buildingType))
                && _building.BaseId == AstroLords.Player.BaseView2.ShownBaseId);
            // The helpers run after all the state above is set. Each returns early when its view
            // is unassigned, and most hide their view during salvage.
            InitSwitchable();
            InitProducing(_building as IReadonlyProducingBuildingModel);
            InitBuildingModificationConveyor();
            InitUpgradeBranches();
            InitStarbase(_building);
            InitMainBuilding(_building);
            InitGenericBuilding();
            if (_prevNextButtonsParent != null)
            {
                // The arrows are shown only when there are at least two buildings to cycle
                // through.
                bool prevNextButtonsEnabled =
                    BuildingPopup.GetBuildingsToSwitchToByArrowButtons(_building).Count > 1;
                _prevNextButtonsParent.gameObject.SetActive(prevNextButtonsEnabled);
            }
            // Reset after the UpdateClosing call at the top, so the next Update decides afresh
            // whether a process is running for this building.
            _processExisted = false;
            // On mobile, the camera follows the shown building. The construction preview
            // (Show(EntityType)) has no building to follow.
            if( AppGlobalVariables.MobileUI && _building != null )
            {
                MainCameraOnBase.InstanceOnBase.FollowBuilding(_building.Id);
            }
        }

        /// <summary>
        /// Chooses among three cases: salvage hides the icon sets; a switchable config shows the
        /// branch-tree layout; otherwise the current level's branch count picks the choose-branch
        /// or the plain layout.
        /// </summary>
        private void InitUpgradeBranches()
        {
            if (IsSalvage)
            {
                if (_upgradeIconsNoBranches != null)
                {
                    _upgradeIconsNoBranches.gameObject.SetActive(false);
                }
                if (_upgradeIconsWithBranches != null)
                {
                    _upgradeIconsWithBranches.gameObject.SetActive(false);
                }
                if (_upgradeIconsChooseBranchSmall != null)
                {
                    _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
                }
            }
            else if (BaseLogic.BuildingConfig.GetBuildingConfig(_buildingType).IsSwitchableBuilding)
            {
                // The branch's root type is passed to both tree views together with the selected
                // branch and the current level.
                EntityType rootType = BaseLogic.BuildingConfig.GetBranchRoot(_selectedBranch);
                if (_upgradeIconsNoBranches != null)
                {
                    _upgradeIconsNoBranches.gameObject.SetActive(false);
                }
                if (_upgradeIconsWithBranches != null)
                {
                    _upgradeIconsWithBranches.gameObject.SetActive(true);
                    _upgradeIconsWithBranches.Init(rootType, _selectedBranch, _building.Level);
                }
                if (_upgradeIconsChooseBranchSmall != null)
                {
                    _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
                }
                if (_upgradeIconsChooseBranchBig != null)
                {
                    _upgradeIconsChooseBranchBig.Init(rootType, _building.Level, _selectedBranch);
                }
            }
            else
            {
                // A non-switchable building whose current level offers branches gets the small
                // choose-branch layout and the small icon row.
                if (_building != null && _building.CurrLevelConfig.BranchesCount > 0)
                {
                    if (_upgradeIconsNoBranches != null)
                    {
                        _upgradeIconsNoBranches.gameObject.SetActive(false);
                    }
                    if (_upgradeIconsWithBranches != null)
                    {
                        _upgradeIconsWithBranches.gameObject.SetActive(false);
                    }
                    if (_upgradeIconsChooseBranchSmall != null)
                    {
                        _upgradeIconsChooseBranchSmall.gameObject.SetActive(true);
                        _upgradeIconsChooseBranchSmall.Init(
                            _buildingType, _building.Level, _selectedBranch);
                    }
                    if (_upgradeIconsSmall != null)
                    {
                        _upgradeIconsSmall.Init(_buildingType, _selectedBranch, _building.Level);
                    }
                }
                else
                {
                    if (_upgradeIconsNoBranches != null)
                    {
                        _upgradeIconsNoBranches.gameObject.SetActive(true);
                        // The plain layout compares the type with itself, using level 0 for the
                        // construction preview.
                        _upgradeIconsNoBranches.Init(
                            _buildingType, _buildingType, _building != null ? _building.Level : 0);
                    }
                    if (_upgradeIconsWithBranches != null)
                    {
                        _upgradeIconsWithBranches.gameObject.SetActive(false);
                    }
                    if (_upgradeIconsChooseBranchSmall != null)
                    {
                        _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
                    }
                }

                // Resets the scroll position under the plain layout so re-initialised icons start
                // at the panel's origin. This runs for both non-switchable cases.
                if ( null != _upgradeIconsNoBranches && null != _upgradeIconsNoBranches.gameObject.GetComponentInChildren<UIDraggablePanel>() )
                {
                    _upgradeIconsNoBranches.gameObject.GetComponentInChildren<UIDraggablePanel>().ResetPosition();
                }
            }
        }

        /// <summary>
        /// True only for an existing building whose shown process is salvage. The construction
        /// preview never counts as salvage.
        /// </summary>
        private bool IsSalvage
        {
            get
            {
                return _building != null && _shownProcess == ProcessType.SALVAGE;
            }
        }

        /// <summary>
        /// Shown for types marked switchable in config unless salvaging. Without a building, the
        /// view is activated but Init is not called.
        /// </summary>
        private void InitSwitchable()
        {
            if (_switchableBuildingUpgrade == null)
            {
                return;
            }
            if (!BaseLogic.BuildingConfig.GetBuildingConfig(_buildingType).IsSwitchableBuilding
                || IsSalvage)
            {
                _switchableBuildingUpgrade.gameObject.SetActive(false);
                return;
            }
            _switchableBuildingUpgrade.gameObject.
                SetActive(true);
            if (_building != null)
            {
                _switchableBuildingUpgrade.Init(
                    _building as IReadonlySwitchableBuildingModel, _selectedBranch);
            }
        }

        /// <summary>
        /// Receives _building cast to a producing model, which is null for non-producing buildings
        /// and the preview, so the factory view is hidden for them.
        /// </summary>
        private void InitProducing(IReadonlyProducingBuildingModel factory)
        {
            if (_factoryUpgradeView == null)
            {
                return;
            }
            if (factory == null || IsSalvage)
            {
                _factoryUpgradeView.gameObject.SetActive(false);
                return;
            }
            _factoryUpgradeView.gameObject.SetActive(true);
            _factoryUpgradeView.Init(factory, _selectedBranch);
        }

        /// <summary>
        /// Always initialised, even with a null building, with no visibility toggle here.
        /// </summary>
        private void InitBuildingModificationConveyor()
        {
            if (_buildingModificationView == null)
            {
                return;
            }
            _buildingModificationView.Init(_building, _buildingType, _selectedBranch);
        }

        public void OnFinishNowPressed()
        {
        }

        public void OnPauseResumePressed()
        {
        }

        public void OnAbortPressed()
        {
        }

        /// <summary>
        /// Shown only for starbase models outside salvage, with the selected branch for next-level
        /// values.
        /// </summary>
        private void InitStarbase(IReadonlyBuildingModel building)
        {
            if (_starbaseUpgradeView == null)
            {
                return;
            }
            if (!(building is IReadonlyStarbaseModel) || IsSalvage)
            {
                _starbaseUpgradeView.gameObject.SetActive(false);
                return;
            }
            _starbaseUpgradeView.gameObject.SetActive(true);
            _starbaseUpgradeView.Init(building as IReadonlyStarbaseModel, _selectedBranch);
        }

        /// <summary>
        /// Shown only when the shown type is the main building outside salvage, and receives its
        /// current level.
        /// </summary>
        private void InitMainBuilding(IReadonlyBuildingModel building)
        {
            if (_mainBuildingUpgradeView == null)
            {
                return;
            }
            if (_buildingType != EntityType.MainBuilding || IsSalvage)
            {
                _mainBuildingUpgradeView.gameObject.SetActive(false);
                return;
            }
            _mainBuildingUpgradeView.gameObject.SetActive(true);
            _mainBuildingUpgradeView.Init(building.Level);
        }

        public void OnBuildingInfoClick()
        {
            // Opens the info popup for the shown type, offset 50 units to the right.
            InfoPopups.Show(_buildingType, Vector3.right * 50, true);
        }

        public void ShowBuildingPopup(GameObject sender)
        {
            // The id is read before closing because OnDisable clears _building once the popup is
            // disabled.
            long id = _building.Id;
            Close();
            PopUpController.Instance.closeAllPopups();
            BuildingPopup.Show(id);
        }

        private void Update()
        {
            // Polls every frame so the popup closes soon after the shown process ends.
            UpdateClosing();
        }

        /// <summary>
        /// Returns true only when it closed the popup. Example: during an upgrade the flag becomes
        /// true; when the upgrade finishes and the conveyor turns null, or the building disappears
        /// from the base, the next call closes the popup. With no building, or no process seen yet,
        /// it returns false.
        /// </summary>
        private bool UpdateClosing()
        {
            if (_building == null)
            {
                return false;
            }
            if (_building.CurrProcessConveyor != null
                && ShownBase.GetBuildingById(_building.Id) != null)
            {
                _processExisted = true;
            }
            else if (_processExisted)
            {
                Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the branch and re-runs Init through UpdateData. Init can still override it with a
        /// running conveyor's result or the first offered branch. For the preview the building is
        /// null, so UpdateData does nothing.
        /// </summary>
        public void ShowBranch(EntityType selectedBranch)
        {
            _selectedBranch = selectedBranch;
            UpdateData(Building);
        }

        /// <summary>
        /// Builds comparison rows of title, current value, next value, white and green colours,
        /// sprite and atlas. Salvage yields an empty list. The main building yields seven storage
        /// and production rows. Other buildings yield buff rows, energy and worker rows, and five
        /// extra rows for starbases.
        /// </summary>
        public static List<ParameterUpgradeView.Data> GetBuildingUpgradeParameters(
            IReadonlyBuildingModel building, EntityType selectedBranch)
        {
            var parameters = new List<ParameterUpgradeView.Data>();
            var playerBase = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(building.BaseId);
            Color currColor = Color.white;
            Color nextColor = Color.green;
            // Salvage adds no rows. InitGenericBuilding also returns early for salvage.
            if (building.CurrentProcessType == ProcessType.SALVAGE)
            {

            }
            else if (building.BuildingType == EntityType.MainBuilding)
            {
                int minerals, minibots, microchips, shells, people, energy, science;
                // The same calculator runs for the current level and level + 1, so each row pairs
                // matching outputs.
                MainBuildingUpgradeLevelView.CalcMainBuildingParameters(building.Level,
                    out minerals, out minibots, out microchips, out shells, out people, out energy,
                    out science);
                int nextMinerals, nextMinibots, nextMicrochips, nextShells, nextPeople, nextEnergy,
                    nextScience;
                MainBuildingUpgradeLevelView.CalcMainBuildingParameters(building.Level + 1,
                    out nextMinerals, out nextMinibots, out nextMicrochips, out nextShells,
                    out nextPeople, out nextEnergy, out nextScience);
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("STORAGE_MINERALS"),
                    minerals.ToString(), nextMinerals.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityPicName(EntityType.Minerals), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("STORAGE_MINIBOTS"),
                    minibots.ToString(), nextMinibots.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityPicName(EntityType.Minibot), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("STORAGE_MICROCHIPS"),
                    microchips.ToString(), nextMicrochips.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityPicName(EntityType.Microchip), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("STORAGE_SHELLS"),
                    shells.ToString(), nextShells.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityCategoryPicName(EntityCategory.Shell), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("STORAGE_PEOPLE"),
                    people.ToString(), nextPeople.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityCategoryPicName(EntityCategory.People), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("CONSTRUCTION_ENERGY_PRODUCTION"),
                    energy.ToString(), nextEnergy.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityPicName(EntityType.Energy), null));
                parameters.Add(new ParameterUpgradeView.Data(
                    AstroLordsLocalization.getValue("CURRENTBUILDING_MAIN_SCIENCE_RESEARCHSPEED"),
                    science.ToString(), nextScience.ToString(), currColor, nextColor,
                    AtlasManager.GetEntityPicName(EntityType.Science), null));
            }
            else
            {
                // Current buffs come from the building's own type at its level, and next buffs
                // from the selected branch at level + 1, so a branch change compares two different
                // types.
                var currBuffs = BaseLogic.BuildingConfig.GetBuildingConfig(building.BuildingType).
                    GetLevelConfig(building.Level).GetBuffConfigsCopy();
                var nextBuffs = BaseLogic.BuildingConfig.GetBuildingConfig(selectedBranch).
                    GetLevelConfig(building.Level + 1).GetBuffConfigsCopy();
                string nextName, nextValue, currentValue;
                // Rows are driven by next-level buffs, so a buff that exists only at the current
                // level gets no row.
                for (int i = 0; i < nextBuffs.Count; i++)
                {
                    if (ShownBuffsNamesExceptions != null
                        && ShownBuffsNamesExceptions.Contains(nextBuffs[i].Name))
                    {
                        continue;
                    }
                    // A starbase's health limit buff is skipped because a dedicated HP row is
                    // added below.
                    if( StarbaseModel.IsStarbase(building.BuildingType)
                        && nextBuffs[i].Name == "HEALTH_LIMIT" )
                    {
                        continue;
                    }
                    if (!AstroLordsLocalization.BuffIsVisible(nextBuffs[i].FullPredicate))
                    {
                        continue;
                    }
                    nextName = nextBuffs[i].LocalizedTitle;
                    nextValue = nextBuffs[i].GetBuffValue;
                    currentValue = string.Empty;
                    // The current value is taken from the first current buff that
                    // MacrosAndNameEquals matches. A buff new at the next level keeps an empty
                    // current value.
                    foreach (var currBuff in currBuffs)
                    {
                        if (currBuff.MacrosAndNameEquals(nextBuffs[i]))
                        {
                            currentValue = currBuff.GetBuffValue;
                            break;
                        }
                    }
                    string predPicName =
                        AtlasManager.GetBuffPredicatePictureName(nextBuffs[i].FullPredicate);
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currentValue, nextValue, currColor, nextColor,
                        predPicName,
                        AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));
                }

                // Energy and worker rows appear only when either value is positive. Example: 0
                // then 5 adds a row; 0 then 0 adds none.
                int curConsumption = GetEnergyConsumption(
                    building, building.BuildingType, building.Level);
                // The next value is always the buffed config of the selected branch at level + 1.
                // The current value can come from a switchable model itself.
                int nextConsumption = GetNextEnergyConsumption(
                    building, selectedBranch, building.Level);
                if (curConsumption > 0 || nextConsumption > 0)
                {
                    nextName = AstroLordsLocalization.getValue("CONSTRUCTION_ENERGY_CONSUMPTION");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, curConsumption.ToString(), nextConsumption.ToString(),
                        currColor, nextColor, AtlasManager.GetEntityPicName(EntityType.Energy), null));
                }
                curConsumption = GetWorkersConsumption(
                    building, building.BuildingType, building.Level);
                nextConsumption = GetNextWorkersConsumption(
                    building, selectedBranch, building.Level);
                if (curConsumption > 0 || nextConsumption > 0)
                {
                    nextName =
                        AstroLordsLocalization.getValue("CONSTRUCTION_WORKERS_CONSUMPTION");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, curConsumption.ToString(), nextConsumption.ToString(),
                        currColor, nextColor, AtlasManager.GetEntityPicName(EntityType.Worker), null));
                }

                // Starbase models add five rows: cannons, radars, shell capacity, HP and radar
                // radius.
                var starBase = building as IReadonlyStarbaseModel;
                if (starBase != null)
                {
                    int currNumber = StarbaseBase.GetStarbaseWeaponsCountByLevel(starBase.Level, starBase.BuildingType);
                    int nextNumber = StarbaseBase.GetStarbaseWeaponsCountByLevel(starBase.Level + 1, selectedBranch);
                    // Index 0 is passed for the cannon sprite.
                    string spriteName = AstroLords.Base.Buildings.Starbase.StarbaseCannonModel.GetPicName(0);

                    nextName = AstroLordsLocalization.getValue("STARBASE_CANNONS_NAME");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currNumber.ToString(), nextNumber.ToString(),
                        currColor, nextColor, spriteName,
                        AppGlobalVariables.MobileUI ? "MobileIconsAtlas" : "MainGUIAtlas"));

                    currNumber = StarbaseBase.GetStarbaseRadarCountByLevel(starBase.Level, starBase.BuildingType);
                    nextNumber = StarbaseBase.GetStarbaseRadarCountByLevel(starBase.Level + 1, selectedBranch);
                    spriteName = StarbaseRadarModel.GetPicName();
                    nextName = AstroLordsLocalization.getValue("HANGAR_STARBASE_RADARS");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currNumber.ToString(), nextNumber.ToString(),
                        currColor, nextColor, spriteName,
                        AppGlobalVariables.MobileUI ? "MobileIconsAtlas" : "MainGUIAtlas"));

                    // Current shell capacity and HP are computed for the shown player's base. The
                    // next values come from UpgradeStarbaseView for the selected branch.
                    currNumber = StarBaseInfo.CalcStarbaseShellsLimit(playerBase.Id,
                        AstroLords.Player.BaseView2.ShownPlayer.Id);
                    nextNumber = UpgradeStarbaseView.GetNextLevelAmmo(starBase, selectedBranch);
                    spriteName = AtlasManager.WeaponLimitSpriteName;
                    nextName = AstroLordsLocalization.getValue("STARBASE_CAPACITY");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currNumber.ToString(), nextNumber.ToString(),
                        currColor, nextColor, spriteName,
                        AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));

                    currNumber = StarBaseInfo.CalcStarbaseHealthLimit(playerBase.Id,
                        AstroLords.Player.BaseView2.ShownPlayer.Id);
                    nextNumber = UpgradeStarbaseView.GetNextLevelHp(starBase, selectedBranch);
                    spriteName = AtlasManager.StarbaseHPSpriteName;
                    nextName = AstroLordsLocalization.getValue("STARBASE_HP_NAME");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currNumber.ToString(), nextNumber.ToString(),
                        currColor, nextColor, spriteName,
                        AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));

                    // Radar radius is looked up by level alone, so the branch does not change this
                    // row.
                    currNumber = StarbaseConfig.Instance.GetRadarRadius(starBase.Level);
                    nextNumber = StarbaseConfig.Instance.GetRadarRadius(starBase.Level + 1);
                    spriteName = AtlasManager.RadarRadiusSpriteName;
                    nextName = AstroLordsLocalization.getValue("STARBASE_RADIUS");
                    parameters.Add(new ParameterUpgradeView.Data(
                        nextName, currNumber.ToString(), nextNumber.ToString(),
                        currColor, nextColor, spriteName,
                        AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));
                }
            }
            return parameters;
        }

        /// <summary>
        /// Switchable models report their own consumption when not paused. Otherwise the buffed
        /// config value for the type and level on the building's base is used.
        /// </summary>
        private static int GetEnergyConsumption(
            IReadonlyBuildingModel building, EntityType type, int level)
        {
            var switchable = building as IReadonlySwitchableBuildingModel;
            if (switchable != null)
            {
                return switchable.EnergyConsumptionWhenNotPaused;
            }
            IReadonlyBaseModel shownBase = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(
                building.BaseId);
            BuffableInt consumption =
                BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(
                    AstroLords.Player.BaseView2.ShownPlayer.Id, shownBase.Id, -1, type, level);
            // The value is read before Destroy, and each temporary BuffableInt is destroyed after
            // a single read.
            int result = consumption.Value;
            consumption.Destroy();
            return result;
        }

        /// <summary>
        /// Same shape as GetEnergyConsumption, but for workers.
        /// </summary>
        private static int GetWorkersConsumption(
            IReadonlyBuildingModel building, EntityType type, int level)
        {
            var switchable = building as IReadonlySwitchableBuildingModel;
            if (switchable != null)
            {
                return switchable.WorkersConsumptionWhenNotPaused;
            }
            IReadonlyBaseModel shownBase = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(
                building.BaseId);
            BuffableInt consumption =
                BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(
                    AstroLords.Player.BaseView2.ShownPlayer.Id, shownBase.Id, -1, type, level);
            int result = consumption.Value;
            consumption.Destroy();
            return result;
        }

        /// <summary>
        /// Without a building this returns the raw config consumption of the next level, without
        /// buffs. The buffed branch below needs building.BaseId and is reached only with a
        /// non-null building.
        /// </summary>
        private static int GetNextEnergyConsumption(
            IReadonlyBuildingModel building, EntityType type, int level)
        {
            if (building == null)
            {
                return BaseLogic.BuildingConfig.GetBuildingConfig(type).GetLevelConfig(level + 1).
                    EnergyConsumption;
            }
            IReadonlyBaseModel shownBase = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(
                building.BaseId);
            BuffableInt consumption =
                BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(
                    AstroLords.Player.BaseView2.ShownPlayer.Id, shownBase.Id, -1, type, level + 1);
            int result = consumption.Value;
            consumption.Destroy();
            return result;
        }

        /// <summary>
        /// Mirrors GetNextEnergyConsumption for workers: the raw config of level + 1 without a
        /// building, the buffed value otherwise.
        /// </summary>
        private static int GetNextWorkersConsumption(
            IReadonlyBuildingModel building, EntityType type, int level)
        {
            if (building == null)
            {
                return BaseLogic.BuildingConfig.GetBuildingConfig(type).GetLevelConfig(level + 1).
                    WorkersConsumption;
            }
            IReadonlyBaseModel shownBase = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(
                building.BaseId);
            BuffableInt consumption =
                BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(
                    AstroLords.Player.BaseView2.ShownPlayer.Id, shownBase.Id, -1, type, level + 1);
            int result = consumption.Value;
            consumption.Destroy();
            return result;
        }

        /// <summary>
        /// Fills the generic row table. It does nothing during salvage, for the construction
        /// preview, or when the table is unassigned.
        /// </summary>
        private void InitGenericBuilding()
        {
            if (_upgradeViewTable == null || _shownProcess == ProcessType.SALVAGE || _building == null)
            {
                return;
            }
            List<ParameterUpgradeView.Data> parameters = GetBuildingUpgradeParameters(
                _building, _selectedBranch);
            // The template is kept inactive so that only the clones made by AdjustViewsCount are
            // visible.
            _parameterUpgradeViewPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_parameterUpgradeViews, _upgradeViewTable.gameObject,
                                      _parameterUpgradeViewPrefab, parameters.Count);

            for (int i = 0; i < parameters.Count; i++)
            {
                _parameterUpgradeViews[i].Init(parameters[i]);
            }
            BaseLogic.BuildingConfig buildingConfig =
                BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch);
            // The conveyor row count comes from the selected branch's max-level config, so every
            // slot the branch ever gets has a row. Each row receives the current level and its
            // slot index.
            int conveyorCount =
                BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch).GetLevelConfig(
                    buildingConfig.MaxLevel).ConveyorSlots.Count;
            // The main building gets no conveyor rows.
            if (_building.BuildingType == EntityType.MainBuilding)
            {
                conveyorCount = 0;
            }

            _conveyorUpgradeViewPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_conveyorUpgradeViews, _upgradeViewTable.gameObject,
                                      _conveyorUpgradeViewPrefab, conveyorCount);
            for (int i = 0; i < conveyorCount; i++)
            {
                _conveyorUpgradeViews[i].Init(
                    _building.BuildingType, _selectedBranch, _building.Level, i);
            }

            if (_levelsPanel != null)
            {
                // The level panel always shows the current level and level + 1.
                _levelsPanel.UpdateLevels(_building.Level, _building.Level + 1);
            }
            if (_upgradeViewPanel != null)
            {
                _upgradeViewPanel.ResetPosition();
            }
            // The table repositions after a short delay so that rows resized by Init are measured.
            _upgradeViewTable.RepositionAfterSmallDelay();
        }

        public void NextButtonClicked()
        {
            List<IReadonlyBuildingModel> buildingsNeedList =
                BuildingPopup.GetBuildingsToSwitchToByArrowButtons(_building);
            // Wraps forward. Example: three buildings, current index 2 gives (2 + 1) % 3 = 0. A
            // building missing from the list gives IndexOf -1, which maps to 0.
            Init(buildingsNeedList[(buildingsNeedList.IndexOf(_building) + 1)
                 % buildingsNeedList.Count]);
        }

        public void PrevButtonClicked()
        {
            List<IReadonlyBuildingModel> buildingsNeedList =
                BuildingPopup.GetBuildingsToSwitchToByArrowButtons(_building);
            // Wraps backward by adding the count before the modulo. Example: index 0 of 3 gives (0
            // - 1 + 3) % 3 = 2. A missing building (-1) maps to 1.
            Init(buildingsNeedList[(buildingsNeedList.IndexOf(_building) - 1
                                    + buildingsNeedList.Count) % buildingsNeedList.Count]);
        }
    }
}
