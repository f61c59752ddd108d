/*
 * Drives the client's base and login lifecycle. It turns ServerReady and LoadBasesData payloads
 * into the player, base, general and buff state, and runs login setup in three phases: before the
 * player exists, after CreateOrUpdatePlayer, and after the bases list is rebuilt. On logout it
 * tears all of this down again. A throttled Update asks for a sync once the server's next update
 * tick has passed. One static instance mirrors the shown base, most getters read through
 * BaseView2's shown player and base, and the static fields _loggedIn, _nextUpdateTimeForBaseData
 * and _loadBaseDataRequestSent tie login, polling and server replies together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean;
using Assets.Scripts.Clean.Configuration;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Clean.Configuration.BuildingsConfig;
using Assets.Scripts.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Battle;
using AstroLords.Chat;
using AstroLords.Commands;
using AstroLords.Network;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;
using AstroLords.Generals;
using AstroLords.Quests.Bridge;
using AstroLords.Quests;
using AstroLords.Arena;
using AstroLords.ProfileSystem;
using AstroLords.Notifications;
using AstroLords.Services;
using AstroLords.Feedback;
using AstroLords.Profile;
using AstroLords.Observers.Profile;
using AstroLords.ProfileSystem.ViewModels;
using Assets.Scripts.UI;

using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.Domain.Base;
using Assets.Scripts.Development;
using AstroLords.UI.DailyPrize;
using AstroLords.Premium;
using AstroLords.Tutorial;
using Assets.Scripts.Clean.GameData.ShopProduct;
using AstroLords.Configs;
using AstroLords.Commands.Actions;
using Assets.Scripts.Common;
using AstroLords.Snapshot;
using AstroLords.UI.News;
using AstroLords.UI.Oort;
using AstroLords.OortCloud;
using AstroLords.Quests.UI;
using AstroLords.UI;
using Assets.Scripts.Core.ModelSystem.Services;
using AstroLords.Player.AuxData;
using AstroLords.Buffs;
using AstroLords.Battle.Protocol;
using AstroLords.AccountSettings;
using AstroLords.Offline.Cloud.Events.Textures;
using AstroLords.FlyingIcons;
using Clans = AstroLords.Clans;
using Assets.Scripts.AstroLords.Offline;


namespace Assets.Scripts.Base.Logic
{
    /// <summary>
    /// Holds a single shared instance, SingletonInstance, for the currently shown base. Its static
    /// members handle login, logout, polling and deserialization for the whole client. Instance
    /// getters mix this model's own BaseId with BaseView2's shown player and shown base.
    /// </summary>
    [Obsolete]
	public class BaseModel : Observable, IBaseSoundSource
	{
        /// <summary>
        /// OnBaseSelected fires from SelectBase after the shown base has changed. OnLoadBases fires
        /// near the end of DeserializeBasesData, after every base has been rebuilt and the shown
        /// base has been set.
        /// </summary>
        public static Action OnBaseSelected;
		public static Action OnLoadBases;		
		/// <summary>
		/// Written by SelectBase with the new CurrentIndexBase after each successful selection.
		/// </summary>
		private static int LastIndexBase;
        public static int CurrentDisIndex = 0;

        /// <summary>
        /// Maps a server command to a handler that takes a building id and the building's data. A
        /// false return stops UpdateBaseDataFromServerCommand before it refreshes visualizations or
        /// raises OnBaseDataUpdated. Only BuildBuilding is registered.
        /// </summary>
        private readonly Dictionary<ServerCommand, Func<long, CommandData, bool>> _baseDataUpdaters;

        public  event Action OnFinishConveyor;
        public event Action OnBaseDataUpdated;

        private Dictionary<EntityType, int> _entityItemsAmount = new Dictionary<EntityType, int>();
		private long _lastSpoilTime;
        public double MineralsIncome { get; private set; }
        public BaseType Type { get; private set; }
        private long _baseId;
        private int _baseIndex;
        private string _name;
        private int _mineralsGenerationPerHour;
        /// <summary>
        /// Only written through the IsInBaseSceneAndLoaded setter, which ignores writes made
        /// outside the "base" scene.
        /// </summary>
        private static bool _isInBaseSceneAndLoaded;
        /// <summary>
        /// Set to true by Update after it sends a sync request, and cleared when the server reports
        /// a new next-update time. While it is true, RemainingTicksToNextLoadbaseData returns
        /// long.MaxValue, so Update does not send again.
        /// </summary>
        private static bool _loadBaseDataRequestSent;
        /// <summary>
        /// long.MinValue means no next-update time has been received yet.
        /// RemainingTicksToNextLoadbaseData treats it, like long.MaxValue, as nothing being due.
        /// </summary>
        private static long _nextUpdateTimeForBaseData = long.MinValue;
        private static string _nextUpdateTimeReason;
        /// <summary>
        /// Built once during static initialization through the private constructor. That
        /// constructor may subscribe DeserializeBasesData to LoadBaseData, and it always hooks
        /// OnNextUpdateTimeReceived.
        /// </summary>
        private static readonly BaseModel SingletonInstance = new BaseModel(BaseType.MAIN_DEFAULT);
        public static event Action OnDestroySound;
        public static event Action OnStartBuildSound;

        /// <summary>
        /// These explicit interface events forward to static events, here or in BaseClient and
        /// BuildingStateVisualizationController. Subscribing through IBaseSoundSource on any
        /// instance therefore attaches to shared, process-wide events.
        /// </summary>
        event Action IBaseSoundSource.OnBuildingStarted {
            add { OnStartBuildSound += value; }
            remove { OnStartBuildSound -= value; }
        }
        event Action IBaseSoundSource.OnStartConveyor {
            add { BaseClient.OnStartConveyourSound += value; }
            remove { BaseClient.OnStartConveyourSound -= value; }
        }
        event Action IBaseSoundSource.OnBuildingDestoyed {
            add { OnDestroySound += value; }
            remove { OnDestroySound -= value; }
        }
        event Action IBaseSoundSource.OnBuildingFinished {
            add { BuildingStateVisualizationController.OnBuildingFinished += value; }
            remove { BuildingStateVisualizationController.OnBuildingFinished -= value; }
        }
        /// <summary>
        /// Resolves through BaseView2.ShownPlayer, so the index refers to the shown player's bases,
        /// not necessarily the logged-in player's.
        /// </summary>
        public static long GetBaseIdByInd(int ind)
        {
            return BaseView2.ShownPlayer.GetBaseIdByIndex(ind);
        }

        /// <summary>
        /// Gives 0 when no base is shown, which is the same value as a real first base.
        /// </summary>
        public static int CurrentIndexBase
        {
            get
            {
                if (BaseView2.ShownBase == null)
                {
                    return 0;
                }
                
                return BaseView2.ShownBase.Index;
            }
        }

        /// <summary>
        /// Model that do works with premium services (save list of active on general or base, handle of changing 
        /// resourses and so on)
        /// </summary>
        public static PremiumServicesModel PremiumServices { get; private set; }

        /// <summary>
        /// Creates PremiumServicesModel only once and keeps it across logins, but re-initializes
        /// the controller and re-adds premium buffs on every call. It needs PlayerModel.CurrPlayer,
        /// so it runs from OnLoginAfterPlayerCreated.
        /// </summary>
        private static void InitPremiumServices(CommandData data)
        {
            if (PremiumServices == null)
            {
                PremiumServices = new PremiumServicesModel();
            }
            PremiumServicesController.Instance.Initialize(data);
            BuffsController.AddAllPremiumServicesBuffs(PlayerModel.CurrPlayer.Id);
        }
        
		/// <summary>
		/// Only SingletonInstance is built through this constructor. The firstLoad flag limits the
		/// LoadBaseData subscription to one, made only when the scene is "base" or the loading
		/// scene is heading to "base". The protected constructor also sets firstLoad, so if a
		/// derived instance is created first, this subscription is skipped.
		/// </summary>
		private BaseModel(BaseType baseType)
		{
		    this.Type = baseType;
		    _baseDataUpdaters = new Dictionary<ServerCommand, Func<long, CommandData, bool>>
		    {
		        {ServerCommand.BuildBuilding, BuildBuildingOnShownBase}
		    };


		    if (!firstLoad)
		    {

                if (Scene.CurrentScene == "base" || (Scene.CurrentScene == "loading" && LoadingSceneController.Instance.LoadingSceneName == "base"))
                {
                    SubscribeToLoadBaseData();
                    UnityEngine.Debug.Log("first BaseModel ctor");
                    firstLoad = true;
                }
            }
            // Subscribed on every construction, whatever the scene. The handler it adds writes
            // only static fields.
            NetworkCommandsProcessor.Instance.OnNextUpdateTimeReceived += OnNextUpdateTimeReceived;
        }

        public static bool IsInBaseSceneAndLoaded
	    {
	        get { return _isInBaseSceneAndLoaded; }
	        // Writes made outside the "base" scene are dropped. For example, ResetBuildings called
	        // from another scene leaves the flag true.
	        private set { if (Scene.CurrentScene == "base") _isInBaseSceneAndLoaded = value; }
	    }

        /// <summary>
        /// Counts People entities on the shown player, filtered by this model's BaseId. That id is
        /// the one DoDeserializeBaseData last stored, not BaseView2.ShownBaseId.
        /// </summary>
        public int PeopleTotal
	    {
	        get { return BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(EntityCategory.People, BaseId); }
	    }
		
		public int Minibots
		{
	        get { return BaseView2.ShownPlayer.EntitiesCount(EntityType.Minibot, BaseId); }
		}
		
		public int Microchips
		{
	        get { return BaseView2.ShownPlayer.EntitiesCount(EntityType.Microchip, BaseId); }
		}
		        /// <summary>
		        /// Unlike CurrentIndexBase, these read BaseView2.ShownBase without a null check, so
		        /// a base must be shown before they are called.
		        /// </summary>
		        public int EnergyGeneration
        {
            get { return BaseView2.ShownBase.EnergyGeneration; }
        }
        public static int ResearchPoinsGeneration
        {
            get { return BaseView2.ShownBase.ScienceGeneration; }
        }

	    public int BaseIndex
	    {
	        get { return _baseIndex; }
	    }

	    public long BaseId
	    {
	        get { return _baseId; }
	    }

	    public string BaseName
	    {
	        get { return _name; }
	        // Setting the name refreshes the asteroid selection panel. DoDeserializeBaseData
	        // writes _name directly and does not trigger that refresh.
	        set
	        {
	            _name = value;
	            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
	        }
	    }

	    public bool OurBase { get; private set; }

	    /// <summary>
	    /// Copies the arguments into the fields and sets the static firstLoad flag. That suppresses
	    /// the scene-dependent LoadBaseData subscription in the private constructor for anything
	    /// built later.
	    /// </summary>
	    protected BaseModel(BaseType baseType, long baseId, int baseIndex, string name)
	    {
	        Type = baseType;
	        _baseId = baseId;
	        _name = name;
	        _baseIndex = baseIndex;
	        firstLoad = true;
	    }

	    private static bool _firstLoad;
        /// <summary>
        /// Guards SubscribeToLoadBaseData so the handler is added at most once until
        /// UnsubscribeFromLoadBaseData clears the flag.
        /// </summary>
        private static bool _subscribedToLoadbaseData;

	    private static bool firstLoad
	    {
	        get { return _firstLoad; }
	        set { _firstLoad = value; }
	    }

        /// <summary>
        /// Always returns the same instance that was created at type initialization.
        /// </summary>
        public static BaseModel ShownBaseModel
        {
            get
            {
                return SingletonInstance;
            }
        }

        /// <summary>
        /// Any access level at or above FULL_CONTROLL counts as owning the shown base.
        /// </summary>
        public bool BelongsToPlayer
        {
            get
            {
                return BaseView2.ShownBase.AccessLevel >= global::AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;
            }
        }

        /// <summary>
        /// Copies the new data into the LordInfo the shown player already holds, so references to
        /// that object elsewhere see the change. If the general is missing, it logs and leaves
        /// everything unchanged.
        /// </summary>
        public static void UpdateGeneral(LordInfo updatedLordInfo)
        {
            LordInfo general = BaseView2.ShownPlayer.GetGeneralById(updatedLordInfo.Id, false);
            if (general == null)
            {
                UnityEngine.Debug.LogError("BaseModel.UpdateGeneral failed - old general not found");
                return;
            }
            general.UpdateFrom(updatedLordInfo);
        }

        public static int BasesCount
        {
            get
            {
                return BaseView2.ShownPlayer.BasesCount;
            }
        }


        public static long NextUpdateTimeForBaseData
        {
            get { return _nextUpdateTimeForBaseData; }
        }


        public static string NextUpdateTimeForBaseDataReason
        {
            get { return _nextUpdateTimeReason; }
        }

        /// <summary>
        /// A countdown in seconds, reduced by frame time in Update. It starts at 0, so the first
        /// logged-in Update gets straight past the throttle.
        /// </summary>
        private static float _timeToUpdate;
        private static float OneSec = 1f;
        /// <summary>
        /// The ServerReady payload takes the same path as LoadBaseData. DeserializeBasesData tells
        /// the two apart by the "cmd" field.
        /// </summary>
        public static void OnRerverReadyReceived(CommandData data)
        {
            DeserializeBasesData(data);
        }

        /// <summary>
        /// Calling this twice still adds the handler only once. UnsubscribeFromLoadBaseData clears
        /// the guard so a later call can subscribe again.
        /// </summary>
        public static void SubscribeToLoadBaseData()
        {
            if (_subscribedToLoadbaseData)
            {
                return;
            }

            _subscribedToLoadbaseData = true;
            NetworkCommandsProcessor.Instance.OnLoadBaseData += DeserializeBasesData;
        }

        public static void UnsubscribeFromLoadBaseData()
        {
            _subscribedToLoadbaseData = false;
            NetworkCommandsProcessor.Instance.OnLoadBaseData -= DeserializeBasesData;
        }

        /// <summary>
        /// Records when and why the server expects base data to change. Clearing the sent flag lets
        /// Update schedule a new request against this time.
        /// </summary>
        private void OnNextUpdateTimeReceived(long timestamp, string reason)
        {
            _nextUpdateTimeForBaseData = timestamp >= long.MaxValue ? long.MaxValue : timestamp;
            _nextUpdateTimeReason = reason;
            _loadBaseDataRequestSent = false;
        }

        public BaseLocationInfo locationInfo
        {
            get { return _locationInfo; }
        }

        public long expireAt;
        private BaseLocationInfo _locationInfo;

        /// <summary>
        /// For example, with a next-update tick of 1000, a server tick of 990 gives 10, and a
        /// server tick of 1005 gives -5, which Update treats as due. A pending request or an
        /// unknown or unlimited time gives long.MaxValue.
        /// </summary>
        public static long RemainingTicksToNextLoadbaseData
        {
            get
            {
                if (_loadBaseDataRequestSent || NextUpdateTimeForBaseData == long.MinValue || NextUpdateTimeForBaseData == long.MaxValue)
                {
                    return long.MaxValue;
                }
                return NextUpdateTimeForBaseData - AppGlobalVariables.ServerTick;
            }
        }

        /// <summary>
        /// Set to true in OnLogin and to false in LogOut. Update does nothing while it is false.
        /// </summary>
        private static bool _loggedIn;

        /// <summary>
        /// Uses UnityEngine.Time.deltaTime to run its real work at most once per second. It skips
        /// battles and foreign bases, and sends at most one request per next-update time from the
        /// server.
        /// </summary>
        public static void Update()
        {
            if (!LoggedIn)
            {
                return;
            }

            _timeToUpdate -= UnityEngine.Time.deltaTime;
            if (_timeToUpdate > 0)
            {
                return;
            }

            // The timer is reset before the battle and player checks, so a skipped check still
            // waits a full second before the next try.
            _timeToUpdate = OneSec;

            // Compares the logged-in player with the shown player by name. While someone else's
            // bases are shown, no sync is sent.
            if (BattleClient.BattleEntered || PlayerModel.CurrPlayer.Name != BaseView2.ShownPlayer.Name)
            {
                return;
            }

            // When due, the "ScienceStorageController" reason gets only an
            // anticipate-notifications request, and any other reason gets a full sync. In both
            // cases the sent flag blocks repeats until a new next-update time arrives.
            if (RemainingTicksToNextLoadbaseData <= 0)
            {
                if (NextUpdateTimeForBaseDataReason != "ScienceStorageController")
                {
                    SyncCommand.Send(null);
                }
                else
                {
                    SyncCommand.SendAnticipateNotifications(null);
                }

                _loadBaseDataRequestSent = true;
            }
        }

        /// <summary>
        /// Raises OnDestroySound, which is what IBaseSoundSource.OnBuildingDestoyed subscribers are
        /// attached to.
        /// </summary>
        public static void SoundRemoveBuilding()
        {
            if (OnDestroySound != null)
            {
                OnDestroySound();
            }
        }

        private void RemoveAllBuildings()
        {
            BuildingStateVisualizationController.RemoveAll();
        }

        /// <summary>
        /// Does nothing for an id the shown player doesn't own. The shown base is set first, so
        /// CurrentIndexBase, OnBaseSelected listeners and observers all see the new base.
        /// </summary>
        public static void SelectBase(long id)
        {
            IReadonlyBaseModel baseModel = BaseView2.ShownPlayer.GetBaseModel(id);
            if (baseModel == null)
            {
                return;
            }

            BaseView2.SetShownBase(id);
            LastIndexBase = CurrentIndexBase;
            if (OnBaseSelected != null)
                OnBaseSelected.Invoke();
            ShownBaseModel.NotifyObservers();
        }

        /// <summary>
        /// A virtual entry point. By default it forwards to DoDeserializeBaseData.
        /// </summary>
        public virtual void DeserializeBaseData(CommandData data, long playerId)
        {
            DoDeserializeBaseData(data, playerId);
        }

        /// <summary>
        /// Building views are rebuilt only in the "base" scene when the UI strategy shows the base.
        /// The selection panel is refreshed in every case.
        /// </summary>
        public void ShowBase()
        {
            if (Scene.CurrentScene == "base" && AppGlobalVariables.getUIStrategy.isShowBase)
            {
                BaseView2.ShownBaseAsteroidModel.UpdateBuildingViews(false);
            }
            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
        }

        /// <summary>
        /// Passes only the "resources" subtree on to the resource deserializer. The caller chooses
        /// whether identifyable entities are updated.
        /// </summary>
        public static void UpdateUserStorageFromCommandData(CommandData data, bool updateIdentifyables, long baseId, long playerId)
        {
            global::AstroLords.Base.BaseModelDeserializer.DeserializeResources(data.GetCommandData("resources"), updateIdentifyables, baseId, playerId);
        }

        /// <summary>
        /// Handles both ServerReady (a login) and LoadBasesData (a refresh). It updates the player,
        /// rebuilds BasesService, deserializes the current base into the singleton, reloads
        /// generals, picks the shown base and fires the refresh hooks. Buff changes are batched
        /// between Start and EndBuffsBatchChange.
        /// </summary>
        private static void DeserializeBasesData(CommandData data)
        {
            // Ignores payloads while another player's bases are shown. A null shown player passes,
            // which covers the first login.
            if (BaseView2.ShownPlayer != null && BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
            {
                return;
            }

            // Payloads flagged as partial are skipped completely.
            if (data.ContainsKey("isPartial") && data.GetBool("isPartial"))
            {
                return;
            }

            if (!data.GetBool("success"))
            {
                UnityEngine.Debug.LogError("success == false, from server when trying to get a base data.");
                PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
                return;
            }

            // Uses the upper-cased name from personalData, or an empty string when that block is
            // missing.
            string name = string.Empty;
            if (data.ContainsKey("personalData"))
            {
                CommandData personalData = data.GetCommandData("personalData");
                if (personalData != null)
                {
                    name = personalData.GetString("name").ToUpper();
                }
            }

            ServerCommand cmd = (ServerCommand)data.GetInt("cmd");

            // OnLogin has to run before the player is created, because it calls PlayerModel.Reset
            // with this name and starts the services.
            if (cmd == ServerCommand.ServerReady)
            {
                //Handle online login
                OnLogin(data, name);
            }

            //If there is no data about our player in received 
            //command then continue loading data about shown player.
            if (cmd == ServerCommand.LoadBasesData)
            {
                // On a refresh the shown player's name replaces the personalData name, and the
                // method stops if no player is shown.
                if (BaseView2.ShownPlayer == null)
                {
                    return;
                }

                name = BaseView2.ShownPlayer.Name;
            }

            PlayerModel player = PlayerModel.GetPlayer(name);
            long servt = data.GetLong("servt");

            // On a refresh the buff batch opens before the player update. On ServerReady it opens
            // after CreateOrUpdatePlayer, because the shown player's id is read only then.
            // EndBuffsBatchChange below closes the batch in both cases.
            if (cmd != ServerCommand.ServerReady)
            {
                BuffsController.StartBuffsBatchChange(PlayerModel.GetPlayer(BaseView2.ShownPlayer.Name).Id);
            }
            PlayerModelDeserializer.CreateOrUpdatePlayer(name, data, servt, cmd == ServerCommand.ServerReady);

            // Read after CreateOrUpdatePlayer so it reflects the player that was just created or
            // updated.
            long playerId = BaseView2.ShownPlayer.Id;

            if (cmd == ServerCommand.ServerReady)
            {
                //Handle online login
                BuffsController.StartBuffsBatchChange(playerId);
                OnLoginAfterPlayerCreated(data);
            }

            OortModel2.UpdateObservedRadars();

            int basesCount = BasesCount;
            // The service is emptied here and refilled from the same "bases" array in the second
            // loop below.
            BasesService.instance.ClearBases();

            ArrayList basesDescriptions = data.GetArray("bases");

            // This only logs. With an out-of-range index no entry matches the next loop, and the
            // singleton keeps its earlier data.
            if (CurrentIndexBase < 0 || CurrentIndexBase >= basesDescriptions.Count)
            {
                UnityEngine.Debug.LogError("Wrong CurrentIndexBase=" + CurrentIndexBase + ", bases in loadbasedata count=" + basesDescriptions.Count);
            }

            // Deserializes only the entry whose position equals CurrentIndexBase. For example,
            // with three bases and index 1, only the second entry reaches the singleton.
            int i = -1;
            foreach (CommandData currBaseData in basesDescriptions)
            {
                i++;
                if (CurrentIndexBase != i)
                {
                    continue;
                }

                SingletonInstance.DeserializeBaseData(currBaseData, BaseView2.ShownPlayer.Id);

                SingletonInstance.OurBase = true;
			}

            // Pairs each array entry with the shown player's base at the same index, so the array
            // order must match base index order. Id, name, type and location come from the
            // player's base model, not from the entry.
            int j = 0;
            foreach (CommandData currBaseData in basesDescriptions)
            {
                var baseModel = BaseView2.ShownPlayer.GetBaseModel(BaseView2.ShownPlayer.GetBaseIdByIndex(j++));
                BaseLocationInfo location = new BaseLocationInfo(baseModel.Location.Longitude, baseModel.Location.Latitude);
                BasesService.instance.AddBase(currBaseData, baseModel.Id, playerId, baseModel.Index, baseModel.Name, baseModel.Type, location);
            }

            IsInBaseSceneAndLoaded = true;

            // Passing true lets the hire-first-general popup appear when the scene is "base".
            DeserializeGenerals(data, playerId, true);

            // Keeps the current shown base if the player still owns it, and otherwise falls back
            // to the base at index 0.
            long idToShow = BaseView2.ShownBaseId;

            if (BaseView2.ShownPlayer.GetBaseModel(idToShow) == null)
            {
                idToShow = BaseView2.ShownPlayer.GetBaseIdByIndex(0);
            }

            BaseView2.SetShownBase(idToShow);

            if (OnLoadBases != null)
                OnLoadBases();
            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
            BuildingStateVisualizationView.Instance.Show();
            AsteroidMovementView.UpdateInstanceView();
            // Recomputes buffs and then closes the batch opened earlier, so buff observers see a
            // single combined change.
            BuffsController.UpdateBuffs(playerId);
            BuffsController.EndBuffsBatchChange(playerId);

            // The last login phase runs only after the bases list and the shown base are in place.
            if (cmd == ServerCommand.ServerReady)
            {
                //Handle online login
                OnLoginAfterBasesCreated(data);
            }
        }

        /// <summary>
        /// The overload used outside login, which never shows the hire-first-general popup.
        /// </summary>
        public static void DeserializeGenerals(CommandData data, long playerId)
        {
            DeserializeGenerals(data, playerId, false);
        }

        /// <summary>
        /// If the player isn't found, the generals are skipped, but the popup check still runs.
        /// </summary>
        public static void DeserializeGenerals(CommandData data, long playerId, bool showHireFirstGeneralPopup)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);

            if (player != null)
            {
                PlayerModelDeserializer.UpdateGenerals(player, data);
            }

            if (Scene.CurrentSceneName == "base" && showHireFirstGeneralPopup)
            {
                CaptainsPanel.ShowHireFirstGeneralPopupIfNeeded();
            }
        }

        /// <summary>
        /// The registered BuildBuilding updater. It plays the build sound, rebuilds building views
        /// and always returns true, so the caller goes on to refresh visualizations.
        /// </summary>
        private bool BuildBuildingOnShownBase(long buildingId, CommandData buildingData)
        {
            if (OnStartBuildSound != null) {
                OnStartBuildSound();
            }

            BaseView2.ShownBaseAsteroidModel.UpdateBuildingViews(false);
            return true;
        }

        /// <summary>
        /// Only payloads with a "building" entry go through _baseDataUpdaters. A command with no
        /// registered updater returns without raising OnBaseDataUpdated. A payload without
        /// "building" skips both the updater and the visualization refresh but still raises the
        /// event.
        /// </summary>
        public void UpdateBaseDataFromServerCommand(CommandData commandData, ServerCommand serverCommand)
        {
            if (!commandData.GetBool("success"))
            {
                UnityEngine.Debug.LogError("success == false, from server when trying to update a base data.");
                PopUpController.Instance.showAlertWithMessageKey(commandData.GetString("error"));
                return;
            }

            int buildingId = 0;
            if (commandData.ContainsKey("building"))
            {
                var buildingData = commandData.GetCommandData("building");
                buildingId = buildingData.GetInt("id");

                if (!_baseDataUpdaters.ContainsKey(serverCommand))
                {
                    return;
                }

                if (!_baseDataUpdaters[serverCommand](buildingId, buildingData))
                {
                    return;
                }
            }
            if (commandData.ContainsKey("building"))
            {
                BuildingStateVisualizationController.UpdateStateVisualizations(false);
            }
            if (OnBaseDataUpdated != null)
            {
                    OnBaseDataUpdated();
            }
            
        }

        /// <summary>
        /// Looks up the construction price for the building type, with 0 as the second argument,
        /// and subtracts it from the shown player on the shown base.
        /// </summary>
        private void SubtractBuildingPriceOnClient(CommandData buildBuildingResponseData)
        {
            CommandData bundingInfo = buildBuildingResponseData.GetCommandData("building");

            var buildingType = (EntityType)bundingInfo.GetInt("buildingType");



            // Building Config Converter Usage
            EntityContainer container = BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(buildingType, 0, ProcessType.CONSTRUCTION).Price;
            container.SubtractFromPlayer(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, false);
        }

        /// <summary>
        /// Prefers the location nested under "movementStorage" over the top-level "location" when
        /// both are present. A missing "expireAt" becomes 0. NotifyObservers runs last so observers
        /// see every field updated.
        /// </summary>
        private void DoDeserializeBaseData(CommandData baseData, long playerId)
        {
            _baseId = baseData.GetInt("id");
            _baseIndex = baseData.GetInt("index");
            _name = baseData.GetString("name");
            CommandData locationCommandData = baseData.ContainsKey("movementStorage")
                ? baseData.GetCommandData("movementStorage").GetCommandData("location")
                : baseData.GetCommandData("location");
            _locationInfo = new BaseLocationInfo(locationCommandData);
            Type = (BaseType)baseData.GetInt("type");
            this.expireAt = baseData.ContainsKey("expireAt") ? baseData.GetLong("expireAt") : 0;

            global::AstroLords.Base.BaseModelDeserializer.DeserializeResources(baseData.GetCommandData("resources"), false, _baseId, playerId);
            NotifyObservers();
        }

        /// <summary>
        /// Removes every building visualization and then clears the loaded flag, which only takes
        /// effect in the "base" scene.
        /// </summary>
        public void ResetBuildings()
        {
            RemoveAllBuildings();
            IsInBaseSceneAndLoaded = false;
        }

        /// <summary>
        /// Reverses the server's packing: Base64 to gzip bytes, then decompressed to UTF-8 JSON,
        /// then parsed into CommandData, with the given text as the converter's error message.
        /// </summary>
        public static CommandData UnZipCommandData(string encoded)
        {
            byte[] gzipData = Convert.FromBase64String(encoded);
            byte[] data = AstrolordsArchivator.UnGZipByteArray(gzipData);
            string jsonData = System.Text.Encoding.UTF8.GetString(data);
            return CommandDataConverter.FromJsonStringToCommandData(jsonData, "Error while unzipping");
        }

        /// <summary>
        /// Handles a general-change notification for the current player. While a shop purchase,
        /// card application or skill learning is running, it drops this payload and asks for a full
        /// generals update once all three have finished.
        /// </summary>
        private static void OnShipEquipped(CommandData data)
        {
            if (PlayerModel.CurrPlayer == null)
            {
                return;
            }

            if (global::AstroLords.Shop.ShopController2.IsBuyingShopLot
                || GeneralController.IsApplyingCards || GeneralController.IsLearningSkill)
            {
                GameController.ExecuteAfterConditionSatisfied(delegate
                {
                    return !(global::AstroLords.Shop.ShopController2.IsBuyingShopLot
                             || GeneralController.IsApplyingCards ||
                             GeneralController.IsLearningSkill);
                }, delegate { SyncCommand.SendUpdateGenerals(null); });
                return;
            }

            var lordInfoData = data.GetCommandData("lord");
            var updatedLord = new LordInfo(lordInfoData, PlayerModel.CurrPlayer.Id);

            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(updatedLord.Id, false);
            // Only generals positioned at a base are updated. Generals that are unknown or away
            // are left as they are.
            if (lord == null || lord.position.Type != BaseLordLocation.LordsPositionType.BASE)
            {
                return;
            }

            // The difference is taken before UpdateFrom overwrites the old value. For example, 5
            // to 8 gives 3 and picks the minibots auto-equip service, while 0 or a negative value
            // picks the shells service.
            var minibotsDifference = updatedLord.ship.minibotCurrent - lord.ship.minibotCurrent;
            lord.UpdateFrom(updatedLord);
            // The temporary LordInfo was only a source for the copy and is destroyed once the
            // existing general holds its data.
            updatedLord.Destroy();

            // The captain buff refresh is held until no battle is entered.
            GameController.ExecuteAfterConditionSatisfied(delegate {
                return !BattleClient.BattleEntered;
            }, delegate {
                BuffsController.UpdateCaptainsBuffs(lord.Id, PlayerModel.CurrPlayer.Id);
            });

            global::AstroLords.Base.BaseModelDeserializer.DeserializeResources(data.GetCommandData("resources"), false, lord.position.BaseId, PlayerModel.CurrPlayer.Id);

            var canBeAutoEquipMinibots = minibotsDifference > 0;
            var autoEquipServiceName = canBeAutoEquipMinibots
                ? PremiumServicesConfig.AutoEquipMinibotsServiceName
                : PremiumServicesConfig.AutoEquipShellsServiceName;
            
            // The "ship equipped" alert appears one second later, and only outside the hangar
            // scene with no equipment command in progress.
            if (PremiumServices.IsActiveOnGeneral(autoEquipServiceName, lord.Id) && Scene.CurrentScene != "hangar" && !(ShipController.ChangingShipEquipmentCommandInProcess))
            {
                GameController.Instance.StartCoroutine(WaitingAndShowingGeneralEquipped());
            }
            else if (PremiumServices.IsActiveOnGeneral(autoEquipServiceName, lord.Id) && Scene.CurrentScene != "hangar" && !(ShipController.ChangingShipEquipmentCommandInProcess))
            {
                GameController.Instance.StartCoroutine(WaitingAndShowingGeneralEquipped());
            }
            Slot13Controller.UnloadIfNeeded(lord);
        }

        /// <summary>
        /// Waits one second in a coroutine on GameController before showing the alert.
        /// </summary>
        static IEnumerator WaitingAndShowingGeneralEquipped()
        {
            yield return new UnityEngine.WaitForSeconds(1);
            PopUpController.Instance.showAlertWithMessageKey("GAME_SHIP_EQUIPPED");
        }

        #region login/logout from base scene
        /// <summary>
        /// The first login phase, run before PlayerModel.Reset. The command response timeout from
        /// config is scaled by 0.001 before it is passed on, so a value of 5000 becomes 5.
        /// </summary>
        private static void OnLogin(CommandData serverReadyData, string playerName)
        {
            if (GoogleAnalytics.Instance != null)
            {
                GoogleAnalytics.Instance.InitGoogleAnalytics();
            }
            
            ProblemLoggerController.OnLogin();
            ALNetwork.SetWaitingCommandsTimeout(ConfigGeneralVisualization.WaitingCommandResponse * 0.001f);
            ALNetwork.SetMinDelayBetweenCommands(ConfigGeneralVisualization.Instance.MinDelayBetweenCommands);
            ALNetwork.SetDisconnectionAdmittingTimeout(ConfigGeneralVisualization.Instance.DisconnectionAdmittingTimeout);
            SoomlaController.OnLogin();
            ChangeAvatarController.OnLogin();
            PicturesDownloadManager.Init();
            AutoJoinBattlesModel.Init();
            FacebookController.Instance.OnLoginComplete();
            PresetsManager.OnLogin();
            AutoPausingController.OnLogin();
            GraphicsSettingBehaviour.OnLogin();
            BattleRepliesPopupView.Init();
            AlertsManager.OnLogin();
            PlayerShortInfoManager.OnLogin();
            ArenaController.OnLogin();
            GraphicsSettingBehaviour.UpdateVisualizationMode();


            global::AstroLords.Services.BaseService<AuctionService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<BasesService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<DiplomacyService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<OortService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<PremiumServiceOld>.instance.OnLogin();
            global::AstroLords.Services.BaseService<ProfileService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<ScienceService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<TradeService>.instance.OnLogin();

            AstroLordsLocalization.updateLanguage();
            global::AstroLords.InternalMail.MailController.OnLogin();
            ProfileController2.OnLogin();

            // The flag is set before the player reset and notification subscriptions, so Update's
            // polling is active from here on.
            _loggedIn = true;
            LoginClient.OnLoggedIn();

            PlayerModel.Reset(playerName);

            NotificationsBarBehaviour.OnLogin();
            // The matching UnsubscribeServerNotifications call is in LogOut, so a login and logout
            // pair keeps each handler attached once.
            SubscribeServerNotifications();
            global::AstroLords.Services.BaseService<DiplomacyService>.instance.UpdateDiplomacy(serverReadyData.GetCommandData("diplomacy"));

            if (null != SoundController.Instance)
            {
                SoundController.Instance.SetQuestsSoundSource(QuestsController.Instance);
                SoundController.Instance.SetScienceSoundSource(global::AstroLords.Services.BaseService<ScienceService>.instance);
            }
            Battle.BattleNetworkCommandsProcessor.Init();
            if (serverReadyData.ContainsKey("personalData"))
            {
                CommandData personalData = serverReadyData.GetCommandData("personalData");
                if (personalData != null)
                {
                    AppGlobalVariables.CurrentUserEmail = personalData.GetString("email");
                }
            }
            ShootingHotkeys.Init();
            Clans.ClanController.OnLogin(serverReadyData);
            MainCameraOnBase.InstanceOnBase.InertialCamera.StartIntroMove();
            GeneralExperianceWastingObserver.Init();
            IAPController.InitIfNeeded();
        }

        /// <summary>
        /// The second login phase, run after CreateOrUpdatePlayer so that PlayerModel.CurrPlayer
        /// exists for InitPremiumServices and the other initializers.
        /// </summary>
        private static void OnLoginAfterPlayerCreated(CommandData serverReadyData)
        {
            SettingsController.OnLogin();
            ChatController.OnLogin();
            DiplomacyService.OnLoginAfterPlayerCreated();
            ProfileController2.Init();
            global::AstroLords.Services.BaseService<EventService>.instance.OnLogin();
            global::AstroLords.Services.BaseService<EventService>.instance.InitEvents(serverReadyData);
            GlobalClassesUpdater.InitServices();
            PirateRaidController.SubscribeEvents();
            BattleStackController.SubscribeEvents();
            QuestsController.InitQuests(serverReadyData);
            FacebookModel.OnLoggedIn();
            InitPremiumServices(serverReadyData);
            OortController2.Init();
            global::AstroLords.Services.BaseService<ScienceService>.instance.OnServerReady(serverReadyData);
            global::AstroLords.Player.GuildController.OnLogin();

            var dailyBonusData = serverReadyData.GetCommandData("dailyGiftSlotContent");
            DailyPrizeController.Instance.DeserializeDailyBonus(dailyBonusData);
            GoogleAnalytics.Instance.SendActiveRegistration();

            BattleClient.OnLogin();
            DebugPanel.Init(false);
            OortModel2.OnLogin();
            BuildingsPoolManager.Instance.OnLogin();


            AccountSettingsController.OnLogin();
            TutorialController.OnLogin();
            TutorialHideableButtonsModel.Init();
            QuestNotificationsManager.OnLogin();
            SteamController.OnLogin();
            ForceLoginPassUpdateController.ShowIfNeeded();

            //Hack: don`t let modules with to high version to be run by client
            if (AppGlobalVariables.isUseModuleSystem && AppGlobalVariables.ClientRole <= ClientRoleType.GAMER)
            {
                LogOut(true, true, false,
                    (success) => PopUpController.Instance.showPopUp("General/ConfigsViolatedPopup"));
            }
        }

        /// <summary>
        /// The third phase. The premium controller is added as a resource observer on the current
        /// player, and LogOut removes it again.
        /// </summary>
        private static void OnLoginAfterBasesCreated(CommandData data)
        {
            PremiumServicesController.Instance.InitAutoExplorationEspionageObserver();
            PlayerModel.CurrPlayer.AddResourceObserver(PremiumServicesController.Instance);
            EnableOnLogin.OnLogin();
        }
        public static bool LoggedIn
        {
            get { return _loggedIn; }
        }
        /// <summary>
        /// Tears down what login set up. breakNetworkConnection disconnects. gotoLoginScene clears
        /// configs, resets sound, destroys AppFacade and loads the login scene asynchronously,
        /// calling onResponse(true) only in that case. autologin marks the next login as automatic
        /// and otherwise resets the tutorial browser step.
        /// </summary>
        public static void LogOut(bool breakNetworkConnection, bool gotoLoginScene = true, bool autologin = false, Action<bool> onResponse = null)
        {
            PopUpController.Instance.closeAllPopups();
            ChangeAvatarController.OnLogout();
            ChatModel.OnLogout();
            QuestNotificationsManager.OnLogout();
            global::AstroLords.InternalMail.MailController.OnLogout();
            OortController2.Destroy();
            OortModel2.OnLogout();
            AlertsManager.OnLogout();
            PlayerShortInfoManager.OnLogout();
            ArenaController.OnLogout();
            PicturesDownloadManager.Clear();
            global::AstroLords.News.NewsController.OnLogout();
            NetworkDelayStatisticsLogger.OnLogout();
            BattleClient.OnLogout();
            AsteroidMovementView.DestroyPlannedManeur();
            
            // Clearing this stops Update's polling before the player and services are destroyed.
            _loggedIn = false;
            
            ProfileController2.OnLogout();
            // The null check covers a logout before any player was created.
            if (PlayerModel.CurrPlayer != null)
            {
                PlayerModel.CurrPlayer.RemoveResourceObserver(PremiumServicesController.Instance);
            }
            PirateRaidController.UnsubscribeEvents();
            BattleStackController.UnsubscribeEvents();
            DebugPanel.DestroyDebugPanel();
            TutorialHideableButtonsModel.Destroy();
            GlobalClassesUpdater.DestroyServices();
            CommandProcessor.Instance.Reset();

            AppUtils.logout();
            if (gotoLoginScene)
            {
                ConfigController.ClearConfigs();
            }

            if (breakNetworkConnection)
            {
                ALNetwork.Disconnect();
            }

            BaseClient.DestroyAllDontDestroyOnLoadObjects();

            UnsubscribeServerNotifications();

            if (null != SoundController.Instance)
            {
                SoundController.Instance.RemoveQuestsSoundSource(QuestsController.Instance);
            }
            TutorialController.OnLogout();
            if (null != SoundController.Instance)
            {
                SoundController.Instance.RemoveScienceSoundSource(global::AstroLords.Services.BaseService<ScienceService>.instance);
            }
            global::AstroLords.Notifications.NotificationManager.UnRegisterHandlers();
            ProfileController2.OnLogout();
            if (gotoLoginScene)
            {
                SoundController.Reset();
            }
            if (!autologin)
            {
                TutorialOpenBrowserStep.StepShowed = false;
            }
            if (autologin)
            {
                LoginController.MakeNextLoginAutoLogin();
            }
            ChatController.UnSubscribeFromActions();
            Battle.BattleNetworkCommandsProcessor.Destroy();
            PlayerModel.DestroyAll();

            if (FacebookController.Instance != null && FacebookController.Instance.IsInit)
            {
                FacebookController.Instance.Logout(false);
            }

            if (VKController.Instance != null)
            {
                VKController.Instance.LogOut();
            }
            // A one-shot handler that removes itself on the next scene load and destroys the
            // player models again if that scene is "login".
            Scene.OnSceneLoad += HandleOnSceneLoad;

            if (Scene.CurrentScene == "oortCloud")
            {
                global::AstroLords.UI.Oort.OortUiController.Instance.DeallocFromSynch();
            }

            UINotificationController.instance.OnDisable();

            if (gotoLoginScene)
            {
                // Destroy all services and all proxies, because then they will create another set of dependencies on login scene
                AppFacade.DestroyMonoSingleton();

                //Asynchronous load login scene.
                Scene.LoadScene("login", false, true, delegate
                {
                    if (onResponse != null) onResponse(true);
                });    
            }
            // This runs right after the login scene load has started, not after it has finished.
            DailyPrizeController.OnLogout();
        }

        public static void Relogin()
        {
            // A full logout that disconnects, returns to the login scene and makes the next login
            // automatic.
            LogOut(true, true, true);
            LoginController.MakeNextLoginAutoLogin();
        }

        private static void SubscribeServerNotifications()
        {
            NetworkCommandsProcessor.Instance.OnGeneralChangeNotification += OnShipEquipped;
            NetworkCommandsProcessor.Instance.OnBasesLocationChangeNotification += OnBasesLocationChange;
            NetworkCommandsProcessor.Instance.OnAutoEspionagePerformed += MissionController.OnAutoEspionagePerformedNotification;
            NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed += MissionController.OnAutoExplorationPerformedNotification;
        }
        
        private static void UnsubscribeServerNotifications()
        {
            NetworkCommandsProcessor.Instance.OnGeneralChangeNotification -= OnShipEquipped;
            NetworkCommandsProcessor.Instance.OnBasesLocationChangeNotification -= OnBasesLocationChange;
            NetworkCommandsProcessor.Instance.OnAutoEspionagePerformed -= MissionController.OnAutoEspionagePerformedNotification;
            NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed -= MissionController.OnAutoExplorationPerformedNotification;
        }

        private static void HandleOnSceneLoad(string scene)
        {
            Scene.OnSceneLoad -= HandleOnSceneLoad;
            if (scene == "login")
            {
                // A second PlayerModel.DestroyAll, for any players created between LogOut and the
                // arrival of the login scene.
                PlayerModel.DestroyAll();
            }
        }

        /// <summary>
        /// Redirect player to astrolords site.
        /// </summary>
        public static void GoToSite()
        {
            // The address comes from ConfigMaster.LogoutURL and is logged before it opens in the
            // system browser.
            string url;

            url = ConfigMaster.LogoutURL;

            UnityEngine.Debug.Log("Logging out using address " + url);
            UnityEngine.Application.OpenURL(url);
        }

        /// <summary>
        /// Matches a callback that receives raw response bytes and a log string, and only writes
        /// the log.
        /// </summary>
        private static void OnLogoutComplete(byte[] arg1, string arg2)
        {
            UnityEngine.Debug.Log("Logout from site completed, log = " + arg2);
        }
	    /// <summary>
	    /// A capacity of -1 means no limit, so it is never over. For example, with capacity 100 and
	    /// 101 items it is over, and with 100 items it is not.
	    /// </summary>
	    public bool IsOverlimit(EntityCategory resource)
	    {
	        int StorageCapacity = BaseView2.ShownBase.GetStorageCapacity(resource);
	        return StorageCapacity == -1 ? false : BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(resource, BaseView2.ShownBaseId) > StorageCapacity;
	    }

	    /// <summary>
	    /// Same as IsOverlimit but inclusive. With capacity 100 and 100 items it is full, and -1 is
	    /// never full.
	    /// </summary>
	    public bool LimitIsFull(EntityCategory resource)
	    {
	        int StorageCapacity = BaseView2.ShownBase.GetStorageCapacity(resource);
	        return StorageCapacity == -1 ? false : BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(resource, BaseView2.ShownBaseId) >= StorageCapacity;
	    }

	    /// <summary>
	    /// True only for a time still in the future that isn't the long.MaxValue sentinel. For
	    /// example, with a server tick of 500, 600 gives true and 400 gives false.
	    /// </summary>
	    public static bool isShowExpireAtByAsteroidTime(long time)
    {
        return time > AppUtils.serverTick && time != long.MaxValue;
    }

    #endregion

    /// <summary>
    /// Moves one base to a new location sent by the server. The float coordinates are cast to int,
    /// so 12.9 becomes 12 and -3.7 becomes -3. Both the player's base model and the BasesService
    /// entry get the new location.
    /// </summary>
    private static void OnBasesLocationChange(CommandData data)
	    {
	        var outerData = data.GetCommandData("data");
	        long baseId = outerData.GetLong("baseId");
	        CommandData locationData = outerData.GetCommandData("location");
	        var x = (int)locationData.GetFloat("lng");
	        var y = (int)locationData.GetFloat("lat");

	        var locationModel = new OortLocationModel(x, y);
	        var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
            baseModel.UpdateLocation(locationModel);
	        var baseInfo = BasesService.instance.GetBaseInfo(baseId);
            baseInfo.SetLocation(locationModel);

	        AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
	    }
        /// <summary>
        /// Ignores payloads carrying an error. Otherwise it logs out without disconnecting or
        /// changing scene, saves the payload as the next ServerReady data, and reloads the "base"
        /// scene.
        /// </summary>
        public static void SyncFromServerReady(CommandData data)
        {
            if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
            {
                return;
            }

            LogOut(false, gotoLoginScene: false, autologin: true);
            LoginClient.ServerReadyData = data;

            ReenterBaseScene();
        }

        public static void ReenterBaseScene()
        {
            Scene.LoadScene("base", false, true);
        }

        /// <summary>
        /// A missing "clientRole" falls back to GAMER. A missing "clientID" leaves the previous id
        /// in place.
        /// </summary>
        public static void DeserializeClientRoleAndId(CommandData data)
        {
            if (data.ContainsKey("clientRole"))
            {
                AppGlobalVariables.ClientRole = (ClientRoleType)data.GetInt("clientRole");
            }
            else
            {
                AppGlobalVariables.ClientRole = ClientRoleType.GAMER;
            }

            if (data.ContainsKey("clientID"))
            {
                AppGlobalVariables.ClientId = data.GetString("clientID");
            }
        }
    }
}
