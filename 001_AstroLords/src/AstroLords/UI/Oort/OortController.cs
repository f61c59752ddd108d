/*
 * Runs the Oort cloud scene. It places a sun view, restores the saved base filter and creates four
 * sub-controllers (UI, radar, star map, navigation), which it keeps and exposes through
 * properties. The shared state is the model's relationshipMap, keyed by user name. Own bases from
 * the player and bases service, relations from the diplomacy service and base lists from the Oort
 * service are merged into it, and entries that diplomacy no longer backs are pruned. After each
 * change, updateBases recounts own bases, refreshes radar and star map and picks a current base,
 * which OnBaseSelected passes to every sub-controller. registerNotifications and
 * unRegisterNotifications call into the sub-controllers, so they depend on Init having created
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Base.Logic;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Base;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using Astrolords.Datatypes;
using Astrolords.DataTypes.Requests;
using AstroLords.Dispatchers;
using AstroLords.Gameplay;
using Assets.Scripts.Clean.Configuration;
using AstroLords.OortCloud;
using AstroLords.Domain.Commands;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;

namespace AstroLords.UI.Oort
{
    public class OortController : BaseTypeSceneController<OortModel,OortView>,IPopUpHandler,IPopUpStartHandler
    {

        /// <summary>
        /// Set in Init and reset to null in OnDisable, so it is null whenever this controller is
        /// disabled.
        /// </summary>
        public static OortController Instance { get; private set; }

        private RadarController _radarController;
        private StarMapController _starMapController;
        private StarMapNavigationController _navigationController;
        OortUiController _uiController;

        public AstroLords.OortCloud.OortEntityView SunView { get; private set; }
        /// <summary>
        /// Parent for the sun instantiated in Init; the sun is placed at this transform's local
        /// origin with unit scale.
        /// </summary>
        public Transform _sunParent;

        PlayerModel _observedPlayer;


        protected override void Init()
        {
            Instance = this;

            base.Init();
            // Instantiates the sun prefab and keeps only its OortEntityView component. It is then
            // reparented and reset so that it sits exactly at _sunParent.
            SunView = (Instantiate(global::Assets.Scripts.Base.CommonResourceContainer.GetSunPrefab()) as GameObject).GetComponent<AstroLords.OortCloud.OortEntityView>();
            SunView.transform.parent = _sunParent;
            SunView.transform.localScale = Vector3.one;
            SunView.transform.localPosition = Vector3.zero;
            // Installs the Oort UI strategy globally. OnBaseSelected later fetches it back with
            // getTypizedUIStrategy, and registerNotifications subscribes to its static events.
            AppGlobalVariables.setUIStrategy = new OortUIStrategy();
            loadFilters();

            // Only the star map controller gets an explicit Init call after creation.
            _uiController = InitInternalController<OortUiController>();
            _radarController = InitInternalController<RadarController>();
            _starMapController = InitInternalController<StarMapController>();
            _starMapController.Init();
            _navigationController = InitInternalController<StarMapNavigationController>();
        }

        protected override void Start()
        {
            base.Start ();

            // Monitoring started here is stopped in unRegisterNotifications and restarted by
            // OnClearAccount.
            OortService.instance.startMonitoring();
            // The own entry must be in the map before updateDiplomacy, which skips OWN entries
            // when pruning, and before updateBases, which counts own bases from that entry.
            updateOwnBasesMap();
            updateDiplomacy();
            updateBases();

            // When the generals sync answers, OnGetLords rebuilds the own entry so that it holds
            // the refreshed lords.
            SyncCommand.SendUpdateGenerals(delegate(CommandData response, CommandData request) { OnGetLords(); });
            _model.isOwnNube = ScienceService.instance.isOwnNube;
            // updateDiplomacy has already requested Oort data, so with this flag set the data is
            // requested a second time.
            if (OortService.instance.isMyOorRadiusIsNube)
                getOortData();
        }

        public void OnStart(object[] args)
        {
            ExplorationMissionInfo explorationMissionInfo = args[0] as ExplorationMissionInfo;
            // An exploration that reports NOTHING with no pilots left is treated as an alien
            // asteroid. For example, remainingPilots 0 with NOTHING gives ALIEN_ASTEROID, while
            // remainingPilots 2 with NOTHING stays NOTHING.
            OortEntityType entityType = (explorationMissionInfo.result.remainingPilots < 1 && explorationMissionInfo.result.type == OortEntityType.NOTHING) ? OortEntityType.ALIEN_ASTEROID : explorationMissionInfo.result.type;
            _model.startSelectedBaseInfo = new StartSelectedBaseInfo(explorationMissionInfo.source, true, explorationMissionInfo.destination.id, entityType, true);
            // Before Init, or after OnDisable, only the start info is stored; the selection
            // happens on a later updateBases.
            if(null==_uiController) return;
            // updateBases may pick the base in startSelectedBaseInfo.baseInfo and clear it. Zoom
            // is flagged only afterwards, and then the radar tries to select the start sector.
            updateBases();
            _model.startSelectedBaseInfo.isNeedToZoom = true;
            _radarController.tryToSelectStartSector();
        }

        public override void OnDisable()
        {
            // Clears the static Instance and drops the sub-controller references that were set up
            // in Init.
            Instance = null;
            base.OnDisable();
            _uiController = null;
            _radarController = null;
            _starMapController = null;
        }

        protected override void OnConfigLoad()
        {
            _model.configMaxSpeed = ConfigController.Instance.getConfig<AstroLords.Domain.OortCloudConfig>().initialAsteroidSpeed;
            _model.configOortUpdateTimeInSeconds = ConfigController.Instance.getConfig<AstroLords.Domain.OortCloudConfig>().oortUpdateTimeInSeconds;
            _model.lastUpdatingTime = _model.configOortUpdateTimeInSeconds;
            base.OnConfigLoad();
        }

        protected override void registerNotifications()
        {
            // Each static subscription made here has a matching removal in
            // unRegisterNotifications.
            base.registerNotifications();
            ProfileService.OnProfileChangeName += OnProfileChangeName;
            OortUIStrategy.OnBaseSelected += OnBaseSelected;
            OortUIStrategy.OnCloseOort += OnCloseOort;
            _observedPlayer = PlayerModel.CurrPlayer;
            ScienceService.OnScienceStorageUpdated += updateIsNubeBases;
            BaseModel.OnLoadBases += OnLoadBases;          
            DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
                     
            DebugPanel.OnClearAccount += OnClearAccount;

            // These calls need the sub-controllers that Init creates.
            _radarController.registerNotifications();
            _starMapController.registerNotifications();
            _navigationController.registerNotifications();
        }

        protected override void unRegisterNotifications()
        {
            base.unRegisterNotifications();
            // Stops the monitoring started in Start, but only while AppFacade still holds an
            // OortService.
            if (AppFacade.IsExistService<OortService>())
                OortService.instance.stopMonitoring();
            ProfileService.OnProfileChangeName -= OnProfileChangeName;
            OortUIStrategy.OnBaseSelected -= OnBaseSelected;
            OortUIStrategy.OnCloseOort -= OnCloseOort;
            _observedPlayer = null;
            ScienceService.OnScienceStorageUpdated -= updateIsNubeBases;
            BaseModel.OnLoadBases -= OnLoadBases;
            DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
            DebugPanel.OnClearAccount -= OnClearAccount;

            _radarController.unRegisterNotifications();
            _starMapController.unRegisterNotifications();
            _navigationController.unRegisterNotifications();
        }

        public OortUiController uiController
        {
            get
            {
                return _uiController;
            }
        }

        public StarMapController starMapController
        {
            get
            {
                return _starMapController;
            }
        }

        public RadarController radarController
        {
            get
            {
                return _radarController;
            }
        }

        public StarMapNavigationController navigationController
        {
            get
            {
                return _navigationController;
            }
        }

        public void updateBases()
        {
            // Missions are force-updated only when the own base count has dropped. For example, a
            // stored count of 3 against a current map count of 2 triggers forceUpdateMissions, and
            // then 2 is stored.
            if(allMyBasesCount < _model.allMyBasesCount)
                PlayerModel.CurrPlayer.Missions.forceUpdateMissions();
            _model.allMyBasesCount = allMyBasesCount;
            _starMapController.updateBases();
            _radarController.updateBases();
            // Chooses the candidate base. A pending start base wins, used directly if it is a
            // DiplomacyBaseInfo, otherwise looked up among own bases by id. If there is none, the
            // current base is kept.
            DiplomacyBaseInfo diplomacyBase = model.currentBase;
            if(model.startSelectedBaseInfo.baseInfo != null)
            {
                diplomacyBase = model.startSelectedBaseInfo.baseInfo as DiplomacyBaseInfo ?? getBaseByUserAndId(PlayerModel.CurrPlayer.Name, model.startSelectedBaseInfo.baseInfo.id);
                if(diplomacyBase != null)
                {
                    // Clearing currentBase makes the check below call OnBaseSelected instead of
                    // only signalling a change. Clearing baseInfo makes the start selection happen
                    // once.
                    model.currentBase = null;
                    model.startSelectedBaseInfo.baseInfo = null;
                }
            }
            // A base that has left the map is dropped, and the first base under the All filter
            // replaces it. That can be null when the map holds no bases.
            diplomacyBase = isExistBase(diplomacyBase) ? diplomacyBase : null;
            diplomacyBase = diplomacyBase == null ? getFirstBase(FilterOortBasesFlags.All) : diplomacyBase;
            // If the same valid base is still current, only currentBaseProperty listeners are
            // notified. Otherwise the full selection runs, including with null.
            if(model.currentBase == diplomacyBase && diplomacyBase != null)
                model.currentBaseProperty.dataChanged();
            else
                OnBaseSelected(diplomacyBase as BaseInfo);                             
        }

        public List<DiplomacyRelationInfo> GetUserRelationshipsByFilter(FilterOortBasesFlags filterFlag)
        {
            // Builds a new list of relations whose relationship passes OortUtils.isFilterFlag, in
            // the map's enumeration order.
            List<DiplomacyRelationInfo> data = new List<DiplomacyRelationInfo>();
            foreach (DiplomacyRelationInfo relationInfo in model.relationshipMap.Values)
            {
                if (!OortUtils.isFilterFlag(filterFlag, relationInfo.relationship))
                    continue;
                data.Add(relationInfo);
            }
            return data;
        }

        public DiplomacyBaseInfo getFirstBase(FilterOortBasesFlags filterFlag)
        {
            if(AppUtils.isExistCurrentUser && model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
            {
                // The base shown in the base view takes priority when the current user has an
                // entry in the map.
                DiplomacyBaseInfo secondBaseInfo = model.relationshipMap[PlayerModel.CurrPlayer.Name].baseById(BaseView2.ShownBase.Id);

                if(secondBaseInfo != null)
                    return secondBaseInfo;
            }
            // Otherwise it returns the first base of the first relation that passes the filter,
            // moving past relations with no bases. It returns null if none qualify.
            foreach (DiplomacyRelationInfo relationInfo in model.relationshipMap.Values)
            {
                if (!OortUtils.isFilterFlag(filterFlag, relationInfo.relationship))
                    continue;
                var enumerator = relationInfo.diplomacyBases.GetEnumerator();
                enumerator.Reset();
                if (enumerator.MoveNext())
                    return enumerator.Current;
            }
            return null;
        }

        public DiplomacyBaseInfo getBaseByUserAndId(string userName, long baseId)
        {
            // Returns null for an unknown user; the lookup is by exact key.
            if (!model.relationshipMap.ContainsKey(userName))
                return null;
            return model.relationshipMap[userName].baseById(baseId);
        }

        public DiplomacyRelationInfo getRelationshipByUser(string userName)
        {
            // Never returns null. An unknown user gets a NEUTRAL entry, which is added to the map
            // and a warning is logged. The key is the name as passed while userName is
            // upper-cased, so "bob" is stored under "bob" with userName "BOB".
            if(model.relationshipMap.ContainsKey(userName))
                return model.relationshipMap[userName];
            DiplomacyRelationInfo relationInfo = new DiplomacyRelationInfo(userName);
            relationInfo.userName = userName.ToUpper();
            relationInfo.relationship = DiplomacyRelationship.NEUTRAL;
            model.AddRelationship(userName, relationInfo);
            Debug.LogWarning(string.Format("not found base for user {0}", userName));
            return relationInfo;
        }

        public IEnumerable<DiplomacyBaseInfo> allMyBases
        {
            get
            {
                // Without a current user or an own entry this is an empty list; otherwise it is
                // the own entry's diplomacyBases.
                if (!AppUtils.isExistCurrentUser || !model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
                    return new List<DiplomacyBaseInfo>();
                return model.relationshipMap[PlayerModel.CurrPlayer.Name].diplomacyBases;
            }
        }

        public int allMyBasesCount
        {
            get
            {
                // Counts the own entry's bases collection, and gives 0 when there is no user or no
                // own entry. updateBases compares this number against the model's stored count.
                if (!AppUtils.isExistCurrentUser || !model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
                    return 0;
                return model.relationshipMap[PlayerModel.CurrPlayer.Name].bases.Count;
            }
        }

        public DiplomacyBaseInfo myBaseById(long id)
        {
            // Does not check that the entry exists; it relies on updateOwnBasesMap having added
            // the current player's entry.
            return model.relationshipMap[PlayerModel.CurrPlayer.Name].baseById(id);
        }

        public bool isExistBase(DiplomacyBaseInfo baseInfo)
        {
            // The base is looked up under its own relationship's userName. A null base gives
            // false.
            if (baseInfo == null || !model.relationshipMap.ContainsKey(baseInfo.relationship.userName))
                return false;
            return model.relationshipMap[baseInfo.relationship.userName].isExistBase(baseInfo.id);
        }

        public DiplomacyBaseInfo getAlienBase(CommandData data)
        {
            // The relation for an alien base is keyed by the base's name, created as ALIEN if
            // missing and always set to AI. The base is built only when its id is absent, so
            // repeated calls return the same base.
            int baseId = data.GetInt("baseId");
            string baseName = data.GetString("name");
            DiplomacyRelationInfo relationInfo = relationshipByName(baseName, PlayerType.ALIEN);
            relationInfo.relationship = DiplomacyRelationship.AI;
            if (!relationInfo.isExistBase(baseId))
            {
                WarBaseInfo baseInfo = new WarBaseInfo(baseId);
                baseInfo.Type = BasesConfig.BaseType.ALIEN;
                baseInfo.name = data.GetString("name");
                baseInfo.index = 0;
                // The location is parsed from the nested "location" command data.
                baseInfo.SetLocation(new BaseLocationInfo(data.GetCommandData("location")));
                relationInfo.ApplyBase(baseInfo);
            }
            return relationInfo.baseById(baseId);
        }

        /// <summary>
        /// server removes alien ai base from players lords list after it has been conquered. Remove also from relationshipMap only if there are no more diplomacy state with alien .
        /// </summary>
        public void removeAlienBase(AlienAsteroidInfo asteroid)
        {
            if (!_model.relationshipMap.ContainsKey(asteroid.baseInfo.relationship.userName)
                || DiplomacyService.instance.isExistRelation(asteroid.baseInfo.relationship.userName))
            {
                return; 
            }
            _model.RemoveRelationship(asteroid.baseInfo.relationship.userName);           
        }

        public void saveFilterFlag()
        {
            // Stored as an int under the same key that loadFilters reads back.
            PlayerPrefs.SetInt("FilterOortGridKey", (int)_model.filterFlag);
        }

        DiplomacyRelationInfo relationshipByName(string name, PlayerType playerType)
        {
            // Get-or-create lookup. It returns null only when the model or its map is missing. A
            // new entry is keyed by the name as given, with userName upper-cased.
            if(_model == null || _model.relationshipMap == null)
                return null;
            string userName = name;
            if (!_model.relationshipMap.ContainsKey(userName))
            {
                DiplomacyRelationInfo relationInfo = new DiplomacyRelationInfo(userName);
                relationInfo.userName = userName.ToUpper();
                relationInfo.playerType = playerType;
                relationInfo.name = name;
                _model.AddRelationship(userName, relationInfo);
            }
            return _model.relationshipMap[userName];
        }

        void getOortData()
        {
            // The request is asynchronous; OnOortDataUpdated handles the response when it arrives.
            OortService.instance.OortGetData().AddResponder(OnOortDataUpdated);
        }

        public List<DiplomacyBaseInfo> getAllBasesWithMySpiesFromBase(DiplomacyBaseInfo baseInfo)
        {
            // Gives null for a null base or for a base that is not your own; only your own bases
            // are sent to the diplomacy service.
            if (baseInfo == null)
                return null;
            return baseInfo.IsOwn ? DiplomacyService.instance.getAllBasesWithMySpiesFromBase(baseInfo) : null;
        }

        public void OnBaseSelected(BaseInfo baseInfo)
        {
            // A plain BaseInfo that is not a DiplomacyBaseInfo is resolved among your own bases by
            // id. The is-check is false for null, so null leaves currentBase null.
            model.currentBase = baseInfo as DiplomacyBaseInfo;
            if(model.currentBase == null && baseInfo is BaseInfo)
                model.currentBase = myBaseById(baseInfo.id);

            OortUIStrategy uiStrategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
            if (uiStrategy != null)
            {
                uiStrategy.selectBaseOnAsteroidsPanel(model.currentBase);
            }
            
            model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);
            // Only bases with an OWN relationship become the selected base in BaseModel.
            if (model.currentBase != null && model.currentBase.relationship.relationship == DiplomacyRelationship.OWN)
                BaseModel.SelectBase(model.currentBase.id);

            // Radar and star map get the resolved base, which may be null, and the navigation
            // distance state is recalculated.
            _radarController.OnBaseSelected(model.currentBase);
            _starMapController.OnBaseSelected(model.currentBase);
            _navigationController.calculateOortDistanceState(true);

            // For your own base with a disabled starbase, the enable prompt waits for popups to be
            // ready and then one more second.
            if(baseInfo != null && baseInfo.IsOwn && !PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id).Starbase.Enabled)
            {
                GameController.Instance.WaitForPopupsInitedAndCall(() =>
                    MonoBehaviourInstance.ExecuteAfterDelay(1, () =>
                        BaseView2.ShowEnableStarbaseIfDisabled(baseInfo.id)));
            }

            else if (baseInfo != null && !baseInfo.IsOwn && model.currentBase != null && model.currentBase.starBase != null && !model.currentBase.starBase.enabled)
            {
                // For someone else's base whose starbase is known and disabled, an alert is shown
                // once popups are ready.
                GameController.Instance.WaitForPopupsInitedAndCall(() =>
                    PopUpController.Instance.showAlertWithMessageKey("ALLY_STARBASE_IS_ENABLE"));
            }
        }

        public void OnBaseSelectedFromEspionage(DiplomacyBaseInfo baseInfo)
        {
            // Null bases and bases of EMPTY type are ignored.
            if(baseInfo == null)   
                return;
            if(baseInfo.Type == BasesConfig.BaseType.EMPTY)
                return;
            OnBaseSelected(baseInfo);
            // If a view exists for the base, it is selected and the camera state is kept.
            // Otherwise the camera stays at Oort distance, and after 1.5 seconds the base location
            // is highlighted and rotated to.
            var view = AstroLords.OortCloud.OortView2.Instance.GetView(baseInfo, baseInfo.relationship.getUserName);
            if(view != null)
            {
                OortView2.Instance.SetSelectedObject(view, OortView2.Instance.CameraState);
            }
            else
            {
                OortView2.Instance.SetSelectedObject(OortView2.Instance.SelectedObject, OortCameraController.DistanceState.Oort);
                MonoBehaviourInstance.ExecuteAfterDelay(1.5f, () => {
                        OortHighlightManager.Instance.HighlightedPos = baseInfo.Location;
                    OortView2.Instance.RotateToLocation(baseInfo.Location);
                }
                );
            }
        }

        void updateOwnBasesMap()
        {
            // Rebuilds the own entry, creating it as USER if missing. userName is reset to the
            // player name unchanged, replacing the upper-cased value relationshipByName gives new
            // entries.
            if (!AppUtils.isExistCurrentUser)
                return;

            DiplomacyRelationInfo relationInfo = relationshipByName(PlayerModel.CurrPlayer.Name, PlayerType.USER);
            if (relationInfo == null)
                return ;
            relationInfo.userName = PlayerModel.CurrPlayer.Name;
            relationInfo.relationship = DiplomacyRelationship.OWN;
            // The lord list is replaced by a fresh copy of OwnLordsArray, so lords from earlier
            // calls do not pile up.
            relationInfo.lords = new List<LordInfo>();
            foreach (var  lord in PlayerModel.CurrPlayer.OwnLordsArray)
            {
                relationInfo.lords.Add(lord);
            }
            relationInfo.ApplyBases(BasesService.instance.Bases);
        }

        void updateDiplomacy()
        {
            if (OortService.instance == null)
            {
                return;
            }
                
            bool isMyOorRadiusBecameNube = OortService.instance.isMyOorRadiusIsNube;
            
            // Collects removal candidates. OWN and TRADE_STATION entries are always kept, NEUTRAL
            // ones are kept while the Oort radius flag is set, and AI ones are kept when diplomacy
            // has no relation with them.
            HashSet<string> removeKeys = new HashSet<string>();
            foreach (DiplomacyRelationInfo relationInfo in _model.relationshipMap.Values)
            {
                if(relationInfo.relationship == DiplomacyRelationship.OWN || relationInfo.relationship == DiplomacyRelationship.TRADE_STATION)
                    continue;
                if(isMyOorRadiusBecameNube && relationInfo.relationship == DiplomacyRelationship.NEUTRAL)
                    continue;
                if (relationInfo.relationship == DiplomacyRelationship.AI && !DiplomacyService.instance.isExistRelation(relationInfo.userName))
                    continue;
                removeKeys.Add(relationInfo.userName);
            }
            // Every relation the diplomacy service reports is spared and merged in. Example: with
            // entries me (OWN), N (NEUTRAL) and X (AI, no relation) and the flag unset, and with
            // the service reporting only D, N is deleted, D is added, and me and X stay.
            foreach (var relationship in DiplomacyService.instance.getAllRelations)
            {
                removeKeys.Remove(relationship.userName);
                mergeRealtionshipWithMap(relationship);
            }
                
            // Removal happens after the loop so the map is not changed while its values are
            // enumerated.
            foreach (string removeKey in removeKeys)
            {
                _model.RemoveRelationship(removeKey);
            }
            getOortData();
        }

        private void OnGetLords()
        {
            updateOwnBasesMap();
        }

        void mergeRealtionshipWithMap(DiplomacyRelationInfo relationship)
        {
            // A new user's relation is added as it is. For a known user, the incoming object
            // replaces the stored one but keeps the old lords when it brings none, and the old key
            // is removed before re-adding.
            if(!_model.relationshipMap.ContainsKey(relationship.userName))
            {
                _model.AddRelationship(relationship.userName, relationship);
                return;
            }
            DiplomacyRelationInfo oldRelation = _model.relationshipMap[relationship.userName];

            relationship.lords = relationship.lords == null || relationship.lords.Count == 0 ? oldRelation.lords : relationship.lords;
            relationship.updateLords();

            _model.RemoveRelationship(relationship.userName);
            _model.AddRelationship(relationship.userName, relationship);
        }

        void OnLoadBases()
        {
            updateOwnBasesMap();
            model.filterFlag = model.filterFlag;
            updateBases();
        }

        public void OnIncomingAttackReceived()
        {
            // Reuses the diplomacy-change path with a reason other than None, so it is not
            // filtered out.
            OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason.RobberyMissionChanged);
        }

        void OnDiplomacyChange(DiplomacyService.DiplomacyChangedReason reason)
        {
            // None is ignored. Any other reason rebuilds the map, reapplies the filter, reselects
            // a base and refreshes the spy list.
            if(reason == DiplomacyService.DiplomacyChangedReason.None)
                return;
                
            updateDiplomacy();
            model.filterFlag = model.filterFlag;
            updateBases();
            model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);     
        }

        void OnClearAccount()
        {
            // With the map emptied, updateBases selects null. Base data is then reloaded and
            // monitoring restarted to refill the map.
            _model.ClearRelationships();
            updateBases();
            AppService.BaseService.LoadBaseDatas();
            OortService.instance.stopMonitoring();
            OortService.instance.startMonitoring();
        }

        void OnCloseOort()
        {
        }

        void OnOortDataUpdated(Response response)
        {
            // Responses that arrive with no model or no map are dropped.
            if(_model == null || _model.relationshipMap == null)
                return;
						
            bool isNubesReceived = false;
            // For each element of "data", the username is upper-cased, an unknown player is
            // registered (as an alien when its name says so) and a missing map entry is created as
            // NEUTRAL. Lords and bases are replaced only when their keys are present.
            foreach (CommandData cmdBase in response.data.GetArray("data"))
            {
                string userName = cmdBase.GetString("username").ToUpper();
                if (PlayerModel.GetPlayer(userName) == null)
                    PlayerModel.AddPlayer(userName, DiplomacyService.GetPlayerTypeFromName(userName) == PlayerType.ALIEN, false);
                if (!_model.relationshipMap.ContainsKey(userName))
                {
                    DiplomacyRelationInfo relationInfo = new DiplomacyRelationInfo(userName);
                    relationInfo.userName = userName.ToUpper();
                    relationInfo.relationship = DiplomacyRelationship.NEUTRAL;
                    _model.AddRelationship(userName, relationInfo);
                }
                DiplomacyRelationInfo obj = _model.relationshipMap[userName];
                if(cmdBase.ContainsKey("lords"))
                    obj.lords = ProfileController2.ParseLords(cmdBase, userName);
                if (cmdBase.ContainsKey("bases"))
                    obj.ApplyBases(cmdBase.GetArray("bases"), false);

                obj.updateLords();

                // At most MaxNubesInKuiper bases per user go into OortModel2, in enumeration
                // order. With a limit of 5, a user with 8 bases contributes 5; a limit of 0 or
                // less still lets one through. Any user with at least one base sets
                // isNubesReceived.
                int count = 0;
                foreach (var diplomacyBaseInfo in obj.diplomacyBases)
                {
                    OortModel2.Instance.CreateOrUpdateBase(obj.getUserName,diplomacyBaseInfo.id,string.Empty,diplomacyBaseInfo);
                    isNubesReceived = true;
                    ++count;
                    if(count >= AstroLords.Domain.OortCloudConfig.Instance.MaxNubesInKuiper)
                        break;
                }
            }
			
            // After the merge, the own entry is rebuilt and a base is reselected, and the view is
            // told only if bases were received.
            model.filterFlag = model.filterFlag;
            updateOwnBasesMap();
            updateBases();
            model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);

            if(isNubesReceived)
                OortView2.Instance.OnNubesReceived();
        }

        void updateIsNubeBases()
        {
            // Runs when science storage updates, and acts only when storage exists, your own nube
            // flag is off and your Oort radius flag is on.
            if(ScienceService.instance.Storage == null )
                return;
            if(ScienceService.instance.isOwnNube || !OortService.instance.isMyOorRadiusIsNube)
                return;
            model.currentBase = null;
            // Collects every entry that is neither OWN nor backed by a USER relation in diplomacy.
            // They are removed after enumeration, and then base data is reloaded to refill the
            // map.
            var notActualBases = new List<string>();
            foreach (var userName in _model.relationshipMap.Keys)
            {
                if (DiplomacyService.instance.getRelation(userName, PlayerType.USER) != null ||
                    _model.relationshipMap[userName].relationship == DiplomacyRelationship.OWN)
                    continue;
                notActualBases.Add(userName);
            }
            foreach (var userName in notActualBases)
            {
                _model.RemoveRelationship(userName);
            }
            AppService.BaseService.LoadBaseDatas();
            _model.isOwnNube = ScienceService.instance.isOwnNube;
        }

        void OnProfileChangeName(string oldName, string newUserName, bool isOwn)
        {
            // Moves the entry from the old key to the new one. The lookup needs the exact old key,
            // and userName is upper-cased while the new key keeps the given casing.
            if(!_model.relationshipMap.ContainsKey(oldName))
                return;

            DiplomacyRelationInfo oldRelation = _model.relationshipMap[oldName];
            oldRelation.userName = newUserName.ToUpper();
            _model.RemoveRelationship(oldName);
            _model.AddRelationship(newUserName, oldRelation);
        }

        void loadFilters()
        {
            // Without a saved value, the model's current filter stays.
            if(!PlayerPrefs.HasKey("FilterOortGridKey"))
                return;
            int flag = PlayerPrefs.GetInt("FilterOortGridKey");
            // The LinkedNpc bit is always cleared from the saved flags, so that filter never comes
            // back from a saved setting.
            flag &= ~(int)FilterOortBasesFlags.LinkedNpc;
            model.filterFlag = (FilterOortBasesFlags) flag;
        }

        public void UpdateOortView(){
          // Rebuilds the own entry and reselects a base, for callers outside this class.
          updateOwnBasesMap();
          updateBases();
        }
    }
}
