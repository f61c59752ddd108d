/*
 * Keeps the star map's scene objects in step with game data. The deferred part of Init maps base
 * types to zoomed asteroid entities, registers the small-map prefabs, and then fills one
 * string-keyed dictionary of StarMapResource entries. updateBases reconciles the asteroid entries
 * against the player's diplomacy bases, and OnOortObjectsUpdated reconciles nebula and
 * trade-station entries against OortService objects. Each of them creates missing entries,
 * refreshes positions and destroys entries that are no longer present. The selected resource
 * records which zoomed model, starbase type and damaged cannons to show. Zoomed prefab containers
 * are cached one per entity, and registerNotifications must be called before the timer and Oort
 * update events reach this controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.UI.ObserverValues;
using Assets.Scripts.Utilities;
using UnityCommons.Services;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class StarMapController : BaseInternalController<OortController>
    {
        /// <summary>
        /// Assigned on every Init call, including repeated ones, and cleared in Dealloc.
        /// </summary>
        public static StarMapController Instance { get; private set; }

        /// <summary>
        /// Keys come from OortUtils.keyByBase or keyBySectorEntity. The map stays null until the
        /// deferred Init step runs and again after Dealloc, and the guarded methods below return
        /// early while it is null.
        /// </summary>
        private Dictionary<string,StarMapResource> _starMapResourcesMap;
        /// <summary>
        /// One instantiated zoomed container per entity; CreateStarMapZoomedResource adds to it and
        /// DestroyStarMapZoomedResource removes from it.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _activeZoomedResources;
        /// <summary>
        /// Small-map template per entity, holding only the nebula, trade-station and asteroid types
        /// registered in Init.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _starMapPrefabsMap;
        /// <summary>
        /// One stripped nebula copy per nebula type, built lazily by getNearestNebula.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _nearestNebulasMap;
        /// <summary>
        /// The first zoomed prefab that lists a BaseType keeps it; later claims are logged and
        /// ignored.
        /// </summary>
        private Dictionary<BaseType, StarMapEntity> _baseTypeToStarMapEntityMap;
        /// <summary>
        /// Static, so the list is shared by every instance and is rebuilt by each deferred Init.
        /// </summary>
        public static List<StarMapEntity> StarbaseTypes;
        /// <summary>
        /// Last value stored by handleSecond; it is deactivated when replaced by a different
        /// transform.
        /// </summary>
        private Transform _nearestNebula;
        /// <summary>
        /// Read by StarMapNavigationController through the selectedResource getter.
        /// </summary>
        private StarMapResource _selectedResource;
        public StarMapResource selectedResource
        {
            get
            {
                    return _selectedResource;
            }
        }
        
        
        private float _updateMissionTime;

        /// <summary>
        /// Created in the deferred Init step and released in Dealloc.
        /// </summary>
        private OortModelsLoaderController _modelsLoaderController;
        
        public StarMapController()
        {
        }

        public override void Init()
        {
            // Set before the isInited guard so the static always points at the most recent caller.
            Instance = this;
            if (isInited)
            {
                return;
            }
            base.Init();
            /*Optimization*/
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                InitStarbaseTypes();
                // Until this frame callback runs, every map is null.
                _modelsLoaderController = new OortModelsLoaderController(controller.view.starMapContainer);
                _nearestNebulasMap = new Dictionary<StarMapEntity, Transform>();
                _starMapResourcesMap = new Dictionary<string, StarMapResource>();
                _updateMissionTime = 1f;
                _activeZoomedResources = new Dictionary<StarMapEntity, Transform>();
                _baseTypeToStarMapEntityMap = new Dictionary<BaseType, StarMapEntity>();
                
                // Zoomed prefabs with a BaseAsteroid component list the base types they can
                // display. Example: if two prefabs both list the same type, the earlier one in
                // starMapZoomedResources keeps it and the second triggers a warning.
                foreach (StarMapPrefabResource res in controller.view.starMapZoomedResources)
                {
                    Transform prefab = res.Prefab;
                    if (null != prefab.GetComponent<BaseAsteroid>())
                    {
                        List<BaseType> possibleTypes = prefab.GetComponent<BaseAsteroid>().possibleTypes;
                        foreach (BaseType t in possibleTypes)
                        {
                            if (_baseTypeToStarMapEntityMap.ContainsKey(t))
                            {
                                Debug.LogWarning("BaseType " + t + " already exist for " + _baseTypeToStarMapEntityMap[t]);
                                continue;
                            }
                            _baseTypeToStarMapEntityMap.Add(t, res.type);
                        }
                    }
                }   
                if (OortGUIView.Instance != null)
                {
                    //!hard code
                    OortGUIView.Instance.gridView.GetComponent<OortCloudCellBehaviour>().oortCloudAsteroidsEnumerator = oortCloudAsteroidsEnumerator;
                }
                
                OortView2.UpdateGridEnabled();
                
               
                _starMapPrefabsMap = new Dictionary<StarMapEntity, Transform>();

                // Only nebula, trade-station and base asteroid prefabs are registered here. updateBases and
                // OnOortObjectsUpdated skip or fail for any resource type missing from this map.
                foreach (StarMapPrefabResource res in controller.view.starMapResources)
                {
                    if (res.type == StarMapEntity.BLUE_NEBULA || res.type == StarMapEntity.CYAN_NEBULA ||
                        res.type == StarMapEntity.GREEN_NEBULA || res.type == StarMapEntity.VIOLETE_NEBULA ||
                        res.type == StarMapEntity.TRADE_STATION ||
                        res.type == StarMapEntity.ALIEN_ASTEROID || res.type == StarMapEntity.USER_ASTEROID)
                    {
                        _starMapPrefabsMap.Add(res.type, res.Prefab);
                    }
                }
                // Runs only after _starMapPrefabsMap exists, because new base entries need those
                // prefabs.
                updateBases();
                
                // OnOortObjectsUpdated reads OortCloudConfig, so Oort objects are only built here
                // once all configs are downloaded. Otherwise they wait for the OortService event.
                if (!ConfigController.Instance.IsDownloadedAllConfigs)
                {
                    return;
                }
                OnOortObjectsUpdated();
            } );
        }
        
        /**
        * @description creates OortMap resource, logs prefabs locations
        */
        private Transform CreateStarMapZoomedResource(StarMapEntity entity)
        {
            // Uses the first zoomed entry whose type matches. It wraps a fresh instance in an
            // empty container named after it, on layer 0, with AwakeHeight and scale 1.
            foreach (StarMapPrefabResource res in controller.view.starMapZoomedResources)
            {
                if (res.type != entity)
                {
                    continue;
                }
                Transform prefab = res.Prefab;
                var container = AppFactory.createEmptyGameObject("zoomedPrefabContainer", controller.view.starMapContainer);
                var instanceOfAsteroid = AppFactory.createGameObject(prefab, container.transform).gameObject;
                instanceOfAsteroid.AddComponent<AwakeHeight>();
                container.name = instanceOfAsteroid.name;
                container.setLayerRecursevly(0);
                GameObjectUtils.setScale(instanceOfAsteroid, 1f);
                
                // Nebulae keep their container scale. Other entities start at container scale 0
                // with a sphere collider of radius 1.
                if (OortUtils.isNebula(res.type))
                {
                    GameObjectUtils.setActive(container, false);
                }
                else
                {
                    GameObjectUtils.setScale(container, 0f);
                    GameObjectUtils.setActive(container, false);
                    SphereCollider c = container.AddComponent<SphereCollider>();
                    c.radius = 1f;
                }
                // Add throws if the entity is already cached, so callers go through
                // GetZoomedResourceByType, which checks first.
                _activeZoomedResources.Add(entity, container.transform);
                LogActiveResources();
                // Overrides the deactivation above for the four nebula types and the trade
                // station. Only these show at once, while asteroids stay hidden at scale 0.
                container.SetActive(entity == StarMapEntity.BLUE_NEBULA || entity == StarMapEntity.CYAN_NEBULA ||
                               entity == StarMapEntity.GREEN_NEBULA || entity == StarMapEntity.VIOLETE_NEBULA || entity== StarMapEntity.TRADE_STATION);
                return container.transform;
            }
            LogActiveResources();
            // A null result means no zoomed entry exists for the entity.
            return null;
        }
        
        /**
         * @description destroys active prefab,
         * activeZoomedPrefabsRemove
         */
        private void DestroyStarMapZoomedResource(StarMapEntity type)
        {
            // Does nothing for an entity that has no cached container.
            if (_activeZoomedResources.ContainsKey(type))
            {
                Debug.Log("DestroyStarMapZoomedResource " + type);
                UnityEngine.Object.Destroy(_activeZoomedResources[type].gameObject);
                _activeZoomedResources.Remove(type);
                LogActiveResources();
            }
        }
      
        private void LogActiveResources()
        {
            // Builds one line per cached entity with its container's name.
            StringBuilder sb = new StringBuilder("Logging active resources");
            foreach (KeyValuePair<StarMapEntity, Transform> kvp in _activeZoomedResources)
            {
                sb.Append(String.Format("\n {0} => {1}", kvp.Key.ToString(), kvp.Value.name));
            }
        }
        
        /**
         * @description returns prefabs from activeZoomedResources if found
         * else - searches prefab, creates resource
         */
        private Transform GetZoomedResourceByType(StarMapEntity type)
        {
            // Checking the cache first keeps at most one container per entity.
            if (_activeZoomedResources.ContainsKey(type))
            {
                return _activeZoomedResources[type];
            }
            return CreateStarMapZoomedResource(type);
        }

        private float GetStarMapZoomedResourceScale(StarMapEntity entity)
        {
            // Scale of the first matching zoomed entry, or 1 when none matches.
            foreach (StarMapPrefabResource res in controller.view.starMapZoomedResources)
            {
                if (res.type == entity)
                {
                    return res.scale;
                }
            }
            return 1f;
        }

        private bool GetStarMapZoomedResourcePrefabExists(StarMapEntity entity)
        {
            // True as soon as any zoomed entry has the entity's type.
            foreach (StarMapPrefabResource res in controller.view.starMapZoomedResources)
            {
                if (res.type == entity)
                {
                    return true;
                }
            }
            return false;
        }
        
        public override void Dealloc()
        {                
            // Expects the deferred Init step to have run, since each map and the loader are used
            // directly. Nulling _starMapResourcesMap makes the guarded methods return early
            // afterwards.
            Instance = null;
            base.Dealloc();
            _modelsLoaderController.Dealloc();
            _modelsLoaderController = null;
            _starMapResourcesMap.Clear();
            _starMapResourcesMap = null;
            _starMapPrefabsMap.Clear();
            _starMapPrefabsMap=null;
            _activeZoomedResources.Clear();
            _activeZoomedResources=null;
            _baseTypeToStarMapEntityMap.Clear();
            _baseTypeToStarMapEntityMap=null;
            _nearestNebulasMap.Clear();
            _nearestNebulasMap=null;
            _nearestNebula=null;
            _selectedResource=null;
        }
        
        public void registerNotifications()
        {
            // Every call adds another subscription, so calls must be paired one-to-one with
            // unRegisterNotifications.
            SingleTimer.Instance.OnceASecond += handleSecond;
            OortService.OnOortObjectsUpdated += OnOortObjectsUpdated;
        }

        public void unRegisterNotifications()
        {
            SingleTimer.Instance.OnceASecond -= handleSecond;
            OortService.OnOortObjectsUpdated -= OnOortObjectsUpdated;
        }

        private IEnumerable<StarMapResource> oortCloudAsteroidsEnumerator
        {
            get
            {
                // Yields nothing before the deferred Init step and after Dealloc.
                if (_starMapResourcesMap == null)
                {
                    yield break;
                }
                // The iteration is lazy, so the map must not be changed by updateBases or
                // OnOortObjectsUpdated while a caller is still enumerating.
                foreach (string key in _starMapResourcesMap.Keys)
                {
                    if (_starMapResourcesMap.ContainsKey(key))
                    {
                        StarMapResource oortObject = _starMapResourcesMap[key];
                        // Only asteroid entries whose prefab has a StarObserverBehaviour reporting
                        // visible are yielded.
                        if (oortObject.type == StarMapEntity.ALIEN_ASTEROID || oortObject.type == StarMapEntity.USER_ASTEROID)
                        {
                            StarObserverBehaviour observer = oortObject.prefab.GetComponent<StarObserverBehaviour>();
                            if (null != observer && observer.isVissible)
                            {
                                yield return _starMapResourcesMap[key];
                            }
                        }
                    }
                }

            }
        }
        
        public Transform zoomedPrefabByItem(SectorEntity item)
        {
            // Every branch returns a new instance, so the cached containers and templates are
            // never handed out directly.
            Transform zoomedPrefab = null;
            if (item is NebulaInfo)
            {
                // Indexing throws KeyNotFoundException for a nebula type that was not registered
                // in Init.
                zoomedPrefab = AppFactory.createGameObject(_starMapPrefabsMap[(item as NebulaInfo).starMapType]);
                StarMapUtility.setBillboards(zoomedPrefab);
                StarMapUtility.setMaxParticleSize(zoomedPrefab, 1f);
                return zoomedPrefab;
            }
            if (item.name == "SUN")
            {
                zoomedPrefab = ((GameObject)UnityEngine.Object.Instantiate(CommonResourceContainer.GetSunPrefab())).transform;
                return zoomedPrefab;
            }
            // Custom sectors with their own model take a copy of the model loaded by
            // _modelsLoaderController.
            if (item is CustomSectorEntity && (item as CustomSectorEntity).isCustomModel == true)
            {
                zoomedPrefab = _modelsLoaderController.getModelBy(item as CustomSectorEntity); 
                return AppFactory.createGameObject(zoomedPrefab);
            }
            // All other items map their entity type to a zoomed entity and copy the cached
            // container for it.
            zoomedPrefab = GetZoomedResourceByType(OortUtils.starMapEntityByEntity(item.type));
            return AppFactory.createGameObject(zoomedPrefab);
        }
        
        public void OnBaseSelected(DiplomacyBaseInfo baseInfo)
        {
            // Before the deferred Init step or after Dealloc, selection requests are ignored.
            if (_starMapResourcesMap == null)
            {
                return;
            }
            if (baseInfo == null)
            {
                // A null base clears the selection.
                _selectedResource = null;
                return;
            }
            string key = OortUtils.keyByBase(baseInfo);
            if (!_starMapResourcesMap.ContainsKey(key))
            {
                // A base whose entry is not built yet gets one rebuild; if it is still missing,
                // the selection is left unchanged.
                updateBases();
            }

            if (!_starMapResourcesMap.ContainsKey(key))
            {
                return;
            }
            // Reselecting the same resource only gives a pending start sector its chance to zoom.
            if (_selectedResource == _starMapResourcesMap[key])
            {
                //Sector not changed
                tryToSelectStartSector(baseInfo);
                return;
            }
            _selectedResource = _starMapResourcesMap[key];
            
            
            //Select start sector after knowing which resource is going to show
            //And if we want to show some start sector
            if (tryToSelectStartSector(baseInfo))
            {
                return;
            }
            
            //Normal case
            _selectedResource.zoomedType = _selectedResource.type == StarMapEntity.USER_ASTEROID ? StarMapUtility.starMapEntityByBaseType(baseInfo.Type, _baseTypeToStarMapEntityMap) : _selectedResource.type;
            _selectedResource.zoomedStarbaseType = StarMapUtility.starMapEntityByStarbase(baseInfo.starBase, baseInfo.Type == BaseType.ALIEN);
            _selectedResource.zoomedStarbaseDamagedCannons = StarMapUtility.getStarbaseDamagedCannons(baseInfo.starBase);
            // Stores the base's shown location as the zoomed location and moves the zoomed prefab
            // if one exists.
            positionCurrentZoomedResource(baseInfo.ShownLocationInfo);
        }

        /**
         * SelectStartSector is sector that first time will be zoomed and selected.
         * After that, it has no meaning, unless live radar report received for it.
         * Radar fire events should use StarMapController.positionCurrentZoomedResource(new_entity).
         * @param baseInfo
         */
        private bool tryToSelectStartSector(DiplomacyBaseInfo baseInfo)
        {
            // Acts only while the model's isNeedToZoom flag is set. The flag is cleared at the
            // end, so later selections take the normal path.
            if (!controller.model.startSelectedBaseInfo.isNeedToZoom)
                return false;
            // Called only after _selectedResource has been set from the map, so it is non-null
            // here.
            _selectedResource.zoomedType =
                OortUtils.starMapEntityByEntity(controller.model.startSelectedBaseInfo.sectorType);
            // For a (non-alien) player's base sector the model comes from the base type. Otherwise the
            // start sector's entity type from the line above is kept.
            _selectedResource.zoomedType = baseInfo.relationship.playerType == PlayerType.USER &&
                                           OortUtils.isTypeInCategory(
                                               controller.model.startSelectedBaseInfo.sectorType,
                                               OortEntityCategory.BASE)
                ? StarMapUtility.starMapEntityByBaseType(baseInfo.Type, _baseTypeToStarMapEntityMap)
                : _selectedResource.zoomedType;
            // The start sector shows no starbase and no damaged cannons.
            _selectedResource.zoomedStarbaseType = StarMapEntity.UNKNOWN;
            _selectedResource.zoomedStarbaseDamagedCannons = new HashSet<int>();
            // Hides the small-map prefab; zoomedType was set above and is not changed by this
            // call.
            setCurrentResourcesType(_selectedResource.zoomedType);
            //Hard code
            controller.model.startSelectedBaseInfo.isNeedToZoom = false;
            return true;
        }
        
        public void updateBases()
        {
            // Before the deferred Init step or after Dealloc there is nothing to reconcile.
            if (_starMapResourcesMap == null)
            {
                return;
            }
            StarMapResource resource = null;
            string key;

            // Every asteroid key starts as a removal candidate, and each base still reported takes
            // its key back out. Nebula and trade-station entries are left to OnOortObjectsUpdated.
            HashSet<string> keysToRemove = new HashSet<string>();
            foreach (string k in _starMapResourcesMap.Keys)
            {
                if(_starMapResourcesMap[k].type != StarMapEntity.ALIEN_ASTEROID && _starMapResourcesMap[k].type != StarMapEntity.USER_ASTEROID)
                {
                    continue;
                }
                keysToRemove.Add(k);
            }
            List<DiplomacyRelationInfo> relationships = controller.GetUserRelationshipsByFilter(FilterOortBasesFlags.All);
            foreach (DiplomacyRelationInfo rel in relationships)
            {
                    
                foreach (DiplomacyBaseInfo baseInfo in rel.diplomacyBases)
                {
                        
                    // Another player's base with a disabled starbase is skipped, so its existing
                    // entry stays a candidate and is destroyed below. Own bases are never skipped
                    // this way.
                    if (rel.relationship != DiplomacyRelationship.OWN && baseInfo.starBase != null && !baseInfo.starBase.enabled)
                        continue;
                    key = OortUtils.keyByBase(baseInfo, rel.userName);
                    if (keysToRemove.Contains(key))
                    {
                        keysToRemove.Remove(key);
                    }
                    if (_starMapResourcesMap.ContainsKey(key))
                    {
                        // Existing entries keep their prefab and only refresh radius, location and
                        // observer data.
                        resource = _starMapResourcesMap[key];
                            
                        
                        resource.radius = BaseService<OortService>.instance.oortRadiusByBase(baseInfo);
                        resource.locationInfo = baseInfo.ShownLocationInfo;
                        //!optimization -test
                        resource.location = GeometryUtils.getSphereLocation(resource.locationInfo,resource.radius);
                        updateObserverData(resource, baseInfo);
                        continue;
                    }
                    resource = new StarMapResource();
                    resource.type = OortUtils.starMapEntityByRelationship(baseInfo.relationship.relationship);
                    // A relationship type with no registered prefab gets no entry; a later call
                    // tries again.
                    if (!_starMapPrefabsMap.ContainsKey(resource.type))
                    {
                        continue;
                    }
                    resource.zoomedType = StarMapUtility.starMapEntityByBaseType(baseInfo.Type, _baseTypeToStarMapEntityMap);
                    resource.zoomedStarbaseType = StarMapUtility.starMapEntityByStarbase(baseInfo.starBase, baseInfo.Type == BaseType.ALIEN);
                    resource.zoomedStarbaseDamagedCannons = StarMapUtility.getStarbaseDamagedCannons(baseInfo.starBase);
                    resource.prefab = AppFactory.createGameObject(_starMapPrefabsMap[resource.type],controller.view.starMapContainer);
                    updateObserverData(resource, baseInfo);
                    resource.prefab.localEulerAngles = Vector3.zero;
                    // New asteroid prefabs sit under the star map container at scale 0.1 with zero
                    // rotation.
                    GameObjectUtils.setScale(resource.prefab, 0.1f);
                    resource.radius = BaseService<OortService>.instance.oortRadiusByBase(baseInfo);
                    resource.locationInfo = baseInfo.ShownLocationInfo;
                    resource.location = GeometryUtils.getSphereLocation(baseInfo.ShownLocationInfo.longitude, baseInfo.ShownLocationInfo.latitude, resource.radius);
                    _starMapResourcesMap.Add(key, resource);
                }   
            }
            foreach (string k in keysToRemove)
            {
                // The selection is cleared before destruction, so _selectedResource never points
                // at a destroyed prefab.
                if (_selectedResource == _starMapResourcesMap[k])
                {
                    OnBaseSelected(null);
                }
                UnityEngine.Object.Destroy(_starMapResourcesMap[k].prefab.gameObject);
                _starMapResourcesMap.Remove(k);
            }
                
        }

        /**
         * Ins some cases we are trying to focus on base, that was not yet created in SGSResources -> createSectorFromBase
         * We need to update it then
         * @param _baseInfo
         * @return
         */
        public bool CanShowBase(DiplomacyBaseInfo _baseInfo)
        {
            // Has no null guard on the map, so it requires the deferred Init step to have run. A
            // missing key triggers one rebuild, and the result says whether the key exists
            // afterwards.
            string key = OortUtils.keyByBase(_baseInfo);
            if (!_starMapResourcesMap.ContainsKey(key))
            {
                updateBases();
                return _starMapResourcesMap.ContainsKey(key);
            }
            return true;
        }

        /**
        * @usage on update bases -> fireDataChanges -> MapZoomArea observes changes -> this.setCurrentResourcesType -> positionCurrentZoomedResource 
        */
       public void setCurrentResourcesType(RadarSectorInfo sector)
       {
           // With nothing selected, the zoomed camera's local Z is reset to 0.
           if (_selectedResource == null)
           {
               controller.view.zoomedPrefabsCamera.setLocalZPosition(0f);
               return;
           }
           GameObjectUtils.setActive(_selectedResource.prefab, false);
           // Dropping zoomedPrefab means positionCurrentZoomedResource only records locations
           // until a new zoomed prefab is set.
           _selectedResource.zoomedPrefab = null;
           // customSector is set only when the selected item is a CustomSectorEntity, and null
           // otherwise.
           _selectedResource.customSector = sector.selectedItem is CustomSectorEntity ? sector.selectedItem as CustomSectorEntity : null;
           // Type, starbase type and damaged cannons are all derived from the sector's selected
           // item.
           _selectedResource.zoomedType = StarMapUtility.starMapEntityBySectorEntity(sector.selectedItem, _baseTypeToStarMapEntityMap);
           _selectedResource.zoomedStarbaseType = StarMapUtility.starMapEntityByStarbaseSectorEntity(sector.selectedItem);
           _selectedResource.zoomedStarbaseDamagedCannons = StarMapUtility.getStarbaseDamagedCannonsBySectorEntity(sector.selectedItem);
                     
        }
        
        /**
         * @usage MapZoom can fire resource change when it learns new type after radar report
         */
        public void setCurrentResourcesType(StarMapEntity type)
        {
            // Only hides the small-map prefab; callers set zoomedType themselves, as
            // tryToSelectStartSector does.
            if (_selectedResource == null)
            {
                controller.view.zoomedPrefabsCamera.setLocalZPosition(0f);
                return;
            }
            GameObjectUtils.setActive(_selectedResource.prefab, false);  
        }
        
        public void positionCurrentZoomedResource(BaseLocationInfo location)
        {
            if(_selectedResource == null)
            {
                return;
            }
            // The location is stored on the model and on the resource even without a zoomed
            // prefab, so it is still available once one is assigned.
            controller.model.zoomedLocationInfo = location;
            _selectedResource.zoomedLocationInfo = location;
            if(null == _selectedResource.zoomedPrefab)
            {
                return;
            }
            // Places the zoomed prefab on a sphere whose radius is the selected resource's radius.
            _selectedResource.zoomedPrefab.transform.localPosition = GeometryUtils.getSphereLocation(location.longitude, location.latitude, _selectedResource.radius);
        }

        private void updateObserverData(StarMapResource resource, DiplomacyBaseInfo baseInfo)
        {
            // Prefabs without a StarObserverBehaviour get no observer update.
            StarObserverBehaviour observerBehaviour = resource.prefab.GetComponent<StarObserverBehaviour>();
            if (null == observerBehaviour)
            {
                return;
            }
            observerBehaviour.model = controller.model;
            // Passes the base info under the observer's own key after giving it the controller's
            // model.
            observerBehaviour.DataChanged(observerBehaviour.Key, baseInfo);
        }
        
        private bool IsStarbase(StarMapEntity entity)
        {
            // Depends on StarbaseTypes, which stays null until InitStarbaseTypes runs.
            return StarbaseTypes.Contains(entity);
        }

        private static void InitStarbaseTypes()
        {
            StarbaseTypes = new List<StarMapEntity>();
            // Levels 1 to 6, each with a non-alien and an alien variant, give 12 entries.
            for (int i = 1; i <= 6; i++)
            {
                StarbaseTypes.Add(StarMapUtility.StarMapEntityByStarbase(i, false));
                StarbaseTypes.Add(StarMapUtility.StarMapEntityByStarbase(i, true));
            }
        }
        
        private void disableStarBase(StarMapEntity type)
        {
            // Destroys only the cached zoomed container for the entity.
            DestroyStarMapZoomedResource(type);
        }
        
        private void OnOortObjectsUpdated()
        {
            // Same reconcile pattern as updateBases, applied to trade stations and nebulae.
            if (_starMapResourcesMap == null)
            {
                return;
            }

            StarMapResource resource;
            string key;
            HashSet<string> keysToRemove = new HashSet<string>();
            // Nebula and trade-station keys start as removal candidates; asteroid entries are left
            // to updateBases.
            foreach (string k in _starMapResourcesMap.Keys)
            {
                if(_starMapResourcesMap[k].type != StarMapEntity.TRADE_STATION && !OortUtils.isNebula(_starMapResourcesMap[k].type))
                {
                    continue;
                }
                keysToRemove.Add(k);
            }
            
            OortCloudConfig cfg = ConfigController.Instance.getConfig<OortCloudConfig>();
            foreach (DynamicSectorEntity sector in BaseService<OortService>.instance.oortObjects.Values)
            {
                 
                key = OortUtils.keyBySectorEntity(sector);
                if (keysToRemove.Contains(key))
                {
                    keysToRemove.Remove(key);
                }
                if (!_starMapResourcesMap.ContainsKey(key))
                {
                    resource = new StarMapResource();
                    resource.type = sector.starMapType;
                    resource.zoomedType = resource.type;
                    // Indexing throws for a starMapType missing from _starMapPrefabsMap.
                    resource.prefab = AppFactory.createGameObject(_starMapPrefabsMap[resource.type],controller.view.starMapContainer);
                    resource.prefab.localEulerAngles = Vector3.zero;
                    resource.radius = OortUtils.getNotNubesRadius;
                    GameObjectUtils.setActive(resource.prefab, true);
                    _starMapResourcesMap.Add(key, resource);
                    resource.prefab.localScale = Vector3.one;
					
                    // Any sector that is not a NebulaInfo takes the trade-station branch.
                    if (sector is NebulaInfo)
                    {
                        StarMapUtility.handleNebula(resource, sector as NebulaInfo, cfg);
                    }
                    else
                    {
                        DiplomacyBaseInfo baseInfo = StarMapUtility.handleTradeStation(resource, sector as TradeStationInfo, cfg);
                        // Trade stations then sit on a sphere of radius 15 instead of
                        // getNotNubesRadius.
                        resource.radius = 15f;
                    }
                }
                // New and existing entries alike get their location refreshed from the sector.
                resource = _starMapResourcesMap[key];
                resource.locationInfo = sector.location;
                //!optimization
                resource.location = GeometryUtils.getSphereLocation(sector.location.longitude,sector.location.latitude,resource.radius);
            }

            // Keys still left are sectors OortService no longer reports; their prefabs are
            // destroyed and the entries removed.
            foreach (string k in keysToRemove)
            {
                UnityEngine.Object.Destroy(_starMapResourcesMap[k].prefab.gameObject);
                _starMapResourcesMap.Remove(k);
            }
        }
        
        private void handleSecond()
        {
            // Nothing is done until a current player exists.
            if (PlayerModel.CurrPlayer == null)
            {
                return;
            }
            Transform nearestNebula = null;
            foreach(DynamicSectorEntity o in BaseService<OortService>.instance.oortObjects.Values)
            {
                if (!(o is NebulaInfo))
                {
                    continue;
                }

            }

            // A previously stored nebula that differs from the new value is deactivated before
            // being replaced.
            if (_nearestNebula != nearestNebula && null != _nearestNebula)
            {
                _nearestNebula.setActive(false);
            }
            _nearestNebula = nearestNebula;  
        }
        
        private Transform getNearestNebula(NebulaInfo nebula)
        {
            // Built once per nebula type and reused afterwards.
            if (_nearestNebulasMap.ContainsKey(nebula.starMapType))
            {
                return _nearestNebulasMap[nebula.starMapType];
            }
            // Indexing throws for a nebula type missing from _starMapPrefabsMap.
            Transform t = AppFactory.createGameObject(_starMapPrefabsMap[nebula.starMapType], controller.view.nebulasContainer);
            t.localEulerAngles = Vector3.zero;
            t.localPosition = Vector3.zero;
            // The copy is placed at the container's origin on layer 12, without its particle
            // system and without the AdditiveNebula_1 child.
            t.gameObject.setLayerRecursevly(12);
            if (null != t.particleSystem)
            {
                UnityEngine.Object.Destroy(t.particleSystem);
            }
            Transform subChild = t.childByName("AdditiveNebula_1");
            if (null != subChild)
            {
                UnityEngine.Object.Destroy(subChild.gameObject);
            }
            _nearestNebulasMap.Add(nebula.starMapType, t);
            // Stored inactive; callers decide when to show it.
            t.setActive(false);
            return t;
        }
        
        /**
         * Gets the simplest resource "as is"
         * For screenshoting purposes
         */
        private Transform GetZoomedResourcePrefab(StarMapEntity entity)
        {
            // Returns the raw prefab of the first matching zoomed entry without instantiating it,
            // or null if there is none.
            foreach (StarMapPrefabResource res in controller.view.starMapZoomedResources)
            {
                if (res.type != entity)
                {
                    continue;
                }
                return res.Prefab;
            }
            return null;
        }
    }
}
