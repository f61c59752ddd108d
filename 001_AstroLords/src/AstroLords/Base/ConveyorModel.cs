/*
 * Models one production slot on a player's base. It tracks an order for a result entity, the
 * points completed toward it, and its pause and queue state. Consumption, price, speed and order
 * limits come from config values wrapped in buffable objects. The constructors and UpdateFrom all
 * go through Init, which reads config by parent building type, level and product, and builds each
 * buffable with predicates keyed on base, building and product or process. Progress accrues
 * lazily: UpdatePoints adds elapsed time times performance to the stored points and moves the last
 * update time, so it must run before pause state changes.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base.Workers;
using AstroLords.Buffs;
using AstroLords.Business;
using AstroLords.Domain;
using AstroLords.Manning;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Datatypes;
using BaseLogic;
using Clean.Domain.Identities;

namespace AstroLords.Base
{
	/// <summary>
	/// An id of -1 means no order is assigned; RequiredPoints, Progress and the active consumption
	/// values then fall back to zero, and EstimatedCompletionTime to long.MaxValue.
	/// </summary>
	internal class ConveyorModel : Observable, IAutoPausable, IReadonlyConveyorModel, IObservable
	{
		private long _buildingId;

		private readonly long _baseId;

		private BuffableInt _workersConsumption;

		private BuffableInt _energyConsumption;

		private BuffableLong _performance;

		private BuffableInt _maxOrderCount;

		private EntityType _resultType;

		private long _id;

		/// <summary>
		/// Last moment points were settled, in the same units as AppGlobalVariables.ServerTick;
		/// elapsed time since then is multiplied by performance in UpdatePoints.
		/// </summary>
		private long _lastUpdateTime;

		/// <summary>
		/// Points accumulated up to _lastUpdateTime only; time after that is not counted until
		/// UpdatePoints runs again.
		/// </summary>
		private long _completedPointsBeforeLastUpdateTime;

		private ProcessType _processType;

		private bool _manualPaused;

		private bool _autoPaused;

		private int _parentBuildingLevel;

		private BuffableLong _requiredPointsPerOneProduct;

		private EntityType _parentBuildingType;

		public readonly long _playerId;

		private BuffableDictionary _price;

		/// <summary>
		/// _baseId and _playerId are readonly, so they are set here rather than in Init, and
		/// UpdateFrom cannot change them.
		/// </summary>
		private ConveyorModel(long id, long baseId, long playerId, long buildingId, EntityType resultType, ProcessType processType, int orderedCount, long lastUpdateTime, bool manualPaused, bool autoPaused, long completedPoints, EntityType parentBuildingType, int parentBuildingLevel, bool isInQueue)
		{
			_baseId = baseId;
			_playerId = playerId;
			Init(id, buildingId, baseId, resultType, processType, orderedCount, lastUpdateTime, manualPaused, autoPaused, completedPoints, parentBuildingType, parentBuildingLevel, isInQueue);
		}

		/// <summary>
		/// Overload for a single product with an explicit process type; the ordered count is fixed
		/// at 1.
		/// </summary>
		public ConveyorModel(long id, long baseId, long playerId, long buildingId, EntityType buildingType, ProcessType processType, long lastUpdateTime, bool paused, bool autoPaused, long completedPoints, EntityType parentBuilding, int parentBuildingLevel, bool isInQueue)
			: this(id, baseId, playerId, buildingId, buildingType, processType, 1, lastUpdateTime, paused, autoPaused, completedPoints, parentBuilding, parentBuildingLevel, isInQueue)
		{
		}

		/// <summary>
		/// Overload for ordinary production: the process type is NORMAL and the ordered count is
		/// taken as given.
		/// </summary>
		public ConveyorModel(long id, long baseId, long playerId, long buildingId, EntityType resultType, int orderedCount, long lastUpdateTime, bool paused, bool autoPaused, long completedPoints, EntityType factoryType, int factoryLevel, bool isInQueue)
			: this(id, baseId, playerId, buildingId, resultType, ProcessType.NORMAL, orderedCount, lastUpdateTime, paused, autoPaused, completedPoints, factoryType, factoryLevel, isInQueue)
		{
		}

		/// <summary>
		/// Building-category results look up a modification config that also depends on the process
		/// type; every other result uses the factory product config of the parent building and
		/// level.
		/// </summary>
		public ProductConfig Config
		{
			get
			{
				if (Entity.EntityTypeToCategory(ResultType) == EntityCategory.Building)
				{
					return BuildingConfig.GetBuildingModificationProductConfig(_parentBuildingType, _parentBuildingLevel, _processType, ResultType);
				}
				return BuildingConfig.GetFactoryProductConfig(_parentBuildingType, _parentBuildingLevel, ResultType);
			}
		}

		/// <summary>
		/// For building results the slot is read from MainBuilding at level 1 instead of the parent
		/// building; the slot entry is then picked by ResultType.
		/// </summary>
		public ConveyorSlotConfig SlotConfig
		{
			get
			{
				EntityType entityType = _parentBuildingType;
				int buildingLevel = _parentBuildingLevel;
				if (Entity.EntityTypeToCategory(ResultType) == EntityCategory.Building)
				{
					entityType = EntityType.MainBuilding;
					buildingLevel = 1;
				}
				return BuildingConfig.GetBuildingConfig(entityType).GetLevelConfig(buildingLevel).ConveyorSlots[ResultType];
			}
		}

		public long BuildingId
		{
			get
			{
				return _buildingId;
			}
		}

		public long BaseId
		{
			get
			{
				return _baseId;
			}
		}

		/// <summary>
		/// Reports zero while unassigned, paused or queued, so only a running conveyor contributes;
		/// the AutoPausable variants below return the buffed value regardless of state.
		/// </summary>
		public int WorkerConsumption
		{
			get
			{
				if (!IsAssigned || IsPaused || IsInQueue)
				{
					return 0;
				}
				return _workersConsumption.Value;
			}
		}

		public int EnergyConsumption
		{
			get
			{
				if (!IsAssigned || IsPaused || IsInQueue)
				{
					return 0;
				}
				return _energyConsumption.Value;
			}
		}

		public int AutoPausableWorkersConsumption
		{
			get
			{
				return _workersConsumption.Value;
			}
		}

		public int AutoPausableEnergyConsumption
		{
			get
			{
				return _energyConsumption.Value;
			}
		}

		public int MaxOrderCount
		{
			get
			{
				return _maxOrderCount.Value;
			}
		}

		public EntityType ResultType
		{
			get
			{
				return _resultType;
			}
		}

		/// <summary>
		/// Non-mineral, non-building results resolve the parent building by _buildingId; minerals
		/// and building results resolve the base's MainBuilding instead.
		/// </summary>
		public IReadonlyBuildingModel ObsoleteParentBuilding
		{
			get
			{
				if (ResultType != EntityType.Minerals && Entity.EntityTypeToCategory(ResultType) != EntityCategory.Building)
				{
					return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).GetBuildingById(_buildingId);
				}
				return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).GetBuildingByType(EntityType.MainBuilding);
			}
		}

		public IReadonlyBuildingModel ParentBuilding
		{
			get
			{
				return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).GetBuildingById(_buildingId);
			}
		}

		/// <summary>
		/// Counts entities on the base the view currently shows, not on this conveyor's base,
		/// against unit price times OrderedCount; e.g. a price of 5 with 3 ordered needs 15.
		/// </summary>
		public bool EnoughEntitiesOnShownBase(EntityType inType)
		{
			return BaseView2.ShownPlayer.EntitiesCount(inType, BaseView2.ShownBase.Id) >= Price.GetQuantityInEntityType(inType) * OrderedCount;
		}

		/// <summary>
		/// Empty when no points are required (unassigned or zero points); otherwise remaining
		/// points over performance, e.g. 600 required, 150 done, performance 3 gives 150 before
		/// formatting.
		/// </summary>
		public string TimeLeft
		{
			get
			{
				if (RequiredPoints == 0L)
				{
					return string.Empty;
				}
				long seconds = (long)((float)(RequiredPoints - CompletedPoints) / (float)Performance);
				return seconds.ToDayHourMinutesSecondsString(3);
			}
		}

		/// <summary>
		/// While inactive, EnergyConsumption reports zero, so the full buffed amount is compared
		/// with free energy; while active, the check only requires free energy not to be negative.
		/// </summary>
		public bool EnoughEnergyWhenActive()
		{
			if (!IsAssigned || IsPaused || IsInQueue)
			{
				return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).FreeEnergy >= AutoPausableEnergyConsumption;
			}
			return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).FreeEnergy >= 0;
		}

		/// <summary>
		/// Same rule as EnoughEnergyWhenActive, applied to workers.
		/// </summary>
		public bool EnoughWorkersWhenActive()
		{
			if (!IsAssigned || IsPaused || IsInQueue)
			{
				return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).FreeWorkers >= AutoPausableWorkersConsumption;
			}
			return PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).FreeWorkers >= 0;
		}

		public long Id
		{
			get
			{
				return _id;
			}
		}

		public long LastUpdateTime
		{
			get
			{
				return _lastUpdateTime;
			}
		}

		public bool IsAssigned
		{
			get
			{
				return _id != -1;
			}
		}

		public int OrderedCount { get; private set; }

		public bool IsPaused
		{
			get
			{
				return _manualPaused || _autoPaused;
			}
		}

		public bool AutoPaused
		{
			get
			{
				return _autoPaused;
			}
			set
			{
				_autoPaused = value;
				NotifyObservers();
			}
		}

		public bool ManualPaused
		{
			get
			{
				return _manualPaused;
			}
			set
			{
				_manualPaused = value;
				NotifyObservers();
			}
		}

		/// <summary>
		/// With no order RequiredPoints is 0, so this is true for an unassigned conveyor whenever
		/// completed points are not negative.
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return CompletedPoints >= RequiredPoints;
			}
		}

		/// <summary>
		/// Fraction of the whole order done, e.g. 150 of 600 gives 0.25; it is not clamped and sees
		/// only points folded in by the last UpdatePoints.
		/// </summary>
		public float Progress
		{
			get
			{
				if (!IsAssigned)
				{
					return 0f;
				}
				return (float)CompletedPoints / (float)RequiredPoints;
			}
		}

		/// <summary>
		/// Current server tick plus RemainingTime.
		/// </summary>
		public long EstimatedCompletionTime
		{
			get
			{
				if (!IsAssigned)
				{
					return long.MaxValue;
				}
				return AppGlobalVariables.ServerTick + RemainingTime;
			}
		}

		/// <summary>
		/// Buffed points per product times the ordered count, e.g. 200 per product and 3 ordered
		/// gives 600.
		/// </summary>
		public long RequiredPoints
		{
			get
			{
				if (!IsAssigned)
				{
					return 0L;
				}
				return _requiredPointsPerOneProduct.Value * OrderedCount;
			}
		}

		public long CompletedPoints
		{
			get
			{
				return _completedPointsBeforeLastUpdateTime;
			}
		}

		/// <summary>
		/// Float division, truncated toward zero by the cast to long; e.g. 450 remaining at
		/// performance 4 gives 112.
		/// </summary>
		public long RemainingTime
		{
			get
			{
				return (long)((float)(RequiredPoints - CompletedPoints) / (float)_performance.Value);
			}
		}

		public long DurationPerOneProduct
		{
			get
			{
				return (long)((float)_requiredPointsPerOneProduct.Value / (float)_performance.Value);
			}
		}

		/// <summary>
		/// Uses the unbuffed original values, so it shows the per-product duration before any buffs
		/// apply.
		/// </summary>
		public long InitialDurationPerOneProduct
		{
			get
			{
				return (long)((float)_requiredPointsPerOneProduct.OriginalValue / (float)_performance.OriginalValue);
			}
		}

		public bool IsInQueue { get; private set; }

		public int ConstructionLineInd { get; private set; }

		public EntityType ObsoleteParentBuildingType
		{
			get
			{
				// Any process other than NORMAL is treated as work of the MainBuilding.
				return (_processType != ProcessType.NORMAL) ? EntityType.MainBuilding : _parentBuildingType;
			}
		}

		public long PlayerId
		{
			get
			{
				return _playerId;
			}
		}

		public EntityContainer Price
		{
			get
			{
				return _price.Value;
			}
		}

		/// <summary>
		/// Goes through the private constructor, so the copy builds its own buffables instead of
		/// sharing this instance's.
		/// </summary>
		public ConveyorModel Clone()
		{
			return new ConveyorModel(_id, _baseId, _playerId, _buildingId, _resultType, _processType, OrderedCount, _lastUpdateTime, _manualPaused, _autoPaused, _completedPointsBeforeLastUpdateTime, _parentBuildingType, _parentBuildingLevel, IsInQueue);
		}

		/// <summary>
		/// Rebuilds this instance's state and buffables from another conveyor while keeping its own
		/// base and player ids; Init writes the pause flags to fields directly, so the property
		/// setters' notifications do not fire.
		/// </summary>
		public void UpdateFrom(ConveyorModel otherConveyor)
		{
			Init(otherConveyor._id, otherConveyor._buildingId, otherConveyor._baseId, otherConveyor._resultType, otherConveyor._processType, otherConveyor.OrderedCount, otherConveyor._lastUpdateTime, otherConveyor.ManualPaused, otherConveyor.AutoPaused, otherConveyor.CompletedPoints, otherConveyor._parentBuildingType, otherConveyor._parentBuildingLevel, otherConveyor.IsInQueue);
		}

		private void Init(long id, long buildingId, long baseId, EntityType resultType, ProcessType processType, int orderedCount, long lastUpdateTime, bool manualPaused, bool autoPaused, long completedPoints, EntityType parentBuildingType, int parentBuildingLevel, bool isInQueue)
		{
			// Old buffables are destroyed before replacements are created. The performance and
			// consumption objects are destroyed here and then recreated.
			DestroyBuffables();
			_performance = null;
			_workersConsumption = null;
			_energyConsumption = null;
			_id = id;
			_buildingId = buildingId;
			_resultType = resultType;
			OrderedCount = orderedCount;
			_lastUpdateTime = lastUpdateTime;
			_manualPaused = manualPaused;
			_autoPaused = autoPaused;
			_completedPointsBeforeLastUpdateTime = completedPoints;
			_processType = processType;
			_parentBuildingType = parentBuildingType;
			_parentBuildingLevel = parentBuildingLevel;
			// Performance is created when absent; otherwise only its base value is refreshed.
			if (_performance == null)
			{
				_performance = GetConstractionPerformanceBuffable(PlayerId, _baseId, _buildingId, parentBuildingType, parentBuildingLevel, resultType);
			}
			else
			{
				_performance.UpdateInitialValue(GetConstractionPerformanceStartValue(parentBuildingType, parentBuildingLevel, resultType), false);
			}
			IsInQueue = isInQueue;
			// InitConsumption reads Config, which depends on _resultType, _parentBuildingType and
			// _parentBuildingLevel, so those must be assigned above first.
			InitConsumption(parentBuildingLevel, _baseId, resultType, processType);
			long points;
			if (Entity.EntityTypeToCategory(ResultType) == EntityCategory.Building)
			{
				points = BuildingConfig.GetBuildingModificationProductConfig(_parentBuildingType, parentBuildingLevel, processType, ResultType).Points;
			}
			else
			{
				points = Config.Points;
			}
			PredicatesCollection buildingMacros = GetBuildingMacros(baseId, buildingId, _parentBuildingType, ResultType, _processType);
			// Points and price share the macros from GetBuildingMacros, while the max order count
			// below uses its own predicates keyed on product type.
			_requiredPointsPerOneProduct = new BuffableLong(points, "POINTS", _playerId, buildingMacros);
			// The price buffable starts from a copy of the config prices.
			_price = new BuffableDictionary(Config.GetPricesCopy().Quantities, "PRICE", _playerId, buildingMacros);
			_maxOrderCount = new BuffableInt(SlotConfig.MaxOrderCount, "CONSTRUCTION_SLOT/MAX_ORDER_COUNT", _playerId, new PredicatesCollection().AddBaseId(_baseId).AddBuildingId(_buildingId).AddBuildingType(_parentBuildingType).AddProductType(ResultType));
		}

		/// <summary>
		/// RemoveOrder notifies observers that the order is cleared before the buffables are
		/// released and the observers are removed.
		/// </summary>
		public void Destroy()
		{
			RemoveOrder();
			DestroyBuffables();
			ClearObservers();
		}

		/// <summary>
		/// Each field is null-checked so this can run from the constructor's first Init, before any
		/// buffable exists.
		/// </summary>
		private void DestroyBuffables()
		{
			if (_price != null)
			{
				_price.Destroy();
			}
			if (_requiredPointsPerOneProduct != null)
			{
				_requiredPointsPerOneProduct.Destroy();
			}
			if (_maxOrderCount != null)
			{
				_maxOrderCount.Destroy();
			}
			if (_workersConsumption != null)
			{
				_workersConsumption.Destroy();
			}
			if (_energyConsumption != null)
			{
				_energyConsumption.Destroy();
			}
			if (_performance != null)
			{
				_performance.Destroy();
			}
		}

		private static long GetConstractionPerformanceStartValue(EntityType parentBuildingType, int parentBuildingLevel, EntityType productType)
		{
			return BuildingConfig.GetSlotConfig(parentBuildingType, parentBuildingLevel, productType).Performance;
		}

		/// <summary>
		/// The start value is read with the real parent type, but for building products the
		/// predicates use MainBuilding, so buffs aimed at the main building's slots apply.
		/// </summary>
		public static BuffableLong GetConstractionPerformanceBuffable(long playerId, long baseId, long buildingId, EntityType parentBuildingType, int parentBuildingLevel, EntityType productType)
		{
			long startValue = GetConstractionPerformanceStartValue(parentBuildingType, parentBuildingLevel, productType);
			if (Entity.EntityTypeToCategory(productType) == EntityCategory.Building)
			{
				parentBuildingType = EntityType.MainBuilding;
			}
			PredicatesCollection predicates = new PredicatesCollection().AddBaseId(baseId).AddBuildingId(buildingId).AddBuildingType(parentBuildingType)
				.AddProductType(productType);
			return new BuffableLong(startValue, "CONSTRUCTION_SLOT/PERFORMANCE", playerId, predicates);
		}

		/// <summary>
		/// Starts the order from zero points and clears both pause flags; each setter notifies, and
		/// a final notification follows.
		/// </summary>
		public void Order(long id, long startTime, int productCount)
		{
			_id = id;
			_lastUpdateTime = startTime;
			OrderedCount = productCount;
			_completedPointsBeforeLastUpdateTime = 0L;
			ManualPaused = false;
			AutoPaused = false;
			NotifyObservers();
		}

		public void RemoveOrder()
		{
			_id = -1L;
			NotifyObservers();
		}

		/// <summary>
		/// Points up to pausingTime are settled before the flag flips, because UpdatePoints counts
		/// time only while not paused; calling it when already paused does nothing.
		/// </summary>
		public void ManualPause(long pausingTime)
		{
			if (!ManualPaused)
			{
				UpdatePoints(pausingTime);
				ManualPaused = true;
				NotifyObservers();
			}
		}

		/// <summary>
		/// UpdatePoints runs while still paused, so the paused span adds no points and only moves
		/// the last update time; e.g. paused at 100, unpaused at 160: nothing added, last update
		/// becomes 160.
		/// </summary>
		public void ManualUnPause(long unpausingTime)
		{
			UpdatePoints(unpausingTime);
			ManualPaused = false;
			NotifyObservers();
		}

		public void PutToQueue()
		{
			IsInQueue = true;
			NotifyObservers();
		}

		public void ReturnFromQueue()
		{
			IsInQueue = false;
			NotifyObservers();
		}

		/// <summary>
		/// E.g. last update 1000, update at 1010, performance 3 adds 30 points. The time is
		/// advanced even when inactive, so inactive time is never counted later.
		/// </summary>
		private void UpdatePoints(long updateTime)
		{
			if (IsAssigned && !IsPaused && !IsInQueue)
			{
				long duration = updateTime - _lastUpdateTime;
				_completedPointsBeforeLastUpdateTime += GetCompletedPointsOverDuration(duration);
			}
			_lastUpdateTime = updateTime;
		}

		public void UpdatePoints()
		{
			UpdatePoints(AppGlobalVariables.ServerTick);
		}

		private long GetCompletedPointsOverDuration(long duration)
		{
			return _performance.Value * duration;
		}

		public long Performance
		{
			get
			{
				return _performance.Value;
			}
		}

		/// <summary>
		/// Performance truncated to int, times 1000, over RequiredPoints; e.g. performance 3 and
		/// 600 required gives 5. Paused conveyors, or a performance that truncates to 0, give 0.
		/// </summary>
		public float PointsPerSecond
		{
			get
			{
				return (!IsPaused && (int)_performance.Value != 0) ? ((float)(((int)_performance.Value) * 1000) / (float)RequiredPoints) : 0f;
			}
		}

		private void InitConsumption(int parentBuildingLevel, long baseId, EntityType productType, ProcessType processType)
		{
			BuildingConfig buildingConfig = BasesConfig.Instance.GetBuildingConfig(ObsoleteParentBuildingType);
			// Defaults come from Config, so building results take them from the modification
			// config.
			int defaultWorkersConsumption = Config.WorkersConsumption;
			int defaultEnergyConsumption = Config.EnergyConsumption;
			if (_workersConsumption == null)
			{
				// These buffs match by _buildingId.
				GetConsumptionBuffables(defaultWorkersConsumption, defaultEnergyConsumption, PlayerId, baseId, _buildingId, _parentBuildingType, productType, processType, out _workersConsumption, out _energyConsumption);
			}
			else
			{
				_workersConsumption.UpdateInitialValue(defaultWorkersConsumption, false);
				_energyConsumption.UpdateInitialValue(defaultEnergyConsumption, false);
			}
		}

		/// <summary>
		/// Both buffables share one predicate set built by GetBuildingMacros.
		/// </summary>
		public static void GetConsumptionBuffables(int defaultWorkersConsumption, int defaultEnergyConsumption, long playerId, long baseId, long buildingId, EntityType parentBuildingType, EntityType productType, ProcessType processType, out BuffableInt workersConsumption, out BuffableInt energyConsumption)
		{
			PredicatesCollection buildingMacros = GetBuildingMacros(baseId, buildingId, parentBuildingType, productType, processType);
			workersConsumption = new BuffableInt(defaultWorkersConsumption, "WORKERS_CONSUMPTION", playerId, buildingMacros);
			energyConsumption = new BuffableInt(defaultEnergyConsumption, "ENERGY_CONSUMPTION", playerId, buildingMacros);
		}

		/// <summary>
		/// When the product is the building's own type, buffs are matched by process type;
		/// otherwise by product type.
		/// </summary>
		public static PredicatesCollection GetBuildingMacros(long baseId, long buildingId, EntityType buildingType, EntityType productType, ProcessType processType)
		{
			if (buildingType == productType)
			{
				return new PredicatesCollection().AddBaseId(baseId).AddBuildingId(buildingId).AddBuildingType(buildingType).AddProcessType(processType);
			}
			return new PredicatesCollection().AddBaseId(baseId).AddBuildingId(buildingId).AddBuildingType(buildingType).AddProductType(productType);
		}

		public override string ToString()
		{
			return $"[Conveyor: ResultType={ResultType}, Id={_id}, Paused={IsPaused}, CompletedPoints={CompletedPoints}, price:(workers={AutoPausableWorkersConsumption}, energy={AutoPausableEnergyConsumption}), percent={UnityEngine.Mathf.CeilToInt(100f * Progress)}%]";
		}

		/// <summary>
		/// Smallest limit over all priced types; int.MaxValue if the price is empty or every
		/// quantity is zero or less.
		/// </summary>
		public int MaxOrderSizeByPrice()
		{
			int maxSize = int.MaxValue;
			foreach (EntityType priceType in Price.Quantities.Keys)
			{
				maxSize = UnityEngine.Mathf.Min(maxSize, MaxOrderSizeByType(priceType));
			}
			return maxSize;
		}

		/// <summary>
		/// First price key that is neither a currency nor a resource, in the order the quantities
		/// are enumerated; None when there is no such key.
		/// </summary>
		public EntityType GetMaterialType()
		{
			foreach (EntityType priceType in Price.Quantities.Keys)
			{
				EntityCategory entityCategory = Entity.EntityTypeToCategory(priceType);
				if (entityCategory != EntityCategory.Currency && entityCategory != EntityCategory.Resource)
				{
					return priceType;
				}
			}
			return EntityType.None;
		}

		/// <summary>
		/// All six buffables receive the same list.
		/// </summary>
		public void ApplyCustomBuffsSet(List<Buff> customBuffs)
		{
			_workersConsumption.AddCustomBuffs(customBuffs);
			_energyConsumption.AddCustomBuffs(customBuffs);
			_maxOrderCount.AddCustomBuffs(customBuffs);
			_price.AddCustomBuffs(customBuffs);
			_requiredPointsPerOneProduct.AddCustomBuffs(customBuffs);
			_performance.AddCustomBuffs(customBuffs);
		}

		/// <summary>
		/// Free count on this conveyor's base over the unit price, floored; e.g. 17 free at 5 each
		/// gives 3. Types priced at zero or less impose no limit.
		/// </summary>
		public int MaxOrderSizeByType(EntityType spentResourceType)
		{
			if (Price.GetQuantityInEntityType(spentResourceType) <= 0)
			{
				return int.MaxValue;
			}
			return UnityEngine.Mathf.FloorToInt((float)PlayerModel.GetPlayer(PlayerId).GetBaseModel(_baseId).FreeEntitiesCountOnBase(spentResourceType) / (float)Price.GetQuantityInEntityType(spentResourceType));
		}
	}
}
