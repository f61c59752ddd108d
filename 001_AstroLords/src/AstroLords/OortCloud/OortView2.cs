/*
 * Renders the Oort cloud for the current player. It builds the list of entity models to display
 * (own bases, radar hex items, asteroids in radars, diplomacy asteroids and travelling missions),
 * compares it with the existing OortEntityView instances to update, destroy or instantiate views,
 * and then pushes overlapping views apart. A timer-driven LOD pass sorts views by camera distance
 * and assigns detail levels under a shared performance budget that also covers externally
 * registered views. Selection and camera distance state (Oort, Radar, Inspection) are coupled:
 * clicks, zoom limits and item stepping inside a hex reach SetSelectedObject, which moves the
 * camera and keeps the hex selection in OortModel2 in step. The radar overlay exists only in the
 * Radar state, and rebuilds are triggered by OortModel2 notifications, base switches, mission
 * changes and settings changes, all subscribed in OnEnable and released in OnDisable.
 */
namespace AstroLords.OortCloud
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using AstroLords.Base;
    using AstroLords.Diplomacy;
    using AstroLords.Domain.Base;
    using AstroLords.Domain.Bonus;
    using AstroLords.Domain.Diplomacy;
    using AstroLords.Domain.Missions;
    using AstroLords.Domain.OortCloud;
    using AstroLords.Observers;
    using AstroLords.Player;
    using AstroLords.Services;
    using AstroLords.UI.Oort;

    using global::Assets.Scripts.AstroLords.Config;
    using static global::Assets.Scripts.Clean.Configuration.BasesConfig;

    using UnityEngine;

    public class OortView2 : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Both values are in AppGlobalVariables.ServerTick units. LODs refresh once more than 400
        /// ticks have passed since the last pass. OnEnable schedules the first pass 500 ticks out
        /// by setting the previous time to tick - 400 + 500 = tick + 100.
        /// </summary>
        private const long LodUpdateInterval = 400;
        private const long StartLodUpdateDuration = 500;
        /// <summary>
        /// Budget compared against the running sum of ConsumedPerformance of each shown LOD in
        /// UpdateLods. Once the total exceeds it, later views are forced to LOD 0.
        /// </summary>
        private const float MaxPerformance = 100f;
        /// <summary>
        /// Seconds of Time.time that must pass between two zoom-limit state changes. Both zoom
        /// handlers share this value through _lastZoomChangeStateTime.
        /// </summary>
        private const float ZoomChangeTimeMinInterval = 1f;

        [SerializeField]
        private Transform _itemsParent;

        [SerializeField]
        private OortCameraController _mainCamera;

        [SerializeField]
        private bool _usePool;

        private OortModel2 _observedModel;
        private PlayerModel _observerPlayer;
        private OortEntityView _sunView;

        /// <summary>
        /// Views created and destroyed by UpdateView. Every LOD pass re-sorts this list, so indices
        /// are not stable between calls.
        /// </summary>
        private List<OortEntityView> _shownEntities;

        /// <summary>
        /// Maps each asteroid BaseType to its prefab. GetViewPrefab takes the first entry whose
        /// type matches.
        /// </summary>
        [SerializeField]
        private List<BaseTypeAndView> _asteroidViews;

        [SerializeField]
        private OortEntityView _unknownEntityPrefab;

        [SerializeField]
        private OortEntityView _asteroidShattersPrefab;

        [SerializeField]
        private OortEntityView _shipShattersPrefab;

        [SerializeField]
        private OortEntityView _obeliskPrefab;

        [SerializeField]
        private OortEntityView _tritBossPrefab;

        /// <summary>
        /// The three starbase lists are indexed by cannon count minus one in GetStarbasePrefab.
        /// </summary>
        [SerializeField]
        private List<OortEntityView> _starbasePrefabs;

        [SerializeField]
        private List<OortEntityView> _premiumStarbasePrefabs;

        [SerializeField]
        private List<OortEntityView> _alienStarbasePrefabs;

        [SerializeField]
        private OortEntityView _explorationMissionPrefab;

        [SerializeField]
        private OortEntityView _attackMissionPrefab;

        /// <summary>
        /// Holds views owned elsewhere and registered through AddExternalView. They share the LOD
        /// budget and the GetView(model) lookup, but this class never instantiates or destroys
        /// them. The list is static, so it outlives this component and is cleared in OnDisable.
        /// </summary>
        private static List<OortEntityView> _externalViews = new List<OortEntityView>();
        
        /// <summary>
        /// ServerTick of the last LOD pass. ForceUpdateLods zeroes it so that the next Update runs
        /// a pass.
        /// </summary>
        private long _prevLodUpdateTime;

        public static event Action OnSelectedObjectChanged;

        public static event Action<int> OnRadarHexPressed;

        /// <summary>
        /// Any notification from the observed OortModel2 triggers a full rebuild of the shown
        /// entities.
        /// </summary>
        void IObserver.UpdateData(IObservable data)
        {
            this.UpdateView();
        }

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy. Static members such as GridEnabled read
        /// through it and need a live instance.
        /// </summary>
        public static OortView2 Instance { get; private set; }

        public bool IsTransitioningBetweenStates
        {
            get { return this._mainCamera.IsTransitioningBetweenStates; }
        }

        public bool UsePool
        {
            get { return this._usePool; }
        }

        private OortEntityView _selectedObject;
        
        /// <summary>
        /// Time.time of the last zoom-limit state change, used to debounce OnZoomedToMaxDistance
        /// and OnZoomedToMinDistance together.
        /// </summary>
        private float _lastZoomChangeStateTime;

        [SerializeField]
        private RadarView _radar;

        [SerializeField]
        private GameObject _gridView;

        /// <summary>
        /// Scale for the camera slide made in OnDistanceChanged.
        /// </summary>
        [SerializeField] private float coef = 1f;

        /// <summary>
        /// Does nothing when no SelectedOortObjectsView instance exists.
        /// </summary>
        public void UpdateSelectedSectorUI()
        {
            if (SelectedOortObjectsView.Instance != null)
            {
                SelectedOortObjectsView.Instance.UpdateView();
            }
        }

        private void Awake()
        {
            OortView2.Instance = this;
        }

        private void OnDestroy()
        {
            OortView2.Instance = null;
        }

        public OortEntityView Sun
        {
            get { return _sunView; }
        }

        /// <summary>
        /// The order of these steps matters. The observable and the list must exist before
        /// UpdateView and SetSelectedObject use them. UpdateView must fill _shownEntities before
        /// GetSelectedAsteroidView searches it for the shown base's asteroid. The initial selection
        /// goes to Radar when that asteroid can show a radar, otherwise to Inspection.
        /// </summary>
        private void OnEnable()
        {
            this._sunView = OortController.Instance.SunView;
            this._sunView.Show(new OtherEntityModel(DecorationEntitiesNames.Sun), Vector3.zero);
            this._prevLodUpdateTime = AppGlobalVariables.ServerTick - LodUpdateInterval + StartLodUpdateDuration;
            
            SelectedObjectObservable = new Observable();
            this._shownEntities = new List<OortEntityView>();

            this._observedModel = OortModel2.Instance;
            this._observedModel.AddObserver(this);

            BaseView2.OnCurrentIndexBaseChanged += UpdateView;
            this._observerPlayer = PlayerModel.CurrPlayer;
            this._observerPlayer.Missions.OnMissionsChange += OnMissionChanged;
            this.UpdateView();

            // The camera is initialised and snapped to its ideal position orbiting the sun before
            // the first selection sets a distance state.
            this._mainCamera.OrbitCamera.InitIfNeeded();
            this._mainCamera.FinishMovementsToIdeal();
            this._mainCamera.OrbitCamera.Target = this._sunView.transform;
            var asteroidView = GetSelectedAsteroidView();
            // GetSelectedAsteroidView returns null when no own asteroid matches the shown base.
            // Both this line and SetSelectedObject dereference the result, so a view for the shown
            // base must exist at this point.
            this.SetSelectedObject(asteroidView, asteroidView.CanShowRadar ? OortCameraController.DistanceState.Radar : OortCameraController.DistanceState.Inspection);
            this.UpdateRadarShowing(this._mainCamera.CurrDistanceState);
            
            this._mainCamera.OrbitCamera.OnDistanceReachedMax += this.OnZoomedToMaxDistance;
            this._mainCamera.OrbitCamera.OnDistanceReachedMin += this.OnZoomedToMinDistance;
            this._mainCamera.OrbitCamera.OnIdealDistanceChanged += OnDistanceChanged;
            this.Subscribe();
        }

        /// <summary>
        /// Any mission change triggers a full rebuild, because mission views are derived from the
        /// player's mission list.
        /// </summary>
        private void OnMissionChanged(MissionInfo mission)
        {
            this.UpdateView();
        }

        /// <summary>
        /// Undoes each subscription made in OnEnable. It also clears the static external views so
        /// they drop out of LOD passes.
        /// </summary>
        private void OnDisable()
        {
            _externalViews.Clear();
            this.Unsubscribe();
            this._mainCamera.OrbitCamera.OnDistanceReachedMax -= this.OnZoomedToMaxDistance;
            this._mainCamera.OrbitCamera.OnDistanceReachedMin -= this.OnZoomedToMinDistance;
            this._mainCamera.OrbitCamera.OnIdealDistanceChanged -= OnDistanceChanged;
            BaseView2.OnCurrentIndexBaseChanged -= UpdateView;
            _observerPlayer.Missions.OnMissionsChange -= OnMissionChanged;
            this._observerPlayer = null;
            this._observedModel.RemoveObserver(this);
        }

        /// <summary>
        /// Rebuilds in three steps. First it collects the wanted models. Then it walks the existing
        /// views, updating those whose model is still wanted and collecting the rest for deletion.
        /// Finally it instantiates views for wanted models that have none. Matching uses model
        /// Equals in nested loops, so the cost grows with shown views times wanted models. When the
        /// id check below fails, the wanted list stays empty and every existing view is destroyed.
        /// </summary>
        private void UpdateView()
        {
            if (!BaseView2.IsCurrPlayerShown)
            {
                return;
            }
                // refill entities in cloud
                var entitiesToShow = new List<OortEntityModel>();
                
                if (PlayerModel.CurrPlayer.Id == BaseView2.ShownPlayer.Id)
                {
                    // Own bases are added first and without a duplicate check. Any later radar or
                    // diplomacy model equal to one of them is therefore skipped by
                    // AddEntityIfNotExists.
                    foreach (var baseModel in PlayerModel.CurrPlayer.Bases)
                    {
                        entitiesToShow.Add(new OortAsteroidModel(OortEntityType.USER_ASTEROID, PlayerModel.CurrPlayer.Name, baseModel.Id, string.Empty));
                    }

                    if (BaseView2.ShownBase != null)
                    {
                        foreach (var hex in BaseView2.ShownBase.Starbase.RadarContents.Hexes)
                        {
                            foreach (var item in hex.Items)
                            {
                                AddEntityIfNotExists(entitiesToShow, item);
                            }
                        }
                    }

                    // The asteroid's entity type is derived from the diplomacy relationship and
                    // user name of each asteroid seen in radars.
                    foreach (var diplomacyBase in OortModel2.Instance.AsteroidsInRadars)
                    {
                        AddEntityIfNotExists(entitiesToShow, new OortAsteroidModel(DiplomacyRelationInfo.GetAsteroidOotEntityTypeByRelation(diplomacyBase.relationship.relationship, diplomacyBase.relationship.getUserName),
                            diplomacyBase.relationship.getUserName,
                            diplomacyBase.id, diplomacyBase.StringId));
                    }

                    foreach (var model in BaseService<DiplomacyService>.instance.GetDiplomacyAsteroids())
                    {
                        AddEntityIfNotExists(entitiesToShow, model);
                    }

                    // AddMissionIfNotExists filters out finished missions, missions in neither
                    // travel phase, and pirate missions.
                    foreach (var mission in PlayerModel.CurrPlayer.Missions.getMissions)
                    {
                        AddMissionIfNotExists(entitiesToShow, mission);
                    }
                }
                
                // update changed and deleted
                var entitiesToDelete = new List<OortEntityView>();

                // A view whose model has no equal in the wanted list is queued for removal.
                // Removing it inside this foreach would break the enumeration, which is why a
                // separate list is used.
                foreach (var shownEntity in _shownEntities)
                {
                    OortEntityModel entityToShow = null;
                    foreach (var entity in entitiesToShow)
                    {
                        if (entity.Equals(shownEntity.Model))
                        {
                            entityToShow = entity;
                            break;
                        }
                    }

                    if (entityToShow == null)
                    {
                        entitiesToDelete.Add(shownEntity);
                    }
                    else
                    {
                        // A kept view is refreshed with the newly built model instance rather than
                        // keeping its old one.
                        shownEntity.UpdateView(entityToShow);
                    }
                }
                
                // delete hidden previous entities
                foreach (var entityToDelete in entitiesToDelete)
                {
                    // Hide runs before the GameObject is destroyed. The view leaves the list
                    // first, so the creation step below never matches against it.
                    entityToDelete.Hide();
                    _shownEntities.Remove(entityToDelete);
                    GameObject.Destroy(entityToDelete.gameObject);
                }

                // create new entities
                foreach (var newEntity in entitiesToShow)
                {
                    OortEntityView newView = null;
                    foreach (var entity in _shownEntities)
                    {
                        if (entity.Model.Equals(newEntity))
                        {
                            newView = entity;
                            break;
                        }
                    }

                    // Nebula and trade-station models never get a view instantiated here. A null
                    // prefab from GetViewPrefab likewise leaves the model without a view.
                    if (newView == null && newEntity.Type != OortEntityType.NEBULA && newEntity.Type != OortEntityType.TRADE_STATION)
                    {
                        var newViewPrefab = GetViewPrefab(newEntity);
                        if (newViewPrefab != null)
                        {
                            newView = GameObject.Instantiate(newViewPrefab) as OortEntityView;

                            newView.transform.parent = _itemsParent;
                            // Only the current player's own asteroids are placed on a sphere
                            // around their location; other entities get a small random offset, see
                            // GetStartShift.
                            newView.Show(newEntity, this.GetStartShift(newEntity.Coo, newEntity is OortAsteroidModel && (newEntity as OortAsteroidModel).OwnerName == PlayerModel.CurrPlayer.Name));
                            _shownEntities.Add(newView);
                        }
                    }
                }
            
            // After views are added, overlapping ones are pushed apart. LODs are then recomputed
            // at once instead of waiting for the timer, and per-view settings plus the grid are
            // reapplied.
            this.UpdateVisualShifts();
            
            this.UpdateLods();
			
            this.UpdateSettings();
        }

        /// <summary>
        /// A linear Equals scan keeps the list free of duplicates; the first equal model added
        /// wins.
        /// </summary>
        private void AddEntityIfNotExists(List<OortEntityModel> entitiesToShow, OortEntityModel newEntity)
        {
            foreach (var entity in entitiesToShow)
            {
                if (entity.Equals(newEntity))
                {
                    return;
                }
            }

            entitiesToShow.Add(newEntity);
        }

        /// <summary>
        /// Only missions that are still travelling out or back get a model.
        /// </summary>
        private void AddMissionIfNotExists(List<OortEntityModel> entitiesToShow, MissionInfo mission)
        {
            if (mission.IsFinished)
            {
                return;
            }

            if (!mission.isMovingToDestination && !mission.isReturning)
            {
                return;
            }

            if (mission is PirateMissionInfo)
            {
                return;
            }

            var missionModel = new OortMissionModel(mission.id);
            AddEntityIfNotExists(entitiesToShow, missionModel);
        }

        /// <summary>
        /// Premium takes precedence over alien. cannonsCount is one-based: a value of 1 selects
        /// element 0, so it must lie between 1 and the list length.
        /// </summary>
        public OortEntityView GetStarbasePrefab(bool isAlien, bool isPremium, int cannonsCount)
        {
            var prefabsList = isPremium ? this._premiumStarbasePrefabs : (isAlien ? _alienStarbasePrefabs : _starbasePrefabs);
            return prefabsList[cannonsCount - 1];
        }

        /// <summary>
        /// Resolves the prefab by model class in a fixed order: asteroid, explorable, explored
        /// fragment or boss, then mission. Explored entities of any other type fall through to the
        /// final error log and return null.
        /// </summary>
        private OortEntityView GetViewPrefab(OortEntityModel model)
        {
            var asteroidModel = model as OortAsteroidModel;
            if (asteroidModel != null)
            {
                // The asteroid's BaseType comes from OortModel2.GetBase, looked up by owner name,
                // numeric id and string id.
                var type = OortModel2.Instance.GetBase(asteroidModel.OwnerName, asteroidModel.AsteroidId, asteroidModel.StringId).Type;
                foreach (var oortAsteroidTypeInfo in this._asteroidViews)
                {
                    if (oortAsteroidTypeInfo.AsteroidType == type)
                    {
                        return oortAsteroidTypeInfo.ViewPrefab;
                    }
                }

                Debug.LogError("Cant find oort prefab for asteroid " + type);
                return null;
            }

            var explorableModel = model as OortExplorableModel;
            if (explorableModel != null)
            {
                return this._unknownEntityPrefab;
            }

            var exploredEntity = model as OortExploredEntity;
            if (exploredEntity != null)
            {
                switch (exploredEntity.Type)
                {
                    case OortEntityType.ASTEROID_FRAGMENTS:
                        return this._asteroidShattersPrefab;
                    case OortEntityType.SHIP_FRAGMENTS:
                        return this._shipShattersPrefab;
                    case OortEntityType.SPECIAL_FRAGMENTS:
                        return this._obeliskPrefab;
                    case OortEntityType.TRITIUM_BOSS:
                        return this._tritBossPrefab;
                }
            }

            var missionModel = model as OortMissionModel;
            if (missionModel != null)
            {
                // Any mission that is not an exploration mission uses the attack prefab.
                if (missionModel.Mission is ExplorationMissionInfo)
                {
                    return this._explorationMissionPrefab;
                }

                return this._attackMissionPrefab;
            }

            Debug.LogError("Cant find oort prefab for " + model);
            return null;
        }
        

        /// <summary>
        /// Does nothing while the scene is changing or no player exists. Otherwise it handles the
        /// debug key and radar taps, then runs a LOD pass once more than LodUpdateInterval ticks
        /// have passed since the previous one.
        /// </summary>
        private void Update()
        {
            if (Scene.IsSceneChanging || PlayerModel.CurrPlayer == null)
            {
                return;
            }

            this.UpdateDebug();
            this.UpdateTappingRadarHex();

            if (_prevLodUpdateTime + LodUpdateInterval < AppGlobalVariables.ServerTick)
            {
                UpdateLods();
            }
        }

        /// <summary>
        /// LOD distances are measured from the camera's position.
        /// </summary>
        public Vector3 GetLodCenter()
        {
            return this._mainCamera.transform.position;
        }

        /// <summary>
        /// Does not recompute anything itself. Zeroing the timestamp makes the interval check in
        /// the next Update pass as soon as ServerTick exceeds LodUpdateInterval.
        /// </summary>
        public void ForceUpdateLods()
        {
            this._prevLodUpdateTime = 0;
        }

        /// <summary>
        /// Sorts views so the selected one comes first and the rest follow by squared distance from
        /// the camera. This lets the nearest views spend the performance budget before farther
        /// ones. External views are processed after all own views and get only the budget that
        /// remains.
        /// </summary>
        private void UpdateLods()
        {
            var povCenter = GetLodCenter();

            this._shownEntities.Sort((OortEntityView item1, OortEntityView item2) =>
            {
                // The selected view sorts before anything it is compared with.
                if (item1 == SelectedObject) return -1;
                if (item2 == SelectedObject) return 1;

                var sqrDist1 = (item1.transform.position - povCenter).sqrMagnitude;
                var sqrDist2 = (item2.transform.position - povCenter).sqrMagnitude;
                return sqrDist1.CompareTo(sqrDist2);
            });

            float currConsumedPerformance = 0f;

            foreach (var shownEntity in _shownEntities)
            {
                UpdateLodForView(shownEntity, ref currConsumedPerformance, povCenter);
            }

            foreach (var shownExternalEntity in _externalViews)
            {
                UpdateLodForView(shownExternalEntity, ref currConsumedPerformance, povCenter);
            }

            _prevLodUpdateTime = AppGlobalVariables.ServerTick;
        }

        /// <summary>
        /// Chooses a LOD index. It is -1 when the view fails filtering or, in Radar state, is not a
        /// type the radar keeps visible. It is 0 once the budget is exceeded. Otherwise the view
        /// picks its own index by squared distance. The budget is checked before this view's cost
        /// is added, so the view that crosses the limit still gets its distance LOD: with 90
        /// consumed and a cost of 20, this view keeps its LOD, the total becomes 110, and the next
        /// view gets 0.
        /// </summary>
        void UpdateLodForView(OortEntityView item, ref float currConsumedPerformance, Vector3 povCenter)
        {
            if (item == null)
            {
                return;
            }

            // Filtering is refreshed here, before NotFiltered is read below.
            item.UpdateFiltering();
            
            int lodInd;

            if ((DistanceState == OortCameraController.DistanceState.Radar && !ShouldBeShownInRadar(item)) || !item.NotFiltered)
            {
                // либо мы пересчитывали лоды до того как скрыли боевые корабли
                // либо астероид не прошел через фильтрацию
                lodInd = -1;
            }
            else if (currConsumedPerformance > MaxPerformance)
            {
                lodInd = 0;
            }
            else
            {
                float dist = (povCenter - item.transform.position).sqrMagnitude;
                lodInd = item.GetLodIndByDistSqr(dist);
            }

            item.UpdateShownLod(lodInd);

            // The cost is taken from the LOD the view actually shows after UpdateShownLod. Hidden
            // views add nothing.
            if (item.ShownLodInd != -1)
            {
                currConsumedPerformance += item.Lods[item.ShownLodInd].ConsumedPerformance;
            }
        }

        /// <summary>
        /// In Radar state only mission, nebula and trade-station views stay visible; every other
        /// type gets LOD -1.
        /// </summary>
        private bool ShouldBeShownInRadar(OortEntityView item)
        {
            if (item.Model is OortMissionModel)
            {
                return true;
            }

            if (item.Model is OortNebulaModel)
            {
                return true;
            }

            if (item.Model is OortTradeStationModel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the current player's asteroid view whose id matches BaseView2.ShownBase, or
        /// returns null. ShownBase must be non-null once an own asteroid view is reached.
        /// </summary>
        private OortEntityView GetSelectedAsteroidView()
        {
            foreach (var shownEntity in _shownEntities)
            {
                var asteroidModel = shownEntity.Model as OortAsteroidModel;
                if (asteroidModel == null)
                {
                    continue;
                }

                if (asteroidModel.OwnerName == PlayerModel.CurrPlayer.Name &&
                    asteroidModel.AsteroidId == BaseView2.ShownBase.Id)
                {
                    return shownEntity;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches own views first, then external views, by model equality. A null model returns
        /// null.
        /// </summary>
        public OortEntityView GetView(OortEntityModel model)
        {
            if (model == null)
            {
                return null;
            }

            foreach (var shownEntity in _shownEntities)
            {
                if (shownEntity.Model.Equals(model))
                {
                    return shownEntity;
                }
            }

            foreach (var shownEntity in _externalViews)
            {
                if (shownEntity.Model.Equals(model))
                {
                    return shownEntity;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches asteroid views through OortAsteroidModel.CompareAsteroids. The base's
        /// originalName is passed as the string id only when owner is null or empty; otherwise an
        /// empty string is passed.
        /// </summary>
        public OortEntityView GetView(BaseInfo baseInfo, string owner)
        {
            if (baseInfo == null)
            {
                return null;
            }

            foreach (var shownEntity in _shownEntities)
            {
                var asteroidModel = shownEntity.AsteroidModel;
                if (asteroidModel == null)
                {
                    continue;
                }

                if (!OortAsteroidModel.CompareAsteroids(
                        asteroidModel.OwnerName, asteroidModel.AsteroidId, asteroidModel.StringId,
                        owner, baseInfo.id, string.IsNullOrEmpty(owner) ? baseInfo.originalName : string.Empty))
                {
                    continue;
                }

                return shownEntity;
            }

            return null;
        }

        /// <summary>
        /// Matches only on owner name and numeric id; string ids play no part.
        /// </summary>
        public OortEntityView GetView(string owner, long baseId)
        {
            foreach (var shownEntity in _shownEntities)
            {
                var asteroidModel = shownEntity.AsteroidModel;
                if (asteroidModel == null)
                {
                    continue;
                }

                if (owner != asteroidModel.OwnerName || baseId != asteroidModel.AsteroidId)
                {
                    continue;
                }

                return shownEntity;
            }

            return null;
        }

        /// <summary>
        /// Returns the first view whose radar-anchored model sits on the hex with the given id.
        /// </summary>
        public OortEntityView GetExplorableView(long baseId, long hexId)
        {
            foreach (var shownEntity in _shownEntities)
            {
                var explorable = shownEntity.Model as OortRadarAnchoredModel;
                if (explorable == null || explorable.Anchor.Id != hexId)
                {
                    continue;
                }

                return shownEntity;
            }

            return null;
        }

        public OortCameraController.DistanceState CameraState
        {
            get { return _mainCamera.CurrDistanceState; }
        }

        public void RotateToLocation(IReadonlyOortLocationModel location)
        {
            this._mainCamera.RotateToLocation(location);
        }

        public OortEntityView SelectedObject
        {
            get { return _selectedObject; }
        }

        public OortAsteroidView SelectedAsteroid
        {
            get
            {
                // Null when nothing is selected or when the selection is not an asteroid view.
                return SelectedObject as OortAsteroidView; 
            }
        }

        /// <summary>
        /// Created in OnEnable. SetSelectedObject notifies it each time the selected object
        /// changes.
        /// </summary>
        public static Observable SelectedObjectObservable { get; private set; }

        public OortCameraController.DistanceState DistanceState
        {
            get { return this._mainCamera.CurrDistanceState; }
        }

        /// <summary>
        /// Keeps the current selection and changes only the distance state. It goes through
        /// SetSelectedObject so the radar downgrade and camera update still apply.
        /// </summary>
        public void SetCameraState(OortCameraController.DistanceState state)
        {
            this.SetSelectedObject(this._selectedObject, state);
        }

        /*только через этот метод*/
        public void SetSelectedObject(OortEntityView view, OortCameraController.DistanceState state)
        {
            if (!view.CanShowRadar && state == OortCameraController.DistanceState.Radar)
            {
                state = OortCameraController.DistanceState.Inspection;
            }

            bool isObjectChanged = false;
            if (view != this._selectedObject)
            {
                this._selectedObject = view;
                isObjectChanged = true;
                UpdateView();
                
                SetShownBaseIfSelected(view);

                int hexInd, indInHex;
                GetHexIndAndIndInHexByObj(view, out hexInd, out indInHex);
                OortModel2.Instance.SetSelectedHexInd(hexInd, indInHex, true);
            }
            
            // Example: a new object with both the current and requested state Inspection gives
            // false. A new object going from Radar to Inspection gives true. Reselecting the same
            // object always gives false.
            bool immediateTransition = isObjectChanged && !(DistanceState == OortCameraController.DistanceState.Inspection && state == OortCameraController.DistanceState.Inspection);
            this._mainCamera.SetDistanceState(this._selectedObject, state, immediateTransition);
            
            if (isObjectChanged)
            {
                UpdateRadarShowing(state);

                AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
                SelectedObjectObservable.NotifyObservers();
                
                if (OnSelectedObjectChanged != null)
                {
                    OnSelectedObjectChanged();
                }
            }

            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
        }

        /// <summary>
        /// The shown base in BaseView2 switches only for asteroids owned by the current player,
        /// compared by name.
        /// </summary>
        private void SetShownBaseIfSelected(OortEntityView view)
        {
            var asteroidModel = view.Model as OortAsteroidModel;
            if (asteroidModel == null)
            {
                return;
            }

            if (asteroidModel.OwnerName != PlayerModel.CurrPlayer.Name)
            {
                return;
            }
            
            BaseView2.SetShownBase(asteroidModel.AsteroidId);
        }
        
        /// <summary>
        /// Ignores clicks over UI, clicks on a radar hex (UpdateTappingRadarHex handles those), and
        /// clicks on the sun while inspecting. Clicking the selected view zooms in one step and
        /// keeps the current hex selection: Oort goes to Radar or Inspection, Radar goes to
        /// Inspection, and Inspection stays. Clicking another view keeps the state where allowed.
        /// The hex selection written after SetSelectedObject overrides the one it set, and it is
        /// -1, -1 unless the result is Inspection or the view was already selected.
        /// </summary>
        public void OnViewClicked(OortEntityView viewToSelect)
        {
            if (InertialCameraManager.IsCursorOverInterfaces())
            {
                return;
            }

            if (this._radar.IsShown && this.GetHexIndUnderCursor() != -1)
            {
                return;
            }
            
            var state = this._mainCamera.CurrDistanceState;
            if (state == OortCameraController.DistanceState.Inspection && viewToSelect == this._sunView)
            {
                return;
            }
            
            int hexInd = -1;
            int indInHex = -1;
            
            if (viewToSelect == this._selectedObject)
            {
                if (state == OortCameraController.DistanceState.Oort)
                {
                    if (viewToSelect.CanShowRadar)
                    {
                        state = OortCameraController.DistanceState.Radar;
                    }
                    else
                    {
                        state = OortCameraController.DistanceState.Inspection;
                    }
                }
                else if (state == OortCameraController.DistanceState.Radar)
                {
                    state = OortCameraController.DistanceState.Inspection;
                }
                else
                {
                    state = OortCameraController.DistanceState.Inspection;
                }

                hexInd = OortModel2.Instance.SelectedHexInd;
                indInHex = OortModel2.Instance.SelectedItemInHexInd;
            }
            else
            {
                if (state == OortCameraController.DistanceState.Radar && !viewToSelect.CanShowRadar)
                {
                    state = OortCameraController.DistanceState.Inspection;
                }

                // The sun is always inspected and never viewed through a radar.
                if (viewToSelect == this._sunView)
                {
                    state = OortCameraController.DistanceState.Inspection;
                }

                if (state == OortCameraController.DistanceState.Inspection)
                {
                    GetHexIndAndIndInHexByObj(viewToSelect, out hexInd, out indInHex);
                }
            }
            
            SetSelectedObject(viewToSelect, state);
            OortModel2.Instance.SetSelectedHexInd(hexInd, indInHex, true);

            // LODs refresh on the next Update, so the new selection sorts first.
            this.ForceUpdateLods();
        }

        /// <summary>
        /// Both outputs stay -1 unless the shown base belongs to the current player, its radar can
        /// be shown and has contents, and some hex contains the view's model.
        /// </summary>
        public void GetHexIndAndIndInHexByObj(OortEntityView view, out int hexInd, out int indInHex)
        {
            hexInd = -1;
            indInHex = -1;

            if (BaseView2.ShownBase != null && BaseView2.ShownBase.PlayerId == PlayerModel.CurrPlayer.Id)
            {
                if (BaseView2.ShownBase.Starbase.RadarCanBeShown && BaseView2.ShownBase.Starbase.RadarContents != null)
                {
                    RadarModel.Hex hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexContainingItem(view.Model);
                    if (hex != null)
                    {
                        hexInd = hex.Index;
                        indInHex = hex.GetItemInd(view.Model);
                    }
                }
            }
        }

        /// <summary>
        /// Zooming out to the limit steps the state outward. Inspection goes to Radar when the
        /// selected view can show a radar, or when the selected model lies in the shown base's
        /// radar; in the second case the selection also returns to the player's asteroid. Radar,
        /// and Inspection outside those two cases, go to Oort.
        /// </summary>
        private void OnZoomedToMaxDistance()
        {
            if (!BaseView2.IsCurrPlayerShown)
            {
                return;
            }
            
            if (_lastZoomChangeStateTime + ZoomChangeTimeMinInterval > Time.time)
            {
                return;
            }

            // The debounce time is stamped before the Oort check, so hitting the limit while
            // already in Oort still restarts the one-second window.
            _lastZoomChangeStateTime = Time.time;

            if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Oort)
            {
                return;
            }
            
            OortCameraController.DistanceState state = OortCameraController.DistanceState.Oort;
            OortEntityView viewToSelect = this.SelectedObject;
            
            if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Inspection 
                && this.SelectedObject != null && this.SelectedObject.CanShowRadar)
            {
                state = OortCameraController.DistanceState.Radar;
            }
            
            // This check runs after the previous one and can override it by retargeting the
            // selection to the base asteroid. It reads SelectedObject.Model, so a selection must
            // exist in Inspection.
            if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Inspection && this.SelectedRadarContains(this.SelectedObject.Model)
                && BaseView2.ShownBase != null && BaseView2.ShownBase.Starbase.RadarCanBeShown)
            {
                state = OortCameraController.DistanceState.Radar;
                viewToSelect = this.GetSelectedAsteroidView();
            }

            SetSelectedObject(viewToSelect, state);
            this.ForceUpdateLods();
        }

        /// <summary>
        /// Returns false unless the shown player is the current one (compared by reference) and a
        /// base is shown. Otherwise it asks that base's radar contents.
        /// </summary>
        public bool SelectedRadarContains(OortEntityModel model)
        {
            if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer || BaseView2.ShownBase == null)
            {
                return false;
            }

            var radar = BaseView2.ShownBase.Starbase.RadarContents;
            return radar.Contains(model);
        }

        /// <summary>
        /// Zooming in to the limit steps the state inward. From Oort it acts only when the selected
        /// view is within 10 degrees of screen centre: it goes to Radar at hex 0 if the view can
        /// show a radar, otherwise to Inspection with no hex. From Radar it goes to Inspection on
        /// an item of the selected hex, or of hex 0 if none is selected. If that hex has no usable
        /// item, the zoom is ignored.
        /// </summary>
        private void OnZoomedToMinDistance()
        {
            if (!BaseView2.IsCurrPlayerShown)
            {
                return;
            }
            
            if (_lastZoomChangeStateTime + ZoomChangeTimeMinInterval > Time.time)
            {
                return;
            }

            _lastZoomChangeStateTime = Time.time;

            if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Inspection)
            {
                return;
            }
            
            var selectedObject = this.SelectedObject;
            
            OortCameraController.DistanceState state = OortCameraController.DistanceState.Inspection;
            // These defaults of hex 0 and item 0 remain when the state is neither Oort nor
            // Inspection and the radar is not shown.
            int hexInd = 0;
            int indInHex = 0;
            
            if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Oort)
            {
                if (!this.SelectedObjectAtScreenCenter)
                {
                    return;
                }
                
                if (this._mainCamera.CurrDistanceState == OortCameraController.DistanceState.Oort 
                    && this.SelectedObject != null && this.SelectedObject.CanShowRadar)
                {
                    state = OortCameraController.DistanceState.Radar;
                    hexInd = 0;
                    
                    // The selected model is looked up in hex 0, and its index there becomes the
                    // item index.
                    var hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexByInd(hexInd);
                    indInHex = hex.GetItemInd(this.SelectedObject.Model);
                }
                else
                {
                    hexInd = -1;
                    indInHex = -1;
                }
            }
            else if (this._radar.IsShown)
            {
                hexInd = OortModel2.Instance.SelectedHexInd;
                if (hexInd == -1)
                {
                    hexInd = 0;
                }

                var hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexByInd(hexInd);
                OortEntityView itemView = null;
                if (selectedObject != null)
                {
                    itemView = selectedObject;
                }

                // Reads as: no view, or a view with a non-null model that is not selectable in
                // radar, or a hex that does not contain the model. Any of these replaces the view
                // with the view of the hex's first selectable item.
                if (itemView == null || itemView.Model != null && !itemView.Model.IsSelectableInRadar || !hex.Contains(itemView.Model))
                {
                    var itemModel = hex.FirstSelectableItem;
                    itemView = this.GetView(itemModel);
                }

                indInHex = -1;
                    
                if (itemView != null)
                {
                    selectedObject = itemView;
                    if (itemView.Model != null)
                    {
                        indInHex = hex.GetItemInd(itemView.Model);
                    }
                }
                else
                {
                    // No view exists for the hex's first selectable item, so the zoom makes no
                    // change.
                    return;
                }
            }

            // The hex selection is written before SetSelectedObject. If the object changes,
            // SetSelectedObject's own hex update applies on top of it.
            OortModel2.Instance.SetSelectedHexInd(hexInd, indInHex, false);
            
            SetSelectedObject(selectedObject, state);
            this.ForceUpdateLods();
        }

	    /// <summary>
	    /// In Radar state a distance change slides the camera between its current location and the
	    /// selected hex's centre, using -delta * coef as the factor. For example, delta -0.5 with
	    /// coef 1 gives 0.5. Nothing happens outside Radar, when the current player is not shown,
	    /// or when no hex is selected.
	    /// </summary>
	    private void OnDistanceChanged(float delta)
	    {
			if (!BaseView2.IsCurrPlayerShown)
            {
                return;
            }
            
            if (DistanceState != OortCameraController.DistanceState.Radar)
            {
                return;
            }
            
            var selectedHex = OortModel2.Instance.SelectedHex;
		    if (selectedHex == null)
		    {
		        return;
		    }

		    var hexCoo = selectedHex.CalcCenterCoo();
		    var curCoo = GeometryUtils.GetOortLocationByPoint(this._mainCamera.transform.position);
            this._mainCamera.RotateToLocation(OortLocationModel.Lerp(curCoo, hexCoo, -delta * coef));
		}

        /// <summary>
        /// True when the orbit target is the selected view itself, or when the directions from the
        /// target to the selected view and to the camera are less than 10 degrees apart.
        /// SelectedObject must be non-null.
        /// </summary>
        public bool SelectedObjectAtScreenCenter
        {
            get
            {
                if (this._mainCamera.OrbitCamera.Target == this.SelectedObject.transform)
                {
                    return true;
                }

                var origin = this.SelectedObject.transform.position - this._mainCamera.OrbitCamera.Target.position;
                var cur = this._mainCamera.transform.position - this._mainCamera.OrbitCamera.Target.position;

                var angle = Vector3.Angle(origin, cur);
                var minAngle = 10f;

                return angle < minAngle;
            }
        }

        private void Subscribe()
        {
            OortCameraController.OnCameraStateChanged += this.OnCameraStateChanged;
        }

        private void Unsubscribe()
        {
            OortCameraController.OnCameraStateChanged -= this.OnCameraStateChanged;
        }

        /// <summary>
        /// Moving into Oort from any other state clears the hex selection. Every state change
        /// updates the radar, requests a LOD pass and reapplies grid visibility, since GridEnabled
        /// depends on the state.
        /// </summary>
        private void OnCameraStateChanged(OortCameraController.DistanceState prevState, OortEntityView shownView, OortCameraController.DistanceState state)
        {
            this.UpdateRadarShowing(state);

            if (state == OortCameraController.DistanceState.Oort && prevState != OortCameraController.DistanceState.Oort)
            {
                OortModel2.Instance.SetSelectedHexInd(-1, -1, false);
            }
            
            ForceUpdateLods();
            UpdateGridEnabled();
        }

        /// <summary>
        /// The radar is re-shown only when it is hidden, has no model, or shows a base other than
        /// BaseView2.ShownBaseId. Staying in Radar on the same base therefore does not rebuild it.
        /// </summary>
        private void UpdateRadarShowing(OortCameraController.DistanceState state)
        {
            if (state != OortCameraController.DistanceState.Radar)
            {
                this._radar.Hide();
            }
            else
            {
                if (!this._radar.IsShown || this._radar.Model == null || this._radar.Model.BaseId != BaseView2.ShownBaseId)
                {
                    this._radar.Show(BaseView2.ShownBaseId);
                }
            }
        }
        
        /// <summary>
        /// On release of the left mouse button over a radar hex, selects that hex, shows details of
        /// its selected item and raises OnRadarHexPressed with the hex index.
        /// </summary>
        private void UpdateTappingRadarHex()
        {
            if (OortView2.Instance.IsTransitioningBetweenStates) return; // на время перехода курсоры невидимы
            
            if (AstroInput.GetMouseButtonUp(0))
            {
                int hexInd = this.GetHexIndUnderCursor();
                if (hexInd != -1) 
                {
                    SelectHex(hexInd);

                    var itemInHex = OortModel2.Instance.SelectedItemInHex;
                    OortEntityUIView.ShowDetails(itemInHex);

                    if (OnRadarHexPressed != null)
                    {
                        OnRadarHexPressed(hexInd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the radar is hidden, the cursor is over UI, or the cursor ray misses the
        /// sphere of radius 14.9. Otherwise it returns GeometryUtils' closest hex for the radar's
        /// shown location and the shown base's hex count, with 0.2 as the last argument.
        /// </summary>
        private int GetHexIndUnderCursor()
        {
            if (!this._radar.IsShown || InertialCameraManager.IsCursorOverInterfaces())
            {
                return -1;
            }

            var coo = this.GetOortLocationByScreenCoo(AstroInput.mousePosition, 14.9f);
            if (coo == null)
            {
                return -1;
            }

            return GeometryUtils.GetClosestHexInd(OortView2.Instance._radar.ShownLocation, coo, BaseView2.ShownBase.Starbase.RadarContents.HexesCount, 0.2f);
        }
		
        public void OnNextHexPressed()
        {
            if (OortModel2.Instance.SelectedHexInd == -1)
            {
                return;
            }

            var hexesCount = BaseView2.ShownBase.Starbase.RadarContents.HexesCount;
            // Adding hexesCount keeps the value non-negative before the modulo. With 6 hexes, next
            // from 5 wraps to (5 + 1 + 6) % 6 = 0.
            var nextHexInd = (OortModel2.Instance.SelectedHexInd + 1 + hexesCount) % hexesCount;
            SelectHex(nextHexInd);
        }

        public void OnPrevHexPressed()
        {
            if (OortModel2.Instance.SelectedHexInd == -1)
            {
                return;
            }

            var hexesCount = BaseView2.ShownBase.Starbase.RadarContents.HexesCount;
            // With 6 hexes, previous from 0 gives (0 - 1 + 6) % 6 = 5.
            var nextHexInd = (OortModel2.Instance.SelectedHexInd - 1 + hexesCount) % hexesCount;
            SelectHex(nextHexInd);
        }

        /// <summary>
        /// Selects the hex with item index 0 and updates the radar view. Outside Oort state it then
        /// checks that item through ShiftSelectedItemInHex(0), which skips nebulae and, in
        /// Inspection, can change the selected object.
        /// </summary>
        private void SelectHex(int hexInd)
        {
            OortModel2.Instance.SetSelectedHexInd(hexInd, 0, false);
            
            _radar.OnSelectedHexChanged(hexInd);
            
            if (_mainCamera.CurrDistanceState != OortCameraController.DistanceState.Oort)
            {
                ShiftSelectedItemInHex(0);
            }
        }

        /// <summary>
        /// Casts a ray from the camera through the screen point against a sphere of the given
        /// radius centred at the world origin. The first intersection point is converted into an
        /// Oort location; the result is null when the ray misses.
        /// </summary>
        public IReadonlyOortLocationModel GetOortLocationByScreenCoo(Vector2 screenCoo, float radius)
        {
            var ray = this._mainCamera.camera.ScreenPointToRay(screenCoo);
        
            Vector3 first;
            Vector3 second;
            bool intersect = MathHlp.RaySphereIntersection(ray.origin, ray.direction, 
                Vector3.zero, radius, 
                out first, out second);
            if (!intersect)
            {
                return null;
            }

            var dist = first.magnitude;
            return GeometryUtils.GetOortLocationByPoint(first);
        }

        public Vector3 GetRadarHexCenter(int index)
        {
            return this._radar.GetHexCenter(index);
        }

        /// <summary>
        /// Reports BaseView2.ShownBaseId, the same id UpdateRadarShowing passes to the radar.
        /// </summary>
        public long RadarOwningBaseId
        {
            get { return BaseView2.ShownBaseId; }
        }

        public RadarHexView GetRadarHexView(int index)
        {
            return this._radar.GetHexView(index);
        }

        /// <summary>
        /// In the nube case the location is ignored and a random position is returned. Otherwise
        /// the player's own asteroids start at a point on a 0.25 sphere derived from their
        /// location. Other entities get only a random offset of up to 0.05 per axis, since each
        /// Random.value - 0.5 lies in [-0.5, 0.5] and is scaled by 0.1.
        /// </summary>
        private Vector3 GetStartShift(IReadonlyOortLocationModel coo, bool isOwnAsteroid)
        {
            if (ScienceService.instance.isOwnNube)
            {
                return this.GetNextNubePosition();
            }

            // случайное смещение, чтобы не наезжали друг на друга
            Vector3 start = isOwnAsteroid ? Vector3.zero : new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f) * 0.1f;

            if (isOwnAsteroid)
            {
                float rad = isOwnAsteroid ? 0.25f : 0.1f;
                Vector3 pos = GeometryUtils.getSphereLocation(coo, rad); // базы собственника разносим по сфере
                start += pos;
            }

            return start;
        }

        /// <summary>
        /// Picks a random point around the Y axis: an integer angle from 0 to 359 via the int
        /// overload of Random.Range, a height from -1 to 1, and a horizontal radius from 4 to 8.
        /// </summary>
        private Vector3 GetNextNubePosition()
        {
            float angle = UnityEngine.Random.Range(0, 360);
            float height = UnityEngine.Random.Range(-1f, 1f);
            float rad = UnityEngine.Random.Range(4f, 8f);
            return Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(rad, height, 0);
        }

        /// <summary>
        /// Runs 15 pairwise passes over views that can intersect. Two views overlap when their
        /// squared distance is below the square of their summed radii. For example, radii 0.3 and
        /// 0.2 sum to 0.5, so they overlap below 0.25, and the move distance is 0.75 * 0.5 = 0.375.
        /// </summary>
        private void UpdateVisualShifts()
        {
            const int maxIterationsCnt = 15;
            for (int iter = 0; iter < maxIterationsCnt; iter++)
            {
                bool areAllPaired = true;

                for (int i = 0; i < _shownEntities.Count; i++)
                {
                    for (int j = i + 1; j < _shownEntities.Count; j++)
                    {
                        if (!_shownEntities[i].CanIntersect || !_shownEntities[j].CanIntersect)
                        {
                            continue;
                        }

                        float sqrDist = (_shownEntities[i].Position - _shownEntities[j].Position).sqrMagnitude;
                        float radiuses = _shownEntities[i].IntersectionRadius + _shownEntities[j].IntersectionRadius;
                        if (sqrDist < radiuses * radiuses)
                        {
                            areAllPaired = false;
                            float moveDist = radiuses * 0.75f;
                            MoveAwayFromEachOther(i, j, moveDist);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the view nearer the origin moves, shifted toward the origin by moveDist along its
        /// position direction. At equal distances the second view moves.
        /// </summary>
        private void MoveAwayFromEachOther(int ind1, int ind2, float moveDist)
        {
            float sqrDist1 = _shownEntities[ind1].Position.sqrMagnitude;
            float sqrDist2 = _shownEntities[ind2].Position.sqrMagnitude;
            if (sqrDist1 < sqrDist2)
            {
                _shownEntities[ind1].AddVisualShift(-moveDist * _shownEntities[ind1].Position.normalized);
            }
            else
            {
                _shownEntities[ind2].AddVisualShift(-moveDist * _shownEntities[ind2].Position.normalized);
            }
        }

        /// <summary>
        /// Pressing G logs the models of all own shown views and every asteroid in radars.
        /// </summary>
        private void UpdateDebug()
        {
            if (AstroInput.GetKeyUp(KeyCode.G))
            {
                var log = new StringBuilder("Oort debug");
                log.AppendLine("shown entities");
                foreach (var view in this._shownEntities)
                {
                    log.AppendLine(view.Model.ToString());
                }

                log.AppendLine("radar asters");
                foreach (var diplomacyBase in OortModel2.Instance.AsteroidsInRadars)
                {
                    log.AppendLine(diplomacyBase.ToString());
                }

                Debug.Log(log.ToString());
            }
        }

        public void OnNextItemInHexSelected()
        {
            this.ShiftSelectedItemInHex(1);
        }

        public void OnPrevItemInHexSelected()
        {
            this.ShiftSelectedItemInHex(-1);
        }

        /// <summary>
        /// Steps the selected item index by shift with wraparound, skipping nebulae. With 3 items,
        /// index 2 and shift 1 give (2 + 3 + 1) % 3 = 0, and a starting index of -1 also gives 0.
        /// The loop reads at most ItemsCount + 1 items, so a hex containing only nebulae ends on
        /// whatever index it reached. Returns early for other players' bases or when no hex is
        /// selected.
        /// </summary>
        private void ShiftSelectedItemInHex(int shift)
        {
            if (BaseView2.ShownBase.PlayerId != PlayerModel.CurrPlayer.Id)
            {
                return;
            }

            var selectedHex = OortModel2.Instance.SelectedHex;
            if (selectedHex == null)
            {
                return;
            }

            if (selectedHex.ItemsCount > 0)
            {
                OortEntityModel item;
                int iter = 0;
                int nextInd = OortModel2.Instance.SelectedItemInHexInd;
                do
                {
                    nextInd = (nextInd + selectedHex.ItemsCount + shift) % selectedHex.ItemsCount;
                    item = selectedHex.GetItem(nextInd);
                    iter++;
                    if (iter > selectedHex.ItemsCount)
                    {
                        break;
                    }
                } while (item != null && item.Type == OortEntityType.NEBULA);

                SetSelectedItemInHex(nextInd);
            }
        }

        /// <summary>
        /// Writes the item index to OortModel2. In Inspection it also selects that item's view if
        /// one exists; in other states only the model changes.
        /// </summary>
        public void SetSelectedItemInHex(int ind)
        {
            OortModel2.Instance.SetSelectedItemInHex(ind, false);
            var selectedHex = OortModel2.Instance.SelectedHex;
            if (selectedHex == null)
            {
                return;
            }

            var item = selectedHex.GetItem(ind);
            if (DistanceState == OortCameraController.DistanceState.Inspection)
            {
                var newSelectedObject = this.GetView(item);
                
                if (newSelectedObject != null)
                {
                    this.SetSelectedObject(newSelectedObject, OortCameraController.DistanceState.Inspection);
                }
            }
        }

        /// <summary>
        /// Registered views join LOD passes and the GetView(model) lookup until they are removed or
        /// OnDisable clears the list.
        /// </summary>
        public static void AddExternalView(OortEntityView oortEntityView)
        {
            _externalViews.Add(oortEntityView);
        }

        public static void RemoveExternalView(OortEntityView oortEntityView)
        {
            _externalViews.Remove(oortEntityView);
        }

        /// <summary>
        /// Refreshes hex contents only while the radar is shown.
        /// </summary>
        public void UpdateRadarView()
        {
            if (this._radar.IsShown)
            {
                this._radar.UpdateHexesContents();
            }
        }

        public void OnViewSettingsChanged()
        {
            this.UpdateSettings();
        }

        /// <summary>
        /// Applies settings to every own view, but not to external ones, then reapplies grid
        /// visibility.
        /// </summary>
        private void UpdateSettings()
        {
            foreach (var entityView in this._shownEntities)
            {
                entityView.UpdateSettings();
            }

            UpdateGridEnabled();
        }

        public void OnNubesReceived()
        {
            this.UpdateView();
        }

	    /// <summary>
	    /// True only when the grid setting is on and the camera is not in Inspection. Instance must
	    /// be set.
	    /// </summary>
	    public static bool GridEnabled
	    {
		    get
		    {
			    return SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowGrid) && 
                    !(OortView2.Instance.DistanceState == OortCameraController.DistanceState.Inspection);
		    }
	    }

	    /// <summary>
	    /// Turning the grid off also removes any location highlight. Each target is touched only if
	    /// its singleton exists.
	    /// </summary>
	    public static void UpdateGridEnabled()
		{
			var gridEnabled = GridEnabled;
		    if (!gridEnabled && OortHighlightManager.Instance != null)
		    {
		        OortHighlightManager.Instance.UnhighlightLocation();
		    }
		    if (OortSceneView.Instance != null)
		    {
				OortSceneView.Instance.Grid.SetActive(gridEnabled);
		    }

		    if (OortGUIView.Instance != null)
		    {
				OortGUIView.Instance.gridView.SetActive(gridEnabled);		    
			}
		}

        /// <summary>
        /// The current player's view for the shown base id, matched by name and numeric id.
        /// </summary>
        public OortEntityView ShownBaseView
        {
            get
            {
                return GetView(PlayerModel.CurrPlayerName, BaseView2.ShownBaseId);
            }
        }

        /// <summary>
        /// Inspector-editable pair used by _asteroidViews.
        /// </summary>
        [Serializable]
        public class BaseTypeAndView
        {
            public BaseType AsteroidType;
            public OortEntityView ViewPrefab;
        }

        /// <summary>
        /// The sun model name used when OnEnable shows the sun view.
        /// </summary>
        public static class DecorationEntitiesNames
        {
            public const string Sun = "SUN";
        }
    }
}
