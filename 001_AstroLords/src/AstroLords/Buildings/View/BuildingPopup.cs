/*
 * Shows a popup for one building on the currently displayed base and turns its button presses into
 * building commands. Show sends starbases to their own popup; every other building loads this
 * prefab and calls Init. Init stores the building in the static _building field and registers the
 * popup as its observer. It then fills the labels, buttons, capacity block and sub-views, in an
 * order where ShowCapacities must run before the overlimit check. Model changes re-run Init one
 * frame later. Action buttons ask for confirmation, close the popup, then send the destroy,
 * salvage or move request.
 */
using System;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Popups.SendMissionPopup;
using UnityEngine;
using IReadonlyBuildingModel = AstroLords.Base.Buildings.IReadonlyBuildingModel;

namespace AstroLords.Buildings.View {
    public class BuildingPopup : MonoBehaviour, IObserver {
        /// <summary>
        /// Reads the static _building field, so it reports the last building passed to Init by any
        /// instance, even after the popup has closed.
        /// </summary>
        public static IReadonlyBuildingModel ShownBuilding { get { return _building; } }
        public FactoryView FactoryView { get { return _factoryView; } }
        #region InitEtc
        public static BuildingPopup Instance { get; private set; }

        /// <summary>
        /// Static and shared by all instances. It is written only by Init and read by every button
        /// handler, so handlers act on whichever building the popup last showed.
        /// </summary>
        private static IReadonlyBuildingModel _building;
        [SerializeField]
        private RenderedObjectTexture _renderedTexture;
        [SerializeField]
        private SwitchableBuildingView _switchableView;
        [SerializeField]
        private CurrentBuildingInfoContent _filteredPanels;
        [SerializeField]
        private MainBuildingPopupView _mainBuildingView;
        [SerializeField]
        private FactoryView _factoryView;
        [SerializeField]
        private GameObject _prevNextButtonsParent;

        /// <summary>
        /// Looks the id up on BaseView2.ShownBase, so the id must belong to the base currently on
        /// screen.
        /// </summary>
        public static void Show(long id) {
            // An open instance means the popup is already up; closing every popup first lets
            // showPopUp below open this one fresh for the new building.
            if (Instance != null) { //this popup is reusable
                PopUpController.Instance.closeAllPopups();
            }
            var building = BaseView2.ShownBase.GetBuildingById(id);

            // Starbases never reach Init here, so the starbase-only branches further down are
            // reached only when a starbase comes in through the arrow buttons or an observer
            // update.
            if (building is IReadonlyStarbaseModel) {
                StarbasePopup.Show();
                return;
            } else {
                var window = PopUpController.Instance.showPopUp("Base/Buildings/BuildingPopup");
                var popup = window.GetComponent<BuildingPopup>();
                popup.Init(building, true);
            }
        }

        /// <summary>
        /// Rebuilds on the next frame with initial false, so the buttons tween is not replayed and
        /// FactoryView is told this is a refresh rather than a first show.
        /// </summary>
        void IObserver.UpdateData(AstroLords.Observers.IObservable data) {
            MonoBehaviourInstance.ExecuteAtNextFrame(() => Init(_building, false));
            
        }

        /// <summary>
        /// Uses Unity's overloaded equality, so a destroyed popup reached by a deferred observer
        /// callback compares equal to null and exits here.
        /// </summary>
        private void Init(IReadonlyBuildingModel inBuilding, bool initial) {
            if (this == null || gameObject == null) {
                return;
            }
            // The observer is registered before the active check below, so an inactive popup still
            // gets change notifications and re-runs Init when they arrive.
            _building = inBuilding;
            if (_building != null) {
                _building.AddObserver(this);
            }
            if (!gameObject.activeInHierarchy) {
                return;
            }
            // Main buildings are framed at height 1 in the rendered texture and every other
            // building at height 2.
            float modelScreenSpaceHeight = (_building.BuildingType == EntityType.MainBuilding) ? 1.0f : 2.0f;
            if (_renderedTexture != null) {
                _renderedTexture.Show(BaseView2.ShownBaseAsteroidModel.GetBuildingView(_building.Id).ViewTransform, modelScreenSpaceHeight);
            }
            
            _labelTitle.text = AstroLordsLocalization.GetBuildingTitle(_building.BuildingType);
            _labelLevel.text = AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL") + " " + _building.Level;
            // Main buildings hide the position row; others show only the first entry of Positions.
            if (_building.BuildingType == EntityType.MainBuilding) {
                _positionParent.SetActive(false);
            } else {
                _positionParent.SetActive(true);
                _labelPosition.text = AstroLordsLocalization.getValue("CURRENTBUILDING_POSITION") + " " + _building.Positions[0];
            }

            // Button visibility is recomputed on every Init, but the slide-in tween plays only on
            // the first show or after switching buildings.
            UpdateButtonsVisibility();
            if (initial) {
                SetButtonsShown(true);
            }
			// Must run before ShowOverlimitWarningIfNeeded, because it rebuilds the
			// _storedCategories list that the warning scans.
			ShowCapacities();
            ShowOverlimitWarningIfNeeded();
            // Each optional sub-view is switched on only when the building model implements the
            // interface it needs, and switched off otherwise, so a reused popup does not keep the
            // previous building's panel.
            if (_switchableView != null) {
                if (_building is IReadonlySwitchableBuildingModel) {
                    _switchableView.gameObject.SetActive(true);
                    _switchableView.Init((_building as IReadonlySwitchableBuildingModel));
                } else {
                    _switchableView.gameObject.SetActive(false);
                }
            }
            if (_filteredPanels != null) {
                _filteredPanels.ShowBuildingInfo(_building.BuildingType);
            }
            if (_mainBuildingView!= null) {
                _mainBuildingView.gameObject.SetActive(_building.BuildingType == EntityType.MainBuilding);
            }
            if (_factoryView != null) {
                if (_building is IReadonlyProducingBuildingModel) {
                    _factoryView.gameObject.SetActive(true);
                    _factoryView.Init(_building as IReadonlyProducingBuildingModel, initial);
                } else {
                    _factoryView.gameObject.SetActive(false);
                }
            }
            // Runs on every Init, so switching buildings with the arrows also moves the mobile
            // camera to the new building.
            InitMobile();
        }



        #endregion


        #region Mobile
        private void InitMobile() {
            if (AppGlobalVariables.MobileUI && _building != null) {
                MainCameraOnBase.InstanceOnBase.FollowBuilding(_building.Id);
            }
        }

        public void OnClosePressed() { Close(); }
        private void Close() { PopUpController.Instance.closePopup(); }
        #endregion
        #region MonoBehaviour
        private void OnEnable() {
            Instance = this;
            InitMobile();
        }


        /// <summary>
        /// Undoes OnEnable and Init: removes the observer from the building shown at close, drops
        /// the rendered model and clears Instance. In low-memory mode it also unloads assets and
        /// forces a garbage collection, which can cause a visible hitch.
        /// </summary>
        private void OnDisable() {
            if (_building != null) {
                _building.RemoveObserver(this);
            }
            if (_renderedTexture != null) {
                _renderedTexture.Hide();
            }
            Instance = null;
            if (QualityResourcesController.LowOnMemory) {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
            if (AppGlobalVariables.MobileUI) {
                MainCameraOnBase.FollowAsteroid();
            }
        }
        #endregion

        #region Buttons
        [SerializeField]
        private UILabel _labelTitle;
        [SerializeField]
        private UILabel _labelLevel;
        [SerializeField]
        private UILabel _labelPosition;
        [SerializeField]
        private GameObject _positionParent;
        
        [SerializeField]
        private GameObject _upgradeButton;
        [SerializeField]
        private GameObject _destroyButton;
        [SerializeField]
        private GameObject _moveButton;
        [SerializeField]
        private GameObject _disassembleButton;
        [SerializeField]
        private GameObject _counterEspionageButton;
        [SerializeField]
        private GameObject _toHangarButton;
        [SerializeField]
        private GameObject _destroyAsteroidButton;

        [SerializeField]
        private TweenScale _buttonsTween;

        #region Tables
        [SerializeField]
        private UITable _buttonsTable;
        #endregion
        #endregion

        /// <summary>
        /// Awake runs once per component, so the overlimit alert can appear at most once for the
        /// life of this popup instance, even though the popup is reused.
        /// </summary>
        private void Awake() {
            InitAlertsShowingOnce();
        }

        /// <summary>
        /// Actions need FULL_CONTROLL access and no running process conveyor. Move, destroy and
        /// disassemble are also never offered for the main building or a starbase.
        /// </summary>
        private void UpdateButtonsVisibility() {
            var isUpgrading = _building.CurrProcessConveyor != null;
            var consideredAccessLevel = (BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
            var isNonMovableBuilding = _building.BuildingType == EntityType.MainBuilding || _building is IReadonlyStarbaseModel;
            // Upgrade stays available while the level is below the max level of the building's own
            // type or of any of its branches. Example: level 5 with own max 5 and a branch max 10
            // still shows Upgrade.
            var branches = BaseLogic.BuildingConfig.GetBranches(_building.BuildingType);
            branches.Add(_building.BuildingType);
            bool levelHasPredecessors = false;
            foreach (var building in branches) {
                if (_building.Level < BaseLogic.BuildingConfig.GetBuildingConfig(building).MaxLevel) {
                    levelHasPredecessors = true;
                    break;
                }
            }
            bool isStarbase = _building is IReadonlyStarbaseModel;
            _upgradeButton.gameObject.SetActive(consideredAccessLevel && levelHasPredecessors && !isUpgrading);
            _moveButton.gameObject.SetActive(!isNonMovableBuilding && consideredAccessLevel && _building.CurrLevelConfig.CanBeMoved && !isUpgrading);
            _destroyButton.gameObject.SetActive(!isNonMovableBuilding && consideredAccessLevel && !isUpgrading);
            _disassembleButton.gameObject.SetActive(!isNonMovableBuilding && consideredAccessLevel && BaseLogic.BuildingConfig.GetSalvagePossible(_building.BuildingType, _building.Level) && !isUpgrading);
            // The arrows appear only when at least two buildings qualify for switching.
            if (_prevNextButtonsParent != null) {
                var buildingsForArrows = GetBuildingsToSwitchToByArrowButtons(_building);
                bool showArrowButtons = buildingsForArrows.Count > 1;
                _prevNextButtonsParent.gameObject.SetActive(showArrowButtons);
            }
            if (_counterEspionageButton != null) {
                _counterEspionageButton.SetActive(consideredAccessLevel && _building.BuildingType == EntityType.MainBuilding && BasesService.instance.isCurrentBaseContainsSpies);
            }
            _toHangarButton.SetActive(consideredAccessLevel && isStarbase);
            if (_destroyAsteroidButton != null) {
                // Index 0 is the main asteroid, which can never be rejected, so the button is
                // shown only on other asteroids.
                _destroyAsteroidButton.SetActive(consideredAccessLevel && _building.BuildingType == EntityType.MainBuilding && BaseView2.ShownBase.Index > 0);
            }
            // On mobile the table is repositioned after a short delay instead of in the same
            // frame.
            if (AppGlobalVariables.MobileUI) {
                MonoBehaviourInstance.RepositionAfterSmallDelay(_buttonsTable);
            } else {
                _buttonsTable.repositionNow = true;
            }
        }

        /// <summary>
        /// Passing true plays the tween backwards and false plays it forwards. The tween object is
        /// activated first so that the hide animation can also run.
        /// </summary>
        public void SetButtonsShown(bool shown) {
            if(_buttonsTween == null) { return; }
            _buttonsTween.gameObject.SetActive(true);
            _buttonsTween.Play(!shown);
        }

        /// <summary>
        /// A building counts as shell-producing if any one of its conveyors has a result type in
        /// the Shell category. Non-producing buildings always return false.
        /// </summary>
        private static bool BuildingCreatesShells(IReadonlyBuildingModel building) {
            var producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null) {
                return false;
            }
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var conveyor in producingBuilding.Conveyors) {
                if (Entity.EntityTypeToCategory(conveyor.ResultType) == EntityCategory.Shell) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the buildings the arrow buttons cycle through: those with the same type as the
        /// shown one, plus, when the shown building makes shells, every other shell maker.
        /// Buildings in any process other than NORMAL are skipped, and the result is ordered by the
        /// numeric building type.
        /// </summary>
        public static System.Collections.Generic.List<IReadonlyBuildingModel> GetBuildingsToSwitchToByArrowButtons(IReadonlyBuildingModel shownBuilding) {
            var buildings = new System.Collections.Generic.List<IReadonlyBuildingModel>();
            bool shownBuildingCreatesShells = BuildingCreatesShells(shownBuilding);
            foreach (var currBuilding in BaseView2.ShownBase.Buildings) {
                if (currBuilding.CurrentProcessType != ProcessType.NORMAL) {
                    continue;
                }
                if (shownBuilding.BuildingType == currBuilding.BuildingType) {
                    buildings.Add(currBuilding);
                } else if (shownBuildingCreatesShells && BuildingCreatesShells(currBuilding)) {
                    buildings.Add(currBuilding);
                }
            }
            buildings.Sort((b1, b2) => ((int) b1.BuildingType).CompareTo((int) b2.BuildingType));
            return buildings;
        }
        public void NextButtonClicked() {
            var buildings = GetBuildingsToSwitchToByArrowButtons(_building);
            // Wraps around the end. With 3 buildings and the shown one at index 2, next is (2+1)%3
            // = 0. If the shown building is not in the list (IndexOf gives -1), next starts at
            // index 0.
            var nextIndex = (buildings.IndexOf(_building) + 1) % buildings.Count;
            Init(buildings[nextIndex], true);
        }

        public void PrevButtonClicked() {
            var buildings = GetBuildingsToSwitchToByArrowButtons(_building);
            // Adding Count keeps the result non-negative. With 3 buildings at index 0, prev is
            // (0-1+3)%3 = 2.
            var prevIndex = (buildings.IndexOf(_building) - 1 + buildings.Count) % buildings.Count;
            Init(buildings[prevIndex], true);
        }

        public void OnOpenMarketClick() {
            OpenMarket();
        }

        /// <summary>
        /// The market popup opens only when TradeController.handleShowMarket returns true.
        /// </summary>
        public static void OpenMarket() {
            if (!TradeController.handleShowMarket()) {
                return;
            }
            PopUpController.Instance.showPopUp("Market/MarketPopup");
        }
        #region Button events

        public void DestroyClick() {
            ConfirmationPopup.Show(OnDestroyConfirmed, AstroLordsLocalization.getValue("MAIN_DESTROY_BUILDING_CONFIRMATION"));
        }

        private void OnDestroyConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            // The popup closes before the request is sent; the request itself uses the ids still
            // held in _building and BaseView2.
            Close();
            Base.Buildings.BuildingModificationConveyorController.SendDestroyBuilding(_building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }


        /// <summary>
        /// Needs the dismantling science at level 1. The confirmation shows the salvage payback and
        /// a duration equal to the salvage points divided by the construction performance. Example:
        /// 600 points at performance 2 gives 300.
        /// </summary>
        public void DisassembleButtonClick() {
            if (!ScienceService.instance.Storage.IsScienceStudied("dismantling", 1)) {
                PopUpController.Instance.showAlertWithMessageKey("MAIN_LEARN_DISMANTLING_FIRST");
                return;
            }
            var salvagePayback = BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(_building.BuildingType, _building.Level, ProcessType.SALVAGE);
            var modificationInfo = Base.ConveyorModel.GetConstractionPerformanceBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBase.Id, _building.Id, EntityType.MainBuilding, _building.Level, _building.BuildingType);
            var buildTime = salvagePayback.Points / modificationInfo.Value;
            EntityContainer payback = BaseLogic.BuildingConfig.GetSalvagePayback(_building.Level, _building.BuildingType, _building.Id, _building.BaseId, _building.PlayerId);
            SpendingConfirmationPopup.Show(OnDisassembleConfirmed, AstroLordsLocalization.getValue("MAIN_DISMANTLING_CONFIRMATION"), payback, buildTime);
        }
        
        private void OnDisassembleConfirmed(bool confirmed) {
            if(!confirmed) {
                return;
            }
            Close();
            Base.Buildings.BuildingModificationConveyorController.SendSalvageBuilding(_building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }

        /// <summary>
        /// Index 0 is the main asteroid, so this does nothing there. On confirmation it closes this
        /// popup and then every other popup.
        /// </summary>
        public void OnDestroyAsterButtonClicked() {
            if (BaseView2.ShownBase.Index == 0) {
                return;
            }

            AsteroidPopup.ShowRejectAsteroidPrompt(confirmed => {
                if (!confirmed) {
                    return;
                }
                Close();
                PopUpController.Instance.closeAllPopups();
            });
        }

        /// <summary>
        /// Checks the same conditions as the button's visibility again at click time, because the
        /// building's state can change while the popup is open.
        /// </summary>
        public void MoveButtonClick(GameObject sender) {
            if (_building.CurrentProcessType != ProcessType.NORMAL) {
                return;
            }
            if (!_building.CurrLevelConfig.CanBeMoved) {
                return;
            }
            SpendingConfirmationPopup.Show(OnMoveConfirmed, AstroLordsLocalization.getValue("MOVE_CONFIRMATION_QUESTION"), _building.CurrLevelConfig.MovingPrice);
        }
        /// <summary>
        /// After closing, the building is put into moving mode on the asteroid view, where
        /// placement continues.
        /// </summary>
        private void OnMoveConfirmed(bool confirmed) {
            if(!confirmed) {
                return;
            }
            Close();
            BaseView2.ShownBaseAsteroidModel.SetBuildingMoving(_building.Id);
        }
        /// <summary>
        /// Ignored while a process conveyor is running, matching the button's visibility rule.
        /// </summary>
        public void UpgradeButtonClick(GameObject sender) {
            if (_building.CurrProcessConveyor != null) {
                return; 
            }
            Close();
            ShowUpgradeOrChangeBranch(_building.Id, _building.BaseId);
        }


        /// <summary>
        /// The branch selection popup is used only on mobile UI and only when a branch change is
        /// possible; in every other case the upgrade view opens.
        /// </summary>
        public static void ShowUpgradeOrChangeBranch(long buildingId, long baseId) {
            if (AppGlobalVariables.MobileUI && SelectBranchPopup.CanChangeBranch(buildingId, baseId)) {
                SelectBranchPopup.Show(buildingId, baseId);
            } else {
                UpgradeBuildingView.Show(buildingId, baseId);
            }
        }
        /// <summary>
        /// Spies may have left since the popup opened, so visibility is rechecked here and the
        /// button hides itself instead of opening the mission.
        /// </summary>
        public void OnCounterEspionageButtonClicked() {
            var visible = _building.BuildingType == EntityType.MainBuilding && BasesService.instance.isCurrentBaseContainsSpies;
            GameObjectUtils.setActive(_counterEspionageButton.gameObject, visible);
            if (!visible) { return; }
            SendMissionWithCyborgsPopup.ShowCounterEspionage(BaseView2.ShownBaseId, null);
        }

        /// <summary>
        /// Closes the popup before asking for the "hangar" scene to load.
        /// </summary>
        public void OnGoToHangarClick() {
            PopUpController.Instance.closePopup();
            BaseNavigationPanel.OnLoadSceneClicked("hangar", null);
        }
        public void OnBuildingInfoClick() {
            InfoPopups.Show(_building.BuildingType);
        }
        #endregion

        #region CapacityBlock
        [SerializeField]
        private System.Collections.Generic.List<UILabel> _storageLabels;
        [SerializeField]
        private System.Collections.Generic.List<GameObject> _storageLabelsParent;
        [SerializeField]
        private System.Collections.Generic.List<UISprite> _storageLabelsPic;

        #region Tables
        [SerializeField]
        private UITable _storageTable;
        #endregion

        /// <summary>
        /// Fills the capacity labels from the current level's CAPACITY buffs. Label slot i shows
        /// buff i, and slots past the buff count are hidden. It also rebuilds _storedCategories and
        /// switches on the overlimit sprite when any shown category is at or over capacity.
        /// </summary>
        private void ShowCapacities() {
            
            var propsCopy = _building.CurrLevelConfig.GetBuffConfigsCopy();
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (var i = propsCopy.Count - 1; i >= 0; i--) {
                if (propsCopy[i].Name != "CAPACITY") {
                    propsCopy.RemoveAt(i);
                    continue;
                }
            }

            // The main building never shows capacities, even if its config has CAPACITY buffs.
            if (_building.BuildingType == EntityType.MainBuilding) {
                propsCopy.Clear();
            }

            _storedCategories = new System.Collections.Generic.List<EntityCategory>();

            var predicateCategoryEntrance = @"/BASE_ID/${BASE_ID}/CATEGORY/";
            var noSpaceForMoreStorage = false;
            // Only as many buffs are shown as there are label slots; extra buffs get no label and
            // no stored category.
            for (var i = 0; i < _storageLabels.Count; i++) {
                if (i >= propsCopy.Count) {
                    _storageLabelsParent[i].SetActive(false);
                    continue;
                }
                // A buff whose predicate lacks the category segment is skipped without changing
                // that slot, so the slot keeps its previous active state and text.
                var categoryEntranceInd = propsCopy[i].FullPredicate.IndexOf(predicateCategoryEntrance, StringComparison.Ordinal);
                if (categoryEntranceInd == -1) {
                    continue;
                }

                // Cuts out the category segment and then the trailing "/CAPACITY/" (10
                // characters). For example, "/BASE_ID/${BASE_ID}/CATEGORY/Resource/CAPACITY/"
                // becomes "Resource/CAPACITY/" and then "Resource".
                var predicateWithoutCategory = propsCopy[i].FullPredicate.Remove(categoryEntranceInd, predicateCategoryEntrance.Length);
                // "A/CAPACITY"
                predicateWithoutCategory = predicateWithoutCategory.Remove(predicateWithoutCategory.Length - "/CAPACITY/".Length);
                var categoryName = predicateWithoutCategory;

                var category = Entity.NameToEntityCategory(categoryName);
                _storedCategories.Add(category);

                _storageLabelsParent[i].SetActive(true);
                _storageLabels[i].text = propsCopy[i].Addition.ToString();
                _storageLabelsPic[i].spriteName = AtlasManager.GetEntityCategoryPicName(category);
                // Uses the shown player's count on this base, while the alert below counts through
                // the base model; both compare against the base's storage capacity.
                noSpaceForMoreStorage |= BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(category, BaseView2.ShownBaseId) >= BaseView2.ShownBase.GetStorageCapacity(category);
            }
            MonoBehaviourInstance.RepositionAfterSmallDelay(_storageTable);
            if (_overlimit != null) {
                _overlimit.gameObject.SetActive(noSpaceForMoreStorage);
            }
        }

        #endregion

        #region Overlimit Alerts

        [SerializeField] private UISprite _overlimit;
        /// <summary>
        /// Holds the categories found by the last ShowCapacities call, in slot order, and is read
        /// by ShowOverlimitWarningIfNeeded.
        /// </summary>
        private System.Collections.Generic.List<EntityCategory> _storedCategories;
        private bool _overlimitWarningAlreadyShown;

        public void OnOverlimitPressed() {
            ShowOverlimitWarningIfNeeded();
        }

        /// <summary>
        /// Reports only the first stored category at or over capacity, and only for bases under
        /// full control.
        /// </summary>
        private void ShowOverlimitWarningIfNeeded() {
            if (_overlimitWarningAlreadyShown) {
                return;
            }
            if (BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL) {
                return;
            }
            var isStorageOverfilled = false;
            var overfilledCategory = EntityCategory.NotRelatedToAnyStorage;
            foreach (var category in _storedCategories) {
                var currEntitiesCount = BaseView2.ShownBase.EntitiesCountByCategoryOnBase(category);
                var maxEntitiesCount = BaseView2.ShownBase.GetStorageCapacity(category);
                if (currEntitiesCount >= maxEntitiesCount) {
                    isStorageOverfilled = true;
                    overfilledCategory = category;
                    break;
                }
            }
            if (!isStorageOverfilled) {
                return;
            }
            // The flag is set before the switch, so a category without a case below still uses up
            // the one allowed alert while showing nothing.
            _overlimitWarningAlreadyShown = true;
            switch (overfilledCategory) {
                case EntityCategory.Resource:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MINIRALS");
                    break;
                case EntityCategory.Microchip:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MICROCHIPS");
                    break;
                case EntityCategory.Minibot:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MINIBOTS");
                    break;
                case EntityCategory.Shell:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_SHELLS");
                    break;
                case EntityCategory.People:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_PEOPLE");
                    break;
            }
        }

        /// <summary>
        /// Resets the one-alert flag; it is called only from Awake.
        /// </summary>
        private void InitAlertsShowingOnce() {
            _overlimitWarningAlreadyShown = false;
        }

        #endregion
    }
}
