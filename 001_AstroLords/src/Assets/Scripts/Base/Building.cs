/*
 * Renders one building of the shown base and keeps its visuals in step with the building's data
 * model. The model is looked up on every access from PlayerId, BaseId and Id, so InitView must set
 * these and register the observer before anything reads BuildingModel. DeserializeAndInstantiate
 * runs InitView, then UpdateBuldingInfo, then DeserializeBuildingPosition. From then on, throttled
 * Update ticks and observer notifications (UpdateData) swap pooled visual models, move the
 * building over 1, 3 or 7 hexes, and refresh the overlays: level icon, construction or salvage
 * slider, status icons and one progress bar per conveyor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using Assets.Scripts.AstroLords.Config;
using static AstroLords.Player.BaseView2;
using AstroLords.Services;
using AstroLords.Player;
using UnityEngine;
using AstroLords;
using Assets.Scripts.AstroLords.Util;
using AstroLords.Observers;
using System.Linq;


namespace Assets.Scripts.Base
{
	public class Building : MonoBehaviour, IObserver
	{
    	/// <summary>
    	/// Child name shared by GetScaffoldingParent and StopAnimations; StopAnimations skips this
    	/// child, so scaffolding animations keep running.
    	/// </summary>
    	private const string ScaffoldingHolderName = "ScaffoldingHolder";
    	/// <summary>
    	/// SetEffectsGameObject finds the effects child by this exact name; StartAnimations and
    	/// StopAnimations toggle it.
    	/// </summary>
    	private const string EffectsHolderName = "Effects";
        /// <summary>
        /// Minimum gap, in server-tick units, between two full Update passes; each pass adds a
        /// random extra to spread buildings over time.
        /// </summary>
        private const long _updateInterval = 500;
        /// <summary>
        /// Base gap between status-icon refreshes; each refresh scales it by a random factor
        /// between 0.5 and 1.5.
        /// </summary>
        protected const long _updateStatusIconsInterval = 2000;

		/// <summary>
		/// While true the building is a placement preview: Level reads 0, the model is a hologram,
		/// and overlays, effects and positioning are skipped.
		/// </summary>
		[SerializeField] private bool _placingMode = false;

		/// <summary>
		/// Backing field; assign through _model so that bounds and the level icon are recomputed.
		/// </summary>
		private BuildingView __model;
		[SerializeField] private BuildingCollider _collider;

		private bool _isHighlighted = false;
		private long _startConstructionTime = 0;
		private Hexagon[] _positions;
		private UISlider _constructionProgressLabel;
		private GameObject _constructionProgressGameObject;
		private GameObject _buildingLevelIconGameObject;
		private GameObject _gameObject;
		private GameObject _concrete;
		private UILabel _buildingLevelLabel;
		/// <summary>
		/// Server tick of the last throttled Update, pushed forward by a random jitter.
		/// </summary>
		private long _prevUpdate = 0;
		private GameObject _effectsGameObject;
		private BuildingStatusIcon _statusIcons;
		protected long _prevUpdateStatusIcons = 0;
		/// <summary>
		/// When _constructionProgressbarHeightEnabled is set, SetConstructionProgressLabel moves
		/// the slider to this local height.
		/// </summary>
		[SerializeField] private float _constructionProgressbarHeight = 0.0f;
		[SerializeField] private bool _constructionProgressbarHeightEnabled = false;
	    
		/// <summary>
		/// Configuration, ToString and SerializePosition still read this field, while model
		/// selection uses ActualBuildingType.
		/// </summary>
		[Obsolete]
		public EntityType BuildingType = EntityType.NoBuilding;

		[SerializeField] private bool _showConstructionProcess = true;

        /// <summary>
        /// Stays true until Place runs; after that SetPosition also updates which hexes hold this
        /// building.
        /// </summary>
        private bool _isMovable = true;
        /// <summary>
        /// Starts at -1 so the first UpdateModel call always runs SetBuildingModel.
        /// </summary>
        private int _prevLevel = -1;
        private Vector3 _stateIconsShift = new Vector3(10f, 10f, 10f);

        private List<ProductionProgressBar> _productionProgressBars = new List<ProductionProgressBar>();
        private GameObject _productionProgressBarsHolder;

        /// <summary>
        /// These parameters describe the visual model now shown; SetBuildingModel compares them to
        /// decide on a swap. The -1 and None starting values force a build on the first call.
        /// </summary>
        private int _currModelUpgradeInd = -1;
        private int _currModelBranchInd = -1;
        private Bounds _modelBounds;
        private bool _currModelIsHologram;
        private Assets.Scripts.Clean.Configuration.BasesConfig.BaseType _currModelBaseType;
        private EntityType _currModelBuildingType = EntityType.None;
        private Transform _scaffoldingHolder;
        /// <summary>
        /// Salvage sinking state: UpdateSalvageAnimation acts only after InitSalvageAnimation has
        /// recorded the start height and the building height.
        /// </summary>
        private bool salvageAnimationStarted = false;
        private float _salvagedBuildingDefaultY;
        private float _salvagedBuildingHeight;
        /// <summary>
        /// Keeps InitView from registering this view with the model more than once, and tells
        /// DestroyView whether to unregister.
        /// </summary>
        private bool _observerAdded = false;
        /// <summary>
        /// Set by DestroyView so the frame-delayed work queued in OnEnable does nothing once the
        /// object is gone.
        /// </summary>
        private bool _destroyed = false;

		public long BaseId { get; private set; }
		public long PlayerId { get; private set; }

		// Set ActualBuildingType from server data, uset instead of BuildingType
		public EntityType ActualBuildingType
		{
			// Falls back to the serialized field when no data model is found, for example before
			// InitView or in placing mode.
			get { return BuildingModel == null ? BuildingType : BuildingModel.BuildingType; }
		}

	    public void SetPlacingMode()
	    {
	        _placingMode = true;
	    }

		/// <summary>
		/// Assigning null only clears the field. A real model recomputes bounds first, because
		/// AdjustIconPositionForBuildingSize reads those bounds.
		/// </summary>
		protected BuildingView _model
		{
		    get { return __model; }
            set
            {
                __model = value;
                if (value == null)
                {
                    return;
                }

                UpdateModelBounds();

                SetBuildingLevelIcon();
                AdjustIconPositionForBuildingSize(_buildingLevelIconGameObject ,0);
            }
		}

		public long Id { get; private set; }

		public int Level
		{
			// Placing mode and a missing model both read as level 0, which also picks upgrade
			// index and config lookups for level 0.
			get { return (_placingMode || BuildingModel == null) ? 0 : BuildingModel.Level; }
		}

		private void UpdateLevelLabel()
		{
			if (_buildingLevelLabel != null)
			{
				_buildingLevelLabel.text = Level.ToString();
			}
		}

		public string DefaultIconName
		{
			// Returns the sprite of the first level entry for the shown base's type, or an empty
			// string when no default UI models are configured.
			get
			{
				if (Configuration.DefaultBuildingUIModels != null)
				{
					List<BaseLogic.BuildingLevelModel> buildingLevels = Configuration.DefaultBuildingUIModels.LevelsModel[BaseView2.ShownBase.Type];
					return (buildingLevels[0].SpriteName);
				}
				return (string.Empty);
			}
		}

		/// <summary>
		/// Comparing with true turns the null from a non-switchable model into false.
		/// </summary>
		public bool AutoPaused { get { return (BuildingModel as SwitchableBuildingModel)?.AutoPaused == true; } }
		public bool ManualPaused { get { return (BuildingModel as SwitchableBuildingModel)?.ManualPaused == true; } }

        /// <summary>
        /// Recomputed by a static lookup on every access, keyed on the serialized BuildingType.
        /// </summary>
        public BaseLogic.BuildingConfig Configuration
        {
			get { return BaseLogic.BuildingConfig.GetBuildingConfig(BuildingType); }
        }

        public BaseModel ParentBase
        {
            get { return BaseModel.ShownBaseModel; }
        }

		public int WorkersConsumptionWhenActive
		{
			// Non-switchable buildings report zero consumption.
			get
			{
				return BuildingModel is SwitchableBuildingModel
								? (BuildingModel as SwitchableBuildingModel).WorkersConsumptionWhenNotPaused
								: 0;
			}
		}

		public int EnergyConsumptionWhenActive
		{
			get
			{
				return BuildingModel is SwitchableBuildingModel
								? (BuildingModel as SwitchableBuildingModel).EnergyConsumptionWhenNotPaused
								: 0;
			}
		}

		/// <summary>
		/// A paused building must fit its full consumption into the free energy; a running one only
		/// needs free energy not to be negative. Example: paused, FreeEnergy 5, consumption 8 gives
		/// false.
		/// </summary>
		public bool EnoughEnergyWhenActive()
		{
			return IsPaused()
				? BaseView2.ShownBase.FreeEnergy >= EnergyConsumptionWhenActive
				: BaseView2.ShownBase.FreeEnergy >= 0;
		}

		/// <summary>
		/// Same rule as EnoughEnergyWhenActive, applied to free workers.
		/// </summary>
		public bool EnoughWorkersWhenActive()
		{
			return IsPaused()
				? BaseView2.ShownBase.FreeWorkers >= WorkersConsumptionWhenActive
				: BaseView2.ShownBase.FreeWorkers >= 0;
		}

		/// <summary>
		/// Requires a visual model to be loaded.
		/// </summary>
		public Transform ViewTransform { get { return _model.transform; } }

		public Hexagon[] Positions { get { return _positions; } }

		private void Awake()
		{
			// Cached so StartAnimations, StopAnimations and SetBuildingLevelIcon can test it for
			// null.
			_gameObject = gameObject;
		}

		protected virtual void OnDestroy()
		{
		    // Unregisters from the data model so it stops calling UpdateData on a destroyed view.
		    DestroyView();
		}

		/// <summary>
		/// Builds or swaps the visual model first. The effects lookup and animation sync that
		/// follow only apply to a placed building.
		/// </summary>
		protected virtual void Init()
		{
            SetBuildingModel();

			if (_placingMode) return;

			SetEffectsGameObject();

			AdjustAnimations();
		}

        private void OnEnable()
        {
            // Deferred one frame, then bounds and icon height are recomputed; the _destroyed check
            // covers a building that is destroyed in the meantime.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                if (_destroyed)
                {
                    return;
                }

                UpdateModelBounds();
                AdjustIconPositionForBuildingSize(_buildingLevelIconGameObject, 0);
            });
        }

		private void SetEffectsGameObject()
		{
			// The effects child is looked up once and then cached.
			if (_effectsGameObject != null)
				return;

			var effects = gameObject.GetAllChilds<Transform>().FirstOrDefault(child => child.name == EffectsHolderName);

			// Uses Unity's object-to-bool conversion, so a missing or destroyed transform counts
			// as not found.
			if (effects)
			    _effectsGameObject = effects.gameObject;
		}

        private void UpdateModel()
        {
            // The visual model only needs a rebuild when the level changes, for example after an
            // upgrade completes.
            if (_prevLevel != Level)
            {
                SetBuildingModel();
                _prevLevel = Level;
            }
        }

		protected virtual void Update()
		{
		    // Example: a pass at tick 10000 with random value 0.4 stores 10200, so the next pass
		    // runs at tick 10700 or later; gaps fall between 500 and 1000 ticks.
		    if (_prevUpdate + _updateInterval > AppGlobalVariables.ServerTick)
				return;

			_prevUpdate = AppGlobalVariables.ServerTick + (long)(_updateInterval * UnityEngine.Random.value);

            // Runs before the placing-mode return, so previews also swap models.
            UpdateModel();

			if (_placingMode)
				return;

            if (BuildingModel == null)
            {
                return;
            }

            // The progress overlay is removed once the building returns to the normal state.
            if (BuildingModel.CurrentProcessType == ProcessType.NORMAL)
            {
                DestroyConstructionProgressLabel();
            }

            // The slider appears only for a running process whose conveyor is not queued; salvage
            // gets its own slider prefab.
            if (BuildingModel.CurrentProcessType != ProcessType.NORMAL
                && BuildingModel.CurrProcessConveyor != null
                && !BuildingModel.CurrProcessConveyor.IsInQueue)
            {
                if (_constructionProgressLabel == null)
                {
                    SetConstructionProgressLabel(BuildingModel.CurrentProcessType == ProcessType.SALVAGE);
                }

                if (_constructionProgressLabel != null)
                {
                    _constructionProgressLabel.sliderValue = BuildingModel.CurrProcessConveyor.Progress;
                }
            }

            // Not forced, so the status icons keep their own slower throttle.
            UpdateStatusIcons(false);
            UpdateSalvageAnimation();
        }

	    /// <summary>
	    /// A switchable model decides first (running means not paused); otherwise a producing model
	    /// is running when any conveyor is assigned. Effects follow that state. Then model
	    /// animations are set from the first assigned conveyor or put into idle.
	    /// </summary>
	    protected void AdjustAnimations(bool newAsteroid = false)
	    {
			var switchableBuilding = BuildingModel as IReadonlySwitchableBuildingModel;
		    var producingBuilding = BuildingModel as IReadonlyProducingBuildingModel;
		    if (switchableBuilding != null || producingBuilding != null)
            {
				bool isRunning;
				if (switchableBuilding != null)
				{
					isRunning = !switchableBuilding.Paused;
				}
				else
				{
					isRunning = producingBuilding.AssignedConveyorsCount != 0;
				}

				if (isRunning)
                    StartAnimations();
			    else
                    StopAnimations();
            }

			BuildingStateVisualizationController.UpdateStateVisualizations(newAsteroid);
		    
            if (_model != null && _model.AnimationExists)
            {
                // Seeding with the building Id (cast to int) gives each building a stable
                // animation variant across calls.
                var rnd = new System.Random((int) Id);
                var animationIndex = rnd.Next();

                if (producingBuilding != null)
                {
                    IReadonlyConveyorModel currConveyor = null;

                    foreach (var conveyor in producingBuilding.Conveyors)
                    {
                        if (conveyor.IsAssigned)
                        {
                            currConveyor = conveyor;
                            break;
                        }
                    }

                    if (currConveyor != null)
                    {
                        // Back-computes the production start time. Example: completion 10000, 4
                        // ordered, 500 per product gives a start of 8000, so the animation can
                        // resume mid-cycle.
                        var newState = currConveyor.EstimatedCompletionTime - (currConveyor.OrderedCount * currConveyor.DurationPerOneProduct);
                        _model.PlayAnimation(
                            newState,
                            currConveyor.EstimatedCompletionTime,
                            currConveyor.IsPaused,
                            animationIndex);
                    }
                    else
                    {
                        _model.SetIdleState(animationIndex);
                    }
                }
                else
                {
                    // Mines are also shown paused while the base is over its resource limit, even
                    // when not paused themselves.
                    var pauseState = IsPaused();
                    if (BuildingModel.BuildingBranchRootType == EntityType.Mine && BaseView2.ShownBase.IsOverlimit(EntityCategory.Resource))
                        pauseState = true;
                    _model.SetIdleState(animationIndex);
                    _model.Paused = pauseState;
                }
            }

		}

		public void OnProcessFinishedForDeuterium()
		{
			// Puts the pooled effect at the visual model's pose; requires a loaded model.
			var go = BaseResourceContainer.Instance.GetProcessFinishingEffect(Configuration.PositionType);
			if (go == null)
				return;
			go.transform.position = _model.transform.position;
			go.transform.rotation = _model.transform.rotation;
		}

        /// <summary>
        /// Only re-enables the effects child; stopped Animation components are left to the
        /// animation state set in AdjustAnimations.
        /// </summary>
        private void StartAnimations()
		{
			if (_gameObject == null)
				return;

			if (_effectsGameObject != null)
				_effectsGameObject.SetActive(true);
		}

		private void StopAnimations()
		{
			if (_gameObject == null)
				return;

			if (_effectsGameObject != null)
				_effectsGameObject.SetActive(false);

		    // Only direct children other than the scaffolding holder are searched, so scaffolding
		    // keeps animating while the building is stopped.
		    foreach (var child in transform.Cast<Transform>().Where(child => child.name != ScaffoldingHolderName))
		    {
                foreach (Animation animation in child.GetComponentsInChildren<Animation>())
                {
                    animation.Stop();
                }
		    }
		}

		/// <summary>
		/// Creates the level icon on first use, parented to this object, then writes the level into
		/// the label of its first direct child that has a UILabel; it expects such a child to
		/// exist.
		/// </summary>
		private void SetBuildingLevelIcon()
		{
			if (_placingMode)
				return;

		    if (_buildingLevelIconGameObject == null && _gameObject != null)
			{
                ClearBuildingLevelIcon();
                _buildingLevelIconGameObject = BaseResourceContainer.Instance.GetBuildingLevelIcon();
			    ClassExtensions.SetParent(_buildingLevelIconGameObject, _gameObject);
			}

			if (_buildingLevelIconGameObject != null)
			{
				for (int i = 0; i < _buildingLevelIconGameObject.transform.childCount; i++)
				{
					var child = _buildingLevelIconGameObject.transform.GetChild(i);
					_buildingLevelLabel = child.GetComponent<UILabel>();
					if (_buildingLevelLabel != null)
						break;
				}
				_buildingLevelLabel.text = Level.ToString();
			}
		}

		private void ClearBuildingLevelIcon()
		{
		    if (_buildingLevelIconGameObject == null)
		    {
		        return;
		    }

            Destroy(_buildingLevelIconGameObject);
            _buildingLevelIconGameObject = null;
		}

		/// <summary>
		/// Unless forced, this refreshes at most every 1000 to 3000 ticks because of the 0.5 to 1.5
		/// random factor. It needs BuildingModel to be non-null.
		/// </summary>
		private void UpdateStatusIcons(bool force)
		{
		    if (_prevUpdateStatusIcons + _updateStatusIconsInterval > AppGlobalVariables.ServerTick && !force)
		        return;

            _prevUpdateStatusIcons = AppGlobalVariables.ServerTick + (long)(_updateStatusIconsInterval * (UnityEngine.Random.value + 0.5f));

			if (_statusIcons == null)
			{
                _statusIcons = BaseResourceContainer.Instance.GetBuildingStatusIcon();
			    _statusIcons.transform.parent = transform;
            }

            var manualPaused = false;
            var autoPaused = false;
            var IsInQueue = false;

			var switchableBuilding = BuildingModel as IReadonlySwitchableBuildingModel;
		    if (switchableBuilding != null)
		    {
		        manualPaused = switchableBuilding.ManualPaused;
                autoPaused = switchableBuilding.AutoPaused;
		    }

			// A current process conveyor overrides the switchable pause flags, so construction or
			// upgrade state wins.
			if (BuildingModel.CurrProcessConveyor != null)
            {
                manualPaused = BuildingModel.CurrProcessConveyor.ManualPaused;
                autoPaused = BuildingModel.CurrProcessConveyor.AutoPaused;
                IsInQueue = BuildingModel.CurrProcessConveyor.IsInQueue;
            }

            var storages = BuildingModel.StoredCategories;

            // An emergency stop is shown when any category this building stores is over the base
            // limit.
            var emeregencyStop = false;
		    foreach (var entityCategory in storages)
		    {
		        if (BaseView2.ShownBase.IsOverlimit(entityCategory))
		        {
		            emeregencyStop = true;
                    break;
                }
		    }

            _statusIcons.SetState(manualPaused, autoPaused, emeregencyStop, IsInQueue, BuildingType);
            // Status icons sit 0.3 above the level icon height computed for this building.
            AdjustIconPositionForBuildingSize(_statusIcons.gameObject, 0.3f);
		}

        public void UpdateProductionProgressbars()
        {
            // Production buildings other than the main building get one progress bar per conveyor.
            if (!IsProductionBuilding() || BuildingType == EntityType.MainBuilding)
            {
                return;
            }

            var producingBuilding = BuildingModel as IReadonlyProducingBuildingModel;
            if (producingBuilding == null)
            {
                return;
            }

            // Bars are only ever added, up to ConveyorsCount, and never removed.
            for (var i = _productionProgressBars.Count; i < producingBuilding.ConveyorsCount; i++)
            {
                AddProductionProgressbar();
            }

            var j = 0;
            // Conveyors with Id -1 get no bar. Example: 3 conveyors with one at -1 fills bars 0
            // and 1, and bar 2 is cleared with null. This needs ConveyorsCount to be at least the
            // number of conveyors with a real Id.
            foreach (var conveyor in producingBuilding.Conveyors)
            {
                if (conveyor.Id == -1)
                {
                    continue;
                }

                _productionProgressBars[j].UpdateConveyor(conveyor);
                j++;
            }

            for (; j < _productionProgressBars.Count; j++)
            {
                _productionProgressBars[j].UpdateConveyor(null);
            }
        }

        private GameObject ProductionProgressBarsHolder
        {
            get
            {
                // Created on first use, 1.27 above the building origin.
                if (_productionProgressBarsHolder == null)
                {
                    _productionProgressBarsHolder = new GameObject("ProgressHolder");
                    _productionProgressBarsHolder.SetParent(gameObject);
                    _productionProgressBarsHolder.transform.localPosition = new Vector3(0, 1.27f, 0);
                }

                return _productionProgressBarsHolder;
            }
        }

        private void AddProductionProgressbar()
        {
            var producationProgressBar = BaseResourceContainer.Instance.GetProductionProgressBar();
            ClassExtensions.SetParent(producationProgressBar, ProductionProgressBarsHolder);

            var localPos = producationProgressBar.transform.localPosition;
            // Bars are stacked upward. Example: the third bar (Count 2) is raised 0.35 + 0.8 =
            // 1.15 above its prefab height.
            localPos.y += 0.35f + _productionProgressBars.Count * 0.4f;
            producationProgressBar.transform.localPosition = localPos;

            var progressBar = producationProgressBar.GetComponent<ProductionProgressBar>();
            // Starts hidden until UpdateConveyor is given data.
            progressBar.gameObject.SetActive(false);

            _productionProgressBars.Add(progressBar);
        }

        private void SetConstructionProgressLabel(bool isSalvage)
        {
            if (!isSalvage)
            {
                _constructionProgressGameObject = BaseResourceContainer.Instance.GetConstructionProgressLabel();
            }
            else
            {
                _constructionProgressGameObject = BaseResourceContainer.Instance.GetSalvageProgressLabel();
            }

            ClassExtensions.SetParent(_constructionProgressGameObject, _gameObject);


            if (_constructionProgressbarHeightEnabled)
            {
                Vector3 pos = _constructionProgressGameObject.transform.localPosition;
                pos.y = _constructionProgressbarHeight;
                _constructionProgressGameObject.transform.localPosition = pos;
            }

            _constructionProgressLabel = _constructionProgressGameObject.GetComponentInChildren<UISlider>();

            // Forced so the status icons are placed next to the new slider at once instead of
            // waiting for the throttle.
            UpdateStatusIcons(true);
        }


        private void DestroyConstructionProgressLabel()
        {
            // The references are not reset, but Unity's == reports destroyed objects as null, so
            // Update recreates the slider for the next process.
            if (_constructionProgressLabel != null)
            {
                Destroy(_constructionProgressLabel);
            }

            if (_constructionProgressGameObject != null)
            {
                Destroy(_constructionProgressGameObject);
            }
        }

        /// <summary>
        /// Height is the top of the cached model bounds above the building origin; mines use a
        /// fixed 0.7. Then 0.1 and heightAddition are added, and the icon goes 0.5 higher during
        /// construction or upgrade. Example: bounds top 3.2, origin 1.0, status icons: 2.2 + 0.1 +
        /// 0.3 = 2.6, or 3.1 while upgrading.
        /// </summary>
        private void AdjustIconPositionForBuildingSize(GameObject iconGameObject, float heightAddition)
        {
            if (_placingMode)
            {
                return;
            }

            // Starbases keep the icon positions from their prefab.
            if(BuildingModel is IReadonlyStarbaseModel)
            {
                return;
            }

            var bounds = GetModelBounds();
                 
            var y = bounds.max.y - transform.position.y;

			if (BuildingModel.BuildingBranchRootType == EntityType.Mine)
			{
				y = 0.7f;
			}
			
            y += 0.1f;

            y += heightAddition;

            if (_constructionProgressGameObject != null)
            {
                // The progress slider is placed before the construction offset is added, so the
                // icon ends up above the slider.
                _constructionProgressGameObject.transform.localPosition = transform.up * y;
            }

            if (BuildingModel.CurrentProcessType == ProcessType.CONSTRUCTION || BuildingModel.CurrentProcessType == ProcessType.UPGRADE)
            {
                y += 0.5f;
            }

            iconGameObject.transform.localPosition = Vector3.up * y;
        }

	    private Bounds GetModelBounds()
	    {
            return _modelBounds;
	    }

        /// <summary>
        /// Starts with a zero-size box at the model's (or this object's) position, so the pivot is
        /// always inside. Particle renderers and scaffolding materials are left out, so effects and
        /// scaffolding don't raise the icons.
        /// </summary>
        private void UpdateModelBounds()
        {
            Bounds bounds;
            Renderer[] renderers;
            
            if (_model == null)
            {
                renderers = GetComponentsInChildren<Renderer>();
                bounds = new Bounds(transform.position, Vector3.zero);
            }
            else
            {
                renderers = _model.GetComponentsInChildren<Renderer>();
                bounds = new Bounds(_model.transform.position, Vector3.zero);
            }

            foreach (var renderer in renderers)
            {
                if (renderer.particleSystem != null)
                {
                    continue;
                }

                if (renderer.sharedMaterial != null && renderer.sharedMaterial.name.Contains("Scaffolding"))
                {
                    continue;
                }

                bounds.Encapsulate(renderer.bounds);
            }

            _modelBounds = bounds;
        }

	    public override string ToString()
		{
			return "EntityType: " + BuildingType;
		}

        #region getters

        public BaseLogic.BuildingLevelConfig GetCurrentConfig()
		{
			// Checks that the model's own level config matches the config lookup.
			if(BuildingModel != null) AppUtils.AssertBool(BuildingModel.CurrLevelConfig == Configuration.GetLevelConfig(Level), "BaseRefactoringn error");
			return Configuration.GetLevelConfig(Level);
        }

        public BaseLogic.BuildingLevelConfig GetPrevLevelConfig()
        {
            return Configuration.GetLevelConfig(Level - 1);
        }

		public BaseLogic.BuildingLevelConfig GetNextConfig(ProcessType processType)
		{
			// Only upgrade-type processes move to the next level; construction, normal and salvage
			// use the current level's config.
			if (processType == ProcessType.CONSTRUCTION
				|| processType == ProcessType.NORMAL
				|| processType == ProcessType.SALVAGE)
			{
				return GetCurrentConfig();
			}

			return Configuration.GetLevelConfig(Level + 1);
		}

		public BaseLogic.BuildingLevelConfig GetLevelConfig(int inLevel)
		{
			return Configuration.GetLevelConfig(inLevel);
		}

		public bool IsPaused()
		{
			if (AutoPaused)
				return true;
			if (ManualPaused)
				return true;
			return false;
		}

		public bool IsProductionBuilding()
		{
			return Configuration.IsProductionBuilding;
		}

		public ProcessType GetProcessType()
		{
			return BuildingModel.CurrentProcessType;
		}

	    #endregion

	    #region positioning

        /// <summary>
        /// Needs positions. The collider prefab for the position type is created once; later calls
        /// clear it and register its child colliders again.
        /// </summary>
        private void SetBuildingCollider()
        {
            if (_positions == null)
                return;

            if (_collider == null)
            {
                _collider = BaseResourceContainer.Instance.GetBuildingCollider(Configuration.PositionType);
                _collider.gameObject.SetParent(gameObject);
            }
            else
            {
                _collider.ClearColliders();
            }

            var colliders = _collider.GetComponentsInChildren<Collider>();
            if (colliders != null)
            {
                foreach (var collider in colliders)
                {
                    _collider.AddCollider(collider);
                }
            }
        }

		/// <summary>
		/// A preview or a building under construction uses the hologram with upgrade index 0;
		/// otherwise the upgrade index comes from type, level and base type. Any change in those
		/// values, or in the type, returns the old model to the pool and builds a new one; branch
		/// index stays 0 here.
		/// </summary>
		protected virtual void SetBuildingModel()
		{
            if (BaseView2.ShownBase == null)
            {
                return;
		    }

            var basesType = BaseView2.ShownBase.Type;
            var upgradeInd = 0;
            var branchInd = 0;
            var isHologram = false;

            if (_placingMode || BuildingModel.CurrentProcessType == ProcessType.CONSTRUCTION)
            {
                isHologram = true;
            }
            else
            {
                upgradeInd = BaseLogic.BuildingConfig.GetUpgradeInd(ActualBuildingType, Level, BaseView2.ShownBase.Type);
            }

            if (_model == null || _currModelUpgradeInd != upgradeInd || _currModelBranchInd != branchInd ||
                _currModelIsHologram != isHologram || _currModelBuildingType != ActualBuildingType)
            {
                if (_model != null)
                {
                    Pool.Instance.Push(_model);
                    // Cleared first so the setter's null path runs and no icon work is done for
                    // the pooled model.
                    _model = null;
                }

                _model = BaseResourceContainer.CreateBuildingModelInstance(ActualBuildingType, upgradeInd, branchInd, isHologram, BaseView2.ShownBase.Type);
                _model.gameObject.SetParent(_gameObject);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;

                // Stored so later calls skip the rebuild while nothing has changed.
                _currModelUpgradeInd = upgradeInd;
                _currModelBranchInd = branchInd;
                _currModelIsHologram = isHologram;
                _currModelBuildingType = ActualBuildingType;
            }
		}

		/// <summary>
		/// Locks the building in place, then calls SetPosition again; because _isMovable is now
		/// false, this claims the hexes. A concrete base is added only above quality level 0, and
		/// mines get an empty holder instead. The building is then tilted to the averaged surface
		/// normal.
		/// </summary>
		private void Place()
		{
			_isMovable = false;

			SetPosition(_positions);

			if(QualityResourcesController.GetCurrResourceQualityInd() > 0)
			{
                _concrete = (BuildingModel != null && BuildingModel.BuildingBranchRootType == EntityType.Mine) 
                    ? new GameObject("EmptyConcreteHolder") 
                        : BaseResourceContainer.Instance.GetConcreteGameObject(Configuration.PositionType);
			    _concrete.transform.parent = transform;
			    _concrete.transform.localPosition = Vector3.zero;
			}

			switch (Configuration.PositionType)
			{
				case BaseLogic.BuildingPositionType.SingleHex:
				{
					transform.up = _positions[0].UpDirection;

					break;
				}
				case BaseLogic.BuildingPositionType.TripleHex:
				{
					// Get the average direction of faces in all three hexes
					var up = Vector3.zero;
					foreach (var position in _positions)
					{
						up += position.UpDirection;
					}
					up /= 3;

					// Adjust concrete rotation
					var yAngle = Mathf.RoundToInt(transform.eulerAngles.y);
					if (_concrete != null)
					{
						// When the rounded yaw is within 5 degrees of 0, 120, 240 or 360, the
						// concrete is turned 180 degrees before tilting.
						if ((yAngle >= -5 && yAngle <= 5) ||
							(yAngle >= 115 && yAngle <= 125) ||
							(yAngle >= 235 && yAngle <= 245) ||
							(yAngle >= 355 && yAngle <= 365))
						{
							_concrete.transform.Rotate(0.0f, 180.0f, 0.0f);
						}
					}

					transform.rotation = Quaternion.FromToRotation(transform.up, up) * transform.rotation;
					if (_concrete != null)
						_concrete.transform.rotation = Quaternion.FromToRotation(_concrete.transform.up, up) *
													   _concrete.transform.rotation;
					break;
				}
				case BaseLogic.BuildingPositionType.SevenHex:
				{
					// Get the average direction of faces in all seven hexes
					var up = Vector3.zero;
					foreach (var position in _positions)
					{
						// Seven-hex buildings take each hex mesh's first normal in world space
						// instead of UpDirection.
						up += position.transform.TransformDirection(position.GetComponent<MeshFilter>().sharedMesh.normals[0]);
					}
					up /= 7;

					// Adjust concrete rotation
					var yAngle = Mathf.RoundToInt(transform.eulerAngles.y);
					if (_concrete != null)
					{
						if ((yAngle >= -5 && yAngle <= 5) ||
							(yAngle >= 115 && yAngle <= 125) ||
							(yAngle >= 235 && yAngle <= 245) ||
							(yAngle >= 355 && yAngle <= 365))
						{
							_concrete.transform.Rotate(0.0f, 180.0f, 0.0f);
						}
					}

					transform.rotation = Quaternion.FromToRotation(transform.up, up) * transform.rotation;
					if (_concrete != null)
						_concrete.transform.rotation = Quaternion.FromToRotation(_concrete.transform.up, up) *
													   _concrete.transform.rotation;

					break;
				}
				default:
				{ break; }
			}

            // Colliders are rebuilt after rotation so they match the final pose.
            SetBuildingCollider();

			if (_concrete != null)
				_concrete.transform.localScale = Vector3.one;
		}

		public void SetPosition(HexCoo hexCoo)
		{
			SetPosition(new[] { hexCoo });
		}

		/// <summary>
		/// Coordinates are resolved to hexagons of the shown asteroid; a null array is ignored.
		/// </summary>
		public void SetPosition(HexCoo[] hexesCoo)
		{
			if (hexesCoo == null)
				return;

			var hexes = new Hexagon[hexesCoo.Length];
			for (var i = 0; i < hexesCoo.Length; i++)
			{
				hexes[i] = BaseView2.ShownBaseAsteroidModel.GetHexagon(hexesCoo[i]);
			}

			SetPosition(hexes);
		}

		/// <summary>
		/// Hex ownership changes only once placed. The type must be single, triple or seven hex and
		/// the count 1, 3 or 7, but the two need not match. The building then sits at the centroid
		/// of the hexes.
		/// </summary>
		public void SetPosition(params Hexagon[] hexes)
		{
			if (!_isMovable)
			{
				if (_positions != null)
				{
					foreach (var position in _positions)
					{
						position.BuildingOnHex = null;
					}
				}

				foreach (var hex in hexes)
				{
					hex.BuildingOnHex = this;
				}
			}

			if (Configuration.PositionType != BaseLogic.BuildingPositionType.SingleHex
				&& Configuration.PositionType != BaseLogic.BuildingPositionType.TripleHex
				&& Configuration.PositionType != BaseLogic.BuildingPositionType.SevenHex)
			{
				throw new InvalidOperationException();
			}

			if (hexes.Length != 1 && hexes.Length != 3
				&& hexes.Length != 7
				)
			{
				throw new InvalidOperationException();
			}

			_positions = hexes;

			var center = Vector3.zero;
			foreach (var hex in hexes)
			{
				center += hex.position;
			}
			center /= hexes.Length;

			transform.position = center;

			// Dirty hack!
			if (hexes.Length > 1)
			{
				// Multi-hex buildings face their first hex, which sets the yaw that Place's
				// concrete check reads.
				transform.LookAt(hexes[0].position);
			}
		}

        #endregion

        #region modelview

        /// <summary>
        /// Order matters: Init swaps the model before progress bars, position and status icons are
        /// updated. AdjustAnimations runs before Init and again inside it for placed buildings.
        /// </summary>
        public virtual void UpdateBuldingInfo(bool newAsteroid = false)
        {
            UpdateLevelLabel();
            AdjustAnimations(newAsteroid);
            Init();
            UpdateProductionProgressbars();
            UpdatePosition();
            UpdateStatusIcons(false);
        }

        private void UpdatePosition()
        {
            var needPositionUpdate = false;

            // Compares hex line and position index by index; BuildingModel.Positions needs at
            // least as many entries as _positions. A view with no positions always updates.
            if(_positions != null)
            {
                for (var i = 0; i < _positions.Length; i++)
                {
                    if (_positions[i].line != BuildingModel.Positions[i].Line ||
                        _positions[i].linePosition != BuildingModel.Positions[i].PositionInLine)
                    {
                        needPositionUpdate = true;
                        break;
                    }
                }
            }
            else
            {
                needPositionUpdate = true;
            }

            if (!needPositionUpdate)
            {
                return;
            }

            SetPosition(BuildingModel.Positions);
            SetBuildingCollider();
        }

	    /// <summary>
	    /// Returns null with a warning when no prefab exists for the model's type. The model must
	    /// exist on the shown base, since its type is read without a check.
	    /// </summary>
	    public static Building DeserializeAndInstantiate(
                                    long baseId, long buildingId, 
                                    Transform parent, 
                                    bool newAsteroid = false)
        {
            var buildingModel = BaseView2.ShownBase.GetBuildingById(buildingId);

            var type = buildingModel.BuildingType;

            var building = BaseResourceContainer.Instance.GetBuildingGameObject(type, parent);
            if (building == null)
            {
                Debug.LogWarning($"Cannot find building of type {type} in BaseResourceContainer");
                return null;
            }

            building.InitView(buildingId, baseId, BaseView2.ShownPlayer.Id);
            building.UpdateBuldingInfo(newAsteroid);
            building.DeserializeBuildingPosition();

            return building;
        }

        protected virtual void DeserializeBuildingPosition()
        {
			if (_placingMode) return;

			// Positions first, then Place, which rotates, adds concrete and claims the hexes.
			SetPosition(BuildingModel.Positions);
            Place();
        }

        public CommandData SerializePosition()
        {
            // Produces { type, position: { hexes: [...] } } from the serialized type field; needs
            // _positions to be set.
            var result = new CommandData();

            result.SetInt("type", (int) BuildingType);

            var positionObj = new CommandData();
            result.SetCommandData("position", positionObj);

            var hexes = new ArrayList();
            positionObj.SetArray("hexes", hexes);

            _positions.ForEach(hex => { hexes.Add(hex.Serialize()); });

            return result;
        }

        public Transform GetScaffoldingParent()
        {
            if (_scaffoldingHolder == null)
            {
                _scaffoldingHolder = new GameObject(ScaffoldingHolderName).transform;
                _scaffoldingHolder.gameObject.SetParent(_gameObject);
            }

            return _scaffoldingHolder;
        }

        /// <summary>
        /// Highest collider top above the building origin; with no colliders the result stays near
        /// float.MinValue.
        /// </summary>
        private float GetBuildingHeight()
        {
            var result = float.MinValue;

            foreach (var colider in _collider.Colliders)
            {
                result = Mathf.Max(result, colider.bounds.max.y);
            }

            return result - transform.position.y;
        }

        private void InitSalvageAnimation()
        {
            if (salvageAnimationStarted)
            {
                return;
            }

            salvageAnimationStarted = true;
            _salvagedBuildingDefaultY = _model.transform.localPosition.y;
            _salvagedBuildingHeight = GetBuildingHeight();
        }

        private void UpdateSalvageAnimation()
        {
            if (!salvageAnimationStarted)
            {
                return;
            }

            if (BuildingModel.CurrProcessConveyor == null)
            {
                return;
            }

            if (BuildingModel.CurrentProcessType != ProcessType.SALVAGE)
            {
                return;
            }

            var localPosition = _model.transform.localPosition;
            // Sinks the model as salvage progresses. Example: height 2 and progress 0.25 lower it
            // by 0.5 from its starting local y.
            localPosition.y = _salvagedBuildingDefaultY - (_salvagedBuildingHeight * BuildingModel.CurrProcessConveyor.Progress);

            _model.transform.localPosition = localPosition;

        }

        /// <summary>
        /// Frees the hexes and overlays even when the object is already gone. It then returns the
        /// model to the pool and destroys the object, which runs OnDestroy and unregisters the
        /// observer.
        /// </summary>
        public void Destroy()
        {
            ClearBuildingLevelIcon();
            DestroyConstructionProgressLabel();

            if (_positions != null)
            {
                foreach (var position in _positions)
                {
                    position.BuildingOnHex = null;
                }
            }

            if (this._gameObject == null)
            {
                return;
            }

            if (Pool.Instance != null)
            {
                Pool.Instance.Push(_model);
            }

            _model = null;
            Destroy(_gameObject);
        }

        #endregion

        #region raycasting

        public void Highlight(bool enabled)
        {
            // The cached flag skips repeated calls; it is not updated when no Outlinable child
            // exists, so a later call tries again.
            if (enabled == _isHighlighted)
                return;

            Transform outlinableTransform = null;

            if (_model != null)
            {
                outlinableTransform = _model.transform.FindChild("Outlinable");
            }

            if (outlinableTransform == null)
            {
                return;
            }

            var glowSpaceMask = LayerMask.NameToLayer("glow outline");
            var defaultMask = LayerMask.NameToLayer("Default");

            var isHighlighted = outlinableTransform.gameObject.layer == glowSpaceMask;

            if (isHighlighted != enabled)
            {
                // Moves the Outlinable subtree between the glow outline layer and the default
                // layer.
                RenderObjectCamera.SetLayerRecursively(outlinableTransform.gameObject, enabled ? glowSpaceMask : defaultMask);
            }

            _isHighlighted = enabled;
        }

        public bool Raycast(Ray ray, out RaycastHit hit) 
        {
            // Without a collider the ray misses and hit is left at its default value.
            if (_collider == null)
            {
                hit = new RaycastHit();
                return false;
            }

            return _collider.Raycast(ray, out hit, float.MaxValue);
        }

        #endregion

        #region buildingmodel

        /// <summary>
        /// Not cached: each read walks player, base and building, so it follows server updates and
        /// returns null once any link is missing.
        /// </summary>
        public IReadonlyBuildingModel BuildingModel
        {
            get 
            {
                var player = PlayerModel.GetPlayer(PlayerId);

                if (player == null)
                {
                    return null;
                }

                var baseModel = player.GetBaseModel(BaseId);

                if (baseModel == null)
                {
                    return null;
                }

                return baseModel.GetBuildingById(Id);
            }
        }

        #endregion

        #region observer

        /// <summary>
        /// Expects the data model to exist for these ids when the observer is first added.
        /// </summary>
        public virtual void InitView(long buildingId, long baseId, long playerId)
        {
            Id = buildingId;
            BaseId = baseId;
            PlayerId = playerId;

            if (!_observerAdded)
            {

                BuildingModel.AddObserver(this);
                _observerAdded = true;    
            }
        }

        private void DestroyView()
        {
            _destroyed = true;
            if (_observerAdded)
            {
                if (BuildingModel != null)
                {
                    BuildingModel.RemoveObserver(this);
                }

                _observerAdded = false;
            }
        }

        /// <summary>
        /// Resource notifications that don't concern this building are dropped; anything else
        /// refreshes the whole view.
        /// </summary>
        public virtual void UpdateData(IObservable data)
        {
            if (IsNotObservedOneResourceChange(data as OneResourceObservable))
            {
                return;
            }

            UpdateBuldingInfo();
        }

        /// <summary>
        /// Returns true only for a resource notification that should be ignored. Non-resource data,
        /// workers, energy and categories stored by this building all cause a refresh.
        /// </summary>
        private bool IsNotObservedOneResourceChange(OneResourceObservable observable)
        {
            if (observable == null)
            {
                return false;
            }

            if (observable.Type == EntityType.Worker || observable.Type == EntityType.Energy)
            {
                return false;
            }

            // buildings are not sharing produced resources between each other
            // AND building should not consume energy to start production
            var category = Entity.EntityTypeToCategory(observable.Type);
            foreach (var storedCategory in BuildingModel.StoredCategories)
            {
                if (category == storedCategory)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
