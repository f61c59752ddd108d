/*
 * Holds the client-side state of one player base: its buildings, construction line, movement,
 * location, stored resources, access and inspection data, and the buffed values derived from its
 * type. Server or cached data enters through the constructor or UpdateFrom, and both go through
 * Init. Init merges the new data into the existing child models where they already exist, so
 * observers keep the same instances, and then rebuilds the buffables from the base config.
 * Resource changes notify three parties in turn: the base's own observers, a separate per-type
 * resource observable, and the owning player. Resource types that the player stores are forwarded
 * to the player model and never held by the base.
 */
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;
using Assets.Scripts.UI.Windows.MissionWindow;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base.Buildings;
using Astrolords.Datatypes;
using Assets.Scripts.Chat.Shared.ApplicationMessages;
using Assets.Scripts.SpaceBattle.Logic.Model.Units.Descriptors;
using Assets.Scripts.Clean.Logic.DefaultLogic;

namespace AstroLords.Base
{
    class BaseModel2 : Observable, IReadonlyBaseModel
    {
        /// <summary>
        /// Keyed by building id and kept in step with _buildingsReadonly, which InitBuildingsFrom,
        /// StartBuilding and RemoveBuilding all update together.
        /// </summary>
        private Dictionary<long, BuildingModel> _buildings;
        /// <summary>
        /// Read-only view of the same building instances, so callers can index into them. Its order
        /// is the order in which buildings were added or re-enumerated from the dictionary.
        /// </summary>
        private List<IReadonlyBuildingModel> _buildingsReadonly;
        /// <summary>
        /// Fires only for changes to the building set. The base's own observers are notified as
        /// well in each of those cases.
        /// </summary>
        private Observable _buildingsObservable;

        /// <summary>
        /// Filled lazily by the Starbase getter.
        /// </summary>
        private StarbaseModel _cachedStarbase;

		private OneResourceObservable _resourceObservable = new OneResourceObservable();

        public readonly long _id;
		public int _index;
		private OortLocationModel _location;
		public ConstructionLine _constructionLine;
		/// <summary>
		/// Set in Init and replaced by reference, not merged. It may be null; UpdateFrom, Clone and
		/// ToString all check for that.
		/// </summary>
		private EntityContainer _resourcesToBeRobbed;


        /// <summary>
        /// True when this model was built from a reduced descriptor. UpdateFrom uses it so that a
        /// descriptor never overwrites a full model.
        /// </summary>
        private bool _descriptorOnly;

        public float PrevAutopausingProcessingTime;

        #region resources

        /// <summary>
        /// Only base-level resources live here; user-storable types are redirected to the player
        /// model by the entity-count methods. The constructor creates this container once, and Init
        /// copies into it with UpdateFrom.
        /// </summary>
        private EntityContainer _baseStorableResoures;////ресурсы (не кабинные)

		#endregion

		#region max storage capacities

		/// <summary>
		/// One capacity buffable per category listed in the base type's config. Any category not
		/// listed is treated as unlimited by GetStorageCapacity.
		/// </summary>
		private Dictionary<EntityCategory, BuffableInt> _storageCapacities;

		#endregion
    
        #region buffables

		private BuffableInt _energyGeneration;
		private BuffableInt _scienceGeneration;
        private BuffableFloat _missionSpeed;

		private BuffableLong _mineralsPerHour;
		private BuffableLong _mineralPontsPerOneMineral;

		#endregion

		private MovementModel _movement;

        private ObtainedAccessLevel _accessLevel;
        private long _inspectionTime;

        #region Spoiling

        private BuffableLong _spoilInterval;
        private BuffableFloat _spoilCoefficient;

        /// <summary>
        /// Per-category fractional amounts used by the spoiling logic. GetPreSpoiledAmount reads
        /// the dictionary directly, so an unknown category throws KeyNotFoundException.
        /// </summary>
        private Dictionary<EntityCategory, float> _preSpoiledAmounts;
        /// <summary>
        /// Read and written through the LastSpoilTime property, and carried over by UpdateFrom and
        /// Clone.
        /// </summary>
        private long _lastSpoilTime;

        #endregion

        public BaseModel2(long id, long playerId, int index, string name, Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type, long expirationTime,
			Dictionary<long, BuildingModel> buildings, ConstructionLine constructionLine, MovementModel movement, OortLocationModel location,
            ObtainedAccessLevel accessLevel, long inspectionTime, EntityContainer resources, EntityContainer resourcesToBeRobbed, bool descriptorOnly,
            Dictionary<EntityCategory, float> preSpoiledAmounts, long lastSpoilTime)
		{
			// PlayerId must be set before Init, because UpdateBuffables passes it to every
			// buffable it creates.
			PlayerId = playerId;

            _id = id;
			MineralsIncomeFractional = 0;
		
			//инициализируем
			_baseStorableResoures = new EntityContainer(false);
			// Both the resource container and the buildings observable must exist before Init
			// runs. InitBuildingsFrom notifies the buildings observable, and Init copies resources
			// into the container.
			_buildingsObservable = new Observable();

			Init(index, name, type, expirationTime, buildings, constructionLine, movement, location, accessLevel, inspectionTime, resources, resourcesToBeRobbed,
                 descriptorOnly, preSpoiledAmounts, lastSpoilTime);
		}

        public IObservable BuildingsObservable { get { return _buildingsObservable; } }

        /// <summary>
        /// Mutable view of the stored building models, unlike the read-only Buildings enumeration.
        /// </summary>
        private IEnumerable<BuildingModel> BuildingsModifyable { get { return _buildings.Values; } }
        public IEnumerable<IReadonlyBuildingModel> Buildings { get { return _buildingsReadonly; } }

        public int BuildingsCount { get { return _buildings.Count; } }

        public bool ContainsBuilding(long buildingId)
        {
            return _buildings.ContainsKey(buildingId);
        }

        public IReadonlyBuildingModel GetBuildingByInd(int ind)
        {
            // Indexes the read-only list directly. An index outside 0..BuildingsCount-1 throws
            // ArgumentOutOfRangeException.
            return _buildingsReadonly[ind];
        }

        public IReadonlyBuildingModel GetBuildingById(long id)
        {
            // Returns null rather than throwing when the id is unknown.
            return _buildings.ContainsKey(id) ? _buildings[id] : null;
        }

        public IReadonlyBuildingModel GetBuildingByType(EntityType buildingType)
        {
            // Returns the first match in dictionary enumeration order. If several buildings share
            // the type, which one comes back depends on that order.
            foreach (BuildingModel buildingModel in _buildings.Values)
            {
                if (buildingModel.BuildingType == buildingType)
                    return buildingModel;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on every call. The list is empty when no building has the type.
        /// </summary>
        public IEnumerable<IReadonlyBuildingModel> GetBuildingsByType(EntityType buildingType)
        {
            var buildingModels = new List<IReadonlyBuildingModel>();
            foreach (BuildingModel buildingModel in _buildings.Values)
            {
                if (buildingModel.BuildingType == buildingType)
                    buildingModels.Add(buildingModel);
            }
            return buildingModels;
        }

		public IReadonlyStarbaseModel Starbase
		{
			get
			{
				// Scans the buildings only while nothing is cached. Once a StarbaseModel is found
				// it is returned on every later call without scanning again. If there is none,
				// every access repeats the scan and returns null.
				if (_cachedStarbase == null)
				{
					foreach (BuildingModel bm in _buildings.Values)
					{
						if (bm is StarbaseModel)
						{
							_cachedStarbase = bm as StarbaseModel;
							break;
						}
					}
				}
				return _cachedStarbase;
			}
		}

        public IReadonlyBuildingModel MainBuilding
		{
			get
			{
				// Goes through GetBuildingByType, so this is a linear scan on every access and
				// yields null if no main building exists.
				return GetBuildingByType(EntityType.MainBuilding);
			}
		}

        public long Id { get { return _id; } }

        public int Index { get { return _index; } }

        #region type        

        public Assets.Scripts.Clean.Configuration.BasesConfig.BaseType Type { get; private set; }

        #endregion
        
        #region Name

		public string Name { get; private set; }

		public void ChangeName(string newName)
		{
			Name = newName;
			// Observers are notified even when the new name equals the old one.
			NotifyObservers();
		}

		#endregion

        #region Location
		
        public IReadonlyOortLocationModel Location { get { return _location; } }

		#endregion

        #region ExpirationTime

        public long ExpirationTime { get; private set; }

        #endregion        

        #region construction line

        public IReadonlyConstructionLine ConstructionLine { get { return _constructionLine; } }

        #endregion

        #region owner

        public long PlayerId { get; private set; }
        /// <summary>
        /// Looks the player up by id on each access rather than holding a reference, so it yields
        /// whatever PlayerModel.GetPlayer returns at that moment.
        /// </summary>
        public PlayerModel Owner { get { return PlayerModel.GetPlayer(PlayerId); } }

        #endregion

        #region resouces to be robbed

        public EntityContainer ResourcesToBeRobbed { get { return _resourcesToBeRobbed; } }

        #endregion

        #region inspection

        /// <summary>
        /// A base counts as inspected when it belongs to the current player, or when an inspection
        /// time other than -1 has been recorded for it.
        /// </summary>
        public bool Inspected { get { return PlayerModel.CurrPlayer.Id == PlayerId || _inspectionTime != -1; } }

        #endregion

		#region ????
        public OortAsteroidModel OortModel
		{
			get
			{
                // Builds a new OortAsteroidModel on every access. If there is no owner, the owner
                // name falls back to an empty string.
                OortEntityType asteroidType = OortAsteroidModel.GetAsteroidType(Owner);
                string ownerName = Owner != null ? Owner.Name : string.Empty;
				return new OortAsteroidModel(asteroidType, ownerName, Id, string.Empty);
			}
		}
		#endregion

        #region constructors
        public void UpdateFrom(IReadonlyBaseModel baseModelReadonly)
        {
            // Reuses the source's own location. The second overload lets a caller supply a
            // different location instead.
            UpdateFrom(baseModelReadonly, baseModelReadonly.Location);
        }

        public void UpdateFrom(IReadonlyBaseModel baseModelReadonly, IReadonlyOortLocationModel location)
        {
            var baseModel = baseModelReadonly as BaseModel2;

            // Descriptor is more simple, shouldn't override more complex models
            if (baseModel._descriptorOnly && !_descriptorOnly)
                return;

            var buildings = new Dictionary<long, BuildingModel>();
            // The source's buildings, movement, resources and spoil amounts are deep-copied. Init
            // then either keeps these copies or merges them into existing models and destroys
            // them, so the source model is never shared or destroyed.
            foreach (var baseModel_building in baseModel._buildings)
            {
                buildings.Add(baseModel_building.Key, baseModel_building.Value.Clone());
            }
            // The construction line is cloned from the source model; Init then updates the local
            // line from that copy and destroys the copy.
            var constructionLine = baseModel._constructionLine == null ? null : baseModel._constructionLine.Clone();
            // Movement and robbable resources are copied only when the source has them. A null is
            // passed through to Init as it is.
            var movement = baseModel._movement == null ? null : baseModel._movement.Clone();
            var resourcesToBeRobbed = baseModel.ResourcesToBeRobbed == null ? null : baseModel.ResourcesToBeRobbed.Clone();
            
            // Unlike Clone, which keeps a null map as null, this path always passes a dictionary,
            // and it is empty when the source has none.
            Dictionary<EntityCategory, float> preSpoiledAmounts = new Dictionary<EntityCategory, float>();
            if (baseModel._preSpoiledAmounts != null)
                foreach (var kvPair in baseModel._preSpoiledAmounts)
                    preSpoiledAmounts.Add(kvPair.Key, kvPair.Value);

			// The location is cloned so that Init can destroy the copy after merging it into this
			// base's own location.
			Init(baseModel.Index, baseModel.Name, baseModel.Type, baseModel.ExpirationTime, buildings,
				 constructionLine, movement, (location as OortLocationModel).Clone(), baseModel._accessLevel,
                 baseModel._inspectionTime, baseModelReadonly.BaseResources.Clone(), resourcesToBeRobbed,
                 baseModel._descriptorOnly, preSpoiledAmounts, baseModel._lastSpoilTime);

			NotifyObservers();
            // EntityType.None is sent together with this base's id, instead of naming one resource
            // type, because every resource may have changed.
            _resourceObservable.NotifyObservers(EntityType.None, Id);
        }

		/// <summary>
		/// Merges the incoming buildings into the existing dictionary so that existing
		/// BuildingModel instances survive. Buildings missing from the input are removed, buildings
		/// with a matching id are updated in place, and only buildings with new ids are adopted.
		/// </summary>
		private void InitBuildingsFrom(Dictionary<long, BuildingModel> buildings)
		{
            // Keys are gathered first and removed in a second loop, because RemoveBuilding changes
            // _buildings and that must not happen while the loop is enumerating it.
            List<long> keyToRemove = new List<long>();
			if (_buildings != null)
			{
                foreach (var keyValuePair in _buildings)
			    {
                    if (!buildings.ContainsKey(keyValuePair.Key))
                        keyToRemove.Add(keyValuePair.Key);
			    }
                foreach (var key in keyToRemove)
                {
                    RemoveBuilding(key);
                }
                // After the removals every remaining id is present in the input, so indexing
                // buildings[...] cannot miss. The incoming copy is destroyed once its data has
                // been copied, because the existing instance stays in the dictionary.
                foreach (var buildingModel in _buildings.Values)
                {
                    buildingModel.UpdateFrom(buildings[buildingModel.Id]);
                    buildings[buildingModel.Id].Destroy();
                }
			}
			else
			{
                _buildings = new Dictionary<long, BuildingModel>();
			}

			// Adds only ids that are not yet present. The incoming duplicates for existing ids
			// were destroyed above and must not be added.
			foreach (var buildingModel in buildings.Values)
			{
				if (!_buildings.ContainsKey(buildingModel.Id))
					_buildings.Add(buildingModel.Id, buildingModel);
			}

			// The read-only list is refilled from scratch so that it matches the merged dictionary
			// exactly.
			if (_buildingsReadonly == null)
				_buildingsReadonly = new List<IReadonlyBuildingModel>();
			else
				_buildingsReadonly.Clear();

            foreach (var buildingModel in _buildings.Values)
			{
				_buildingsReadonly.Add(buildingModel);
			}

			_buildingsObservable.NotifyObservers();
			NotifyObservers();
		}
        /// <summary>
        /// Инициализирует эту же модель новыми данными
        /// </summary>
        private void Init(int index, string name, Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type, long expirationTime,
            Dictionary<long, BuildingModel> buildings, ConstructionLine constructionLine, MovementModel movement, IReadonlyOortLocationModel locationModel, 
            ObtainedAccessLevel accessLevel, long inspectionTime, EntityContainer resources, EntityContainer resourcesToBeRobbed, bool descriptorOnly,
            Dictionary<EntityCategory, float> preSpoiledAmounts, long lastSpoilTime)
		{
            // The order matters here. Buildings are merged before Type changes, and
            // UpdateBuffables runs last, so it sees the new Type, id and player.
            _descriptorOnly = descriptorOnly;
			_index = index;
			InitBuildingsFrom(buildings);
            
            Type = type;			

            Name = name;

            ExpirationTime = expirationTime;
			
			// On a first Init the incoming movement becomes this base's model. Afterwards it is
			// merged into the existing model and then destroyed, so observers of Movement keep the
			// same object.
			if (_movement != null)
			{
				_movement.UpdateFrom(movement);
				movement.Destroy();
			}
			else
			{
				_movement = movement;
			}

            // The location follows the same merge-or-adopt rule, except that on the first call a
            // new OortLocationModel is built from the longitude and latitude rather than keeping
            // the passed object.
            if (_location != null)
            {
                _location.UpdateFrom(locationModel);
                (locationModel as OortLocationModel).Destroy();
            }
            else
                _location = new OortLocationModel(locationModel.Longitude, locationModel.Latitude);

            _accessLevel = accessLevel;

            // The construction line follows the same rule. If a line already exists, the incoming
            // one must not be null, because it is read and then destroyed.
            if (_constructionLine != null)
            {
                _constructionLine.UpdateFrom(constructionLine);
                constructionLine.Destroy();
            }
            else
                _constructionLine = constructionLine;

            _resourcesToBeRobbed = resourcesToBeRobbed;
            
            _inspectionTime = inspectionTime;

            //resources
            _baseStorableResoures.UpdateFrom(resources);

            #region spoiling

            _preSpoiledAmounts = preSpoiledAmounts;
            _lastSpoilTime = lastSpoilTime;

            #endregion

            // Rebuilds the buffed values after Type may have changed. This also recreates the
            // spoil and capacity buffables.
            UpdateBuffables();

            NotifyObservers();
		}
        
        public void SetAsteroidType(Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type)
        {
            // Setting the same type is a no-op, so neither the buffables nor the observers are
            // touched.
            if (type == Type)
                return;
            Type = type;
            UpdateBuffables();
            NotifyObservers();
        }

		private void UpdateBuffables()
		{
            // Reads the points value of the Minerals conveyor slot at main building level 1. This
            // becomes the starting value for points per mineral.
            var pointsPerMineral = BaseLogic.BuildingConfig.GetBuildingConfig(EntityType.MainBuilding).
                GetLevelConfig(1).ConveyorSlots[EntityType.Minerals].Product.Points;

            int energyGeneration = 0;
            energyGeneration = BasesConfig.Instance.GetBaseConfig(Type).EnergyGeneration;
            long mineralGeneration = 0;
            int scienceGeneration = BasesConfig.Instance.GetBaseConfig(Type).ResearchPointsGeneration;

            // The first call creates the five generation buffables, each filtered by this base's
            // id. Later calls only refresh the starting values of energy, science and points per
            // mineral, so minerals per hour and mission speed keep the values they were created
            // with.
            if (_energyGeneration == null)
			{                
				_energyGeneration = new BuffableInt(energyGeneration, "ENERGY_GENERATION", PlayerId,
                    new PredicatesCollection().AddBaseId(_id));

				// The minerals-per-hour buffable starts at 0, so its value comes entirely from
				// buffs matching main building, minerals product, base id and building id -1.
				_mineralsPerHour = new BuffableLong(0, "CONSTRUCTION_SLOT/PERFORMANCE", PlayerId,
					new PredicatesCollection().AddBaseId(_id).AddBuildingId(-1).AddBuildingType(EntityType.MainBuilding).AddProductType(EntityType.Minerals));

				_mineralPontsPerOneMineral = new BuffableLong(pointsPerMineral, "POINTS", PlayerId,
					new PredicatesCollection().AddBaseId(_id).AddBuildingId(-1).AddBuildingType(EntityType.MainBuilding).AddProductType(EntityType.Minerals));

                _scienceGeneration = new BuffableInt(scienceGeneration, "RESEARCH_POINTS_GENERATION", PlayerId,
                    new PredicatesCollection().AddBaseId(_id));

                _missionSpeed = new BuffableFloat(MissionConfig.Instance.InitialMissionSpeed, "MISSION_SPEED", PlayerId,
                    new PredicatesCollection().AddBaseId(_id));
			}
			else
			{
                _energyGeneration.UpdateInitialValue(energyGeneration);
                // On refresh the energy buffable's predicate values are replaced with a collection
                // that holds only the base id.
                _energyGeneration.UpdatePredicateValues(new PredicatesCollection().AddBaseId(_id));
                _mineralPontsPerOneMineral.UpdateInitialValue(pointsPerMineral);
                _mineralPontsPerOneMineral.UpdatePredicateValues(new PredicatesCollection().AddBaseId(_id));
                _scienceGeneration.UpdateInitialValue(scienceGeneration);
            }
            // The spoiling and capacity buffables are destroyed and recreated on every call, not
            // merged.
            InitSpoilingBuffables();
		    InitCapacities();
		}
        #endregion

		/// <summary>
		/// Tears down every buffable and child model this base owns, then drops all observers.
		/// Calling it on a base that was never initialised through Init would hit null fields.
		/// </summary>
		public void Destroy()
		{
			_energyGeneration.Destroy();
			_mineralsPerHour.Destroy();
			_mineralPontsPerOneMineral.Destroy();
			_scienceGeneration.Destroy();

            DestroySpoilingBuffables();
            DestroyStorageCapacities();

			foreach (var buildingModel in _buildings.Values)
			{
				buildingModel.Destroy();
			}
			_constructionLine.Destroy();
			_movement.Destroy();

			ClearObservers();
		}
        //	Викликається після того, як на сервері щось почали будувати

        public void StartBuilding(long buildingId, CommandData buildingData, ConveyorModel conveyor, long serverTime)
        {            
            // The building is built from the server command data. Dictionary.Add throws if a
            // building with the same id is already present.
            var building = BuildingModelDeserializer.Create(Id, Index, PlayerId, buildingData, conveyor, serverTime);            
            _buildings.Add(building.Id, building);
            _buildingsReadonly.Add(building);
            
            _buildingsObservable.NotifyObservers();
            NotifyObservers();
            // The buffs controller is told after the lists change, so it can re-evaluate buffs
            // that depend on this building.
            BuffsController.OnBuildingChanged(PlayerId, buildingId);
        }      

        public void RemoveBuilding(long buildingId)
        {
            // The building is looked up by id in the dictionary. An unknown id throws
            // KeyNotFoundException.
            _buildings[buildingId].Destroy();
            // The read-only list is updated before the dictionary entry is removed, because this
            // line still needs the dictionary lookup.
            _buildingsReadonly.Remove(_buildings[buildingId]);            
            _buildings.Remove(buildingId);

            _buildingsObservable.NotifyObservers();
            NotifyObservers();
            BuffsController.OnBuildingChanged(PlayerId, buildingId);
        }
        //	Викликається після того, як будова завершилась
		public void OnConveyorCompleted(EntityType productType, int _buildingId, int orderedCount)
		{
			if (Entity.EntityTypeToCategory(productType) == EntityCategory.Building)
			{
			}
		}
		

		public void Update()
		{
		}
		//ресурсы
		public int EntitiesCountOnBase(EntityType type)
		{
			//раньше у нас два вида пользовательских ресурсов синхронизировавались у каждой базы: энергия и рабочие
			//теперь это не так. пришлось сделать проверку
			if (Entity.IsUserStorable(type))
				return PlayerModel.GetPlayer(PlayerId).EntitiesCount(type);

			// Returns the quantity held in this base's own container for the type.
			return _baseStorableResoures.GetQuantityInEntityType(type);
		}

        public int FreeEntitiesCountOnBase(EntityType type)
        {
            // Energy and workers report what is left after consumption rather than the stock. For
            // example, generation 100 with buildings consuming 30 and 20 and movement consuming 10
            // gives 40 free energy.
            if (type == EntityType.Energy)
                return FreeEnergy;

            if (type == EntityType.Worker)
                return FreeWorkers;

            return EntitiesCountOnBase(type);
        }

        public IEnumerable<EntityType> CountableEntitiesOnBase()
        {
            // Lists only the types present in this base's container. User-storable types held on
            // the player are not included.
            return _baseStorableResoures.Quantities.Keys;
        }

		public int AddToEntitiesCountOnBase(EntityType type, int val)
		{
			// User-storable types go to the player and return the player's result. In that case
			// none of this base's observers are notified.
			if (Entity.IsUserStorable(type))
				return PlayerModel.GetPlayer(PlayerId).AddToEntitiesCount(type, val);

			// Non-user types are added to the base container. Base observers, resource observers
			// (with the type and base id) and then the player are notified, in that order.
			var result = _baseStorableResoures.Add(type, val);
            NotifyObservers();

			_resourceObservable.NotifyObservers(type, Id);
			PlayerModel.GetPlayer(PlayerId).OnResourceChangedOnBase(type, Id);//для игрока

			return result;
		}

		public int SubtractEntitiesCountOnBase(EntityType type, int val)
		{
			// Same routing as AddToEntitiesCountOnBase, but the amount is subtracted. The result
			// comes from the container or from the player.
			if (Entity.IsUserStorable(type)) 
				return PlayerModel.GetPlayer(PlayerId).SubtractFromEntitiesCount(type, val);

			var result = _baseStorableResoures.Subtract(type, val);
            NotifyObservers();

			_resourceObservable.NotifyObservers(type, Id);
			PlayerModel.GetPlayer(PlayerId).OnResourceChangedOnBase(type, Id);//для игрока

			return result;
		}

		public int ChangeEntitiesCountOnBase(EntityType type, int val)
		{
			if (Entity.IsUserStorable(type)) 
				return PlayerModel.GetPlayer(PlayerId).ChangeEntitiesCount(type, val);

			// This one sets the quantity to val outright rather than adding a delta. Notifications
			// follow the same routing.
			var result = _baseStorableResoures.SetQuantityInEntityType(type, val);
            NotifyObservers();

			_resourceObservable.NotifyObservers(type, Id);
			PlayerModel.GetPlayer(PlayerId).OnResourceChangedOnBase(type, Id);//для игрока

			return result;
		}

		public bool EnoughResources(EntityType resource, int amount)
		{
			// Compares against the free amount, so energy and workers already consumed by
			// buildings are not counted as available.
			return FreeEntitiesCountOnBase(resource) >= amount;
		}

		public bool EnoughResources(EntityContainer prices)
		{
			// Stops at the first type that falls short. An empty price container counts as
			// affordable.
			foreach (EntityType type in prices.Quantities.Keys)
			{
				int amount = prices.GetQuantityInEntityType(type);
				bool hasResources = EnoughResources(type, amount);
				if (!hasResources)
					return false;
			}

			return true;
		}

		#region Max storage capacities

		/// <summary>
		/// Инициализирует и или обновляет сами "баффы" на максимальную ёмкость хранилища по категориям для данной базы
		/// </summary>
		private void InitCapacities()
		{
			// The old capacity buffables are destroyed before the dictionary is replaced, so
			// calling this again does not leave stale buffables behind.
			DestroyStorageCapacities();
            _storageCapacities = new Dictionary<EntityCategory, BuffableInt>();
			// One buffable is created per category in the base type's MaxCapacityDictionary, each
			// starting at the configured value and filtered by base id and category.
			foreach (var category in BasesConfig.Instance.GetBaseConfig(Type).MaxCapacityDictionary.Keys)
			{
				_storageCapacities.Add(category,
					new BuffableInt(BasesConfig.Instance.GetBaseConfig(Type).MaxCapacityDictionary[category], "CAPACITY", PlayerId,
					new PredicatesCollection().AddBaseId(_id).AddCategory(category)));
			}
		}

		private void DestroyStorageCapacities()
		{
			if (_storageCapacities != null)
			{
				foreach (var bi in _storageCapacities.Values)
				{
					bi.Destroy();
				}
			}
		}
		
		/// <summary>
		/// Возвращает предельное кол-во сущностей указанной категории, которые можно положить в хранилище
		/// </summary>
        public int GetStorageCapacity(EntityCategory category)
		{
            // A category with no configured capacity returns int.MaxValue, which treats it as
            // unlimited.
            if (!_storageCapacities.ContainsKey(category))
                return int.MaxValue;
			return _storageCapacities[category].Value;
		}

        public BuffableInt GetStorageCapacityBuffClone(EntityCategory category)
		{
            // When no capacity exists, a fresh buffable with value 0, an empty name and empty
            // predicates is returned.
            if (_storageCapacities == null || !_storageCapacities.ContainsKey(category))
                return new BuffableInt(0, string.Empty, PlayerId, new PredicatesCollection());
            return _storageCapacities[category].Clone();
		}

        public bool IsOverlimit(EntityCategory category)
        {
            // Currency never counts as over the limit. Other categories are over the limit once
            // their total on the base reaches the capacity, so equal counts already qualify.
            if (category == EntityCategory.Currency) return false;
            return EntitiesCountByCategoryOnBase(category) >= GetStorageCapacity(category);
        }

        /// <summary>
        /// Sums the quantities of every type in the base container that maps to the category. For
        /// example, two types in the category holding 40 and 25 give 65.
        /// </summary>
        public int EntitiesCountByCategoryOnBase(EntityCategory category)
        {
            int count = 0;
            foreach (var pair in _baseStorableResoures.Quantities)
            {
                if (Entity.EntityTypeToCategory(pair.Key) == category)
                    count += pair.Value;
            }
            return count;
        }
		#endregion

        public void ResetCountables()
        {
            // Empties the base container directly. Unlike the per-type setters, this notifies only
            // the base's own observers, not the resource observers or the player.
            _baseStorableResoures.Quantities.Clear();
            NotifyObservers();
        }

        public void AddResourceObserver(IObserver observer)
        {
            _resourceObservable.AddObserver(observer);
        }

        public void RemoveResourceObserver(IObserver observer)
        {
            _resourceObservable.RemoveObserver(observer);
        }

        /// <summary>
        /// Suspends resource notifications until EndResourcesBatchChange, so calls must come in
        /// pairs.
        /// </summary>
        public void StartResourcesBatchChange()
        {
            _resourceObservable.StartBatchChange();
        }

        public void EndResourcesBatchChange()
        {
            _resourceObservable.EndBatchChange();
        }

        public int FreeEnergy { get { return EnergyGeneration - EnergyConsumption; } }
        public int FreeWorkers
        {
            get
            {
                var totalWorkers = EntitiesCountOnBase(EntityType.Worker);
                // The total comes from EntitiesCountOnBase, so if workers are user-storable it is
                // the player's count.
                return totalWorkers - WorkersConsumption;
            }
        }
        public int EnergyConsumption
        {
            get
            {
                int consumption = 0;
                foreach (var building in _buildings.Values)
                {
                    consumption += building.EnergyConsumption;
                }
                // Movement energy is added to the building total. Movement must not be null when
                // this is read.
                consumption += _movement.EnergyConsumption;

                return consumption;
            }
        }
        public int WorkersConsumption
        {
            get
            {
                int consumption = 0;
                foreach (var building in _buildings.Values)
                {
                    // Only building worker consumption is counted. Movement is not included here.
                    consumption += building.WorkerConsumption;
                }
                
                return consumption;
            }
        }

		public int EnergyGeneration
		{
			get
			{
                return _energyGeneration.Value;
			}
		}

        public BuffableInt EnergyGenerationBuffClone
        {
            get { return _energyGeneration.Clone(); }
        }

        public int ScienceGeneration { get { return _scienceGeneration.Value; } }
        public float MissionSpeed { get { return _missionSpeed.Value; } }
        public BuffableFloat MissionSpeedBuffClone { get { return _missionSpeed.Clone(); } }

        public BuffableInt ScienceGenerationBuffClone { get { return _scienceGeneration.Clone(); } }

		#region mineral points generation (only for player1)
		public long MineralPontsPerOneMineral { get { return _mineralPontsPerOneMineral.Value; } }

		/// <summary>
		/// Progress toward the next mineral, built up by UpdateMineralsIncomeProgress and reset to
		/// 0 whenever minerals are credited.
		/// </summary>
		public float MineralsIncomeFractional { get; private set; }

		/// <summary>
		/// Кол-во минералов, добываемое в час
		/// </summary>
		public long MineralsIncomePerHour { get { return _mineralsPerHour.Value; } }
		public BuffableLong MineralsIncomePerHourBuffClone
		{
			get
			{
				return _mineralsPerHour.Clone();
			}
		}

		public long PrevMineralsIncomeUpdate { get; private set; }

		public void OnMineralsMined(int count)
		{
			AddToEntitiesCountOnBase(EntityType.Minerals, count);
			MineralsIncomeFractional = 0;
			NotifyObservers();
		}

		/// <summary>
		/// The first call, while PrevMineralsIncomeUpdate is still 0, only records the tick. Later
		/// calls add the rate times the elapsed ticks times 0.001. For example, 2 per second over a
		/// 1500-tick gap adds 2 * 1500 * 0.001 = 3.
		/// </summary>
		public void UpdateMineralsIncomeProgress(float incomePerSecond)
		{
			if (PrevMineralsIncomeUpdate != 0)
			{
                MineralsIncomeFractional += incomePerSecond * (AppGlobalVariables.ServerTick - PrevMineralsIncomeUpdate) * 0.001f;
			}
            PrevMineralsIncomeUpdate = AppGlobalVariables.ServerTick;
		}
		#endregion


		#region Movement

        public IReadonlyMovementModel Movement { get { return _movement; } }

        
        public void UpdateMovement(MovementModel movement)
        {
			// Merges into the existing movement model, so observers keep the same instance. Unlike
			// Init, the passed model is not destroyed here.
			_movement.UpdateFrom(movement);
            NotifyObservers();
        }

		public void UpdateManeur(ManeurModel maneur)
		{
			_movement.UpdateManuer(maneur);
            NotifyObservers();
		}

        #endregion


		#region Location
		public void UpdateLocation(OortLocationModel location)
		{
			// The passed object replaces the location outright rather than being merged. The
			// starbase radar, if there is one, is then told that the asteroid moved.
			_location = location;

			if (Starbase != null && Starbase.RadarContents != null)
				Starbase.RadarContents.OnAsteroidJumped();
            NotifyObservers();
		}
		#endregion
		
        #region observable

		/// <summary>
		/// Batching the base also batches its resource observable, so both flush together when
		/// EndBatchChange runs.
		/// </summary>
		protected override void StartBatchChangeVirtual()
		{
			_resourceObservable.StartBatchChange();
			base.StartBatchChangeVirtual();
		}
		protected override void EndBatchChangeVirtual()
		{
			_resourceObservable.EndBatchChange();
			base.EndBatchChangeVirtual();
		}

        public ObtainedAccessLevel AccessLevel { get { return _accessLevel; } }

        public bool FullControl { get { return AccessLevel == ObtainedAccessLevel.FULL_CONTROLL; } }

        public long InspectionTime { get { return _inspectionTime; } }
        public long NextUpdateInspectionTime
        {
            get
            {
                // long.MaxValue is passed through unchanged, because adding the cache interval to
                // it would overflow.
                if (InspectionTime == long.MaxValue)
                    return long.MaxValue;

                // The next refresh time is the last inspection time plus the configured cache
                // interval for base inspections.
                return _inspectionTime + ConfigController.Instance.getConfig<DiplomacyConfig>().baseInspectionCacheTimeInterval;
            }
        }

        public void ChangeExpirationTime(long newExpirationTime)
        {
            this.ExpirationTime = newExpirationTime;
            NotifyObservers();
        }

        #endregion

        #region resources

        public EntityContainer BaseResources { get { return _baseStorableResoures; } }

        #endregion

        #region Spoiling

        private void InitSpoilingBuffables()
        {
            // Any previous spoil buffables are destroyed before new ones are created, and each new
            // one is filtered by this base's id.
            DestroySpoilingBuffables();

            _spoilInterval = new BuffableLong(Assets.Scripts.Clean.Configuration.BasesConfig.Instance.SpoilInterval,
                "SPOIL_INTERVAL", PlayerId, new PredicatesCollection().AddBaseId(Id));

            _spoilCoefficient = new BuffableFloat(Assets.Scripts.Clean.Configuration.BasesConfig.Instance.SpoilCoefficient,
                "SPOIL_COEFFICIENT", PlayerId, new PredicatesCollection().AddBaseId(Id));
        }

        private void DestroySpoilingBuffables()
        {
            if (_spoilInterval != null)
                _spoilInterval.Destroy();

            if (_spoilCoefficient != null)
                _spoilCoefficient.Destroy();
        }

        public long SpoilInterval { get { return _spoilInterval.Value; } }
        public float SpoilCoeficient { get { return _spoilCoefficient.Value; } }

        public float GetPreSpoiledAmount(EntityCategory category)
        {
            return _preSpoiledAmounts[category];
        }

        public void SetPreSpoiledAmount(EntityCategory category, float amount)
        {
            // The indexer adds a missing category or overwrites an existing one.
            _preSpoiledAmounts[category] = amount;
        }

        /// <summary>
        /// Exposed as a plain setter, so the spoiling logic can record when it last ran.
        /// </summary>
        public long LastSpoilTime { get { return _lastSpoilTime; } set { _lastSpoilTime = value; } }
        #endregion
        
        /// <summary>
        /// Makes a deep copy through the public constructor. Buildings, construction line,
        /// movement, location and resources are all cloned, so destroying the copy does not affect
        /// this base. Unlike UpdateFrom, the construction line and movement must not be null here.
        /// </summary>
        public BaseModel2 Clone()
        {
            var buildings = new Dictionary<long, BuildingModel>();
            foreach (var baseModel_building in _buildings)
            {
                buildings.Add(baseModel_building.Key, baseModel_building.Value.Clone());
            }
            Dictionary<EntityCategory, float> preSpoiledAmounts = null;
            if (_preSpoiledAmounts != null)
            {
                preSpoiledAmounts = new Dictionary<EntityCategory, float>();
                foreach (var kvPair in _preSpoiledAmounts)
                    preSpoiledAmounts.Add(kvPair.Key, kvPair.Value);
            }
            return new BaseModel2(_id, PlayerId, _index, Name, Type, ExpirationTime, buildings,
                                    _constructionLine.Clone(), _movement.Clone(), _location.Clone(), _accessLevel,
                                    _inspectionTime, _baseStorableResoures.Clone(),
                                    _resourcesToBeRobbed == null ? null : _resourcesToBeRobbed.Clone(), _descriptorOnly, preSpoiledAmounts, 
                                    _lastSpoilTime);
        }

		public override string ToString()
		{
			// The placeholders are not in argument order: {7} is the base type, shown after the
			// name.
			var result = string.Format("[BaseModel2: Buildings count={0}, Id={1}, Name={2}, {7}, Energy={3}/{4}, Workers={5}/{6}]\n",
				_buildings.Count, Id, Name, FreeEnergy, EnergyGeneration, FreeWorkers, EntitiesCountOnBase(EntityType.Worker), Type.ToString());
			result += _constructionLine.ToString() + "\n";
			result += "Buildings:\n";
			foreach (var buildingModel in _buildings.Values)
			{
                result += buildingModel.ToString() + "\n";
			}
			result += "Movement = " + _movement.ToString() + "\n";
			result += _location.ToString() + "\n";
            // Robbable resources are printed only when the base has them.
            if (ResourcesToBeRobbed != null)
                result += "ResourcesToBeRobbed = " + ResourcesToBeRobbed.ToString() + "\n";

			return result;
		}
    }
}
