/*
 * Keeps a client-side cache of Oort cloud objects (nebulas and trade stations) keyed by id, and
 * sends the player's Oort commands to the server. startMonitoring registers a handler for
 * cloud-change notifications and requests the full object list. Both the full response and the
 * change notifications feed addOortObject, and each ends by raising OnOortObjectsUpdated.
 * _isNeedMonitoring remembers a monitoring request so OnLogin can clear the cache and start again
 * after a login. A second cache maps player-and-base keys to nube state and radius;
 * oortRadiusByBase fills it and the radar checks read it.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.OortCloud;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Notifications;
using AstroLords.OortCloud;
using AstroLords.Player;
using Astrolords.Datatypes;
using Astrolords.Protocol;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Services
{
    public class OortService : BaseService<OortService>
    {
        /// <summary>
        /// Set by startMonitoring even before login is accepted, so OnLogin knows to register and
        /// fetch once the session is ready; stopMonitoring and Dealloc clear it.
        /// </summary>
        private bool _isNeedMonitoring = false;

        public static Action OnOortObjectsUpdated;

        /// <summary>
        /// Keyed by the "id" string from the server data; Dealloc sets it to null, and
        /// addOortObject checks for that.
        /// </summary>
        private Dictionary<string, DynamicSectorEntity> _oortObjects = new Dictionary<string, DynamicSectorEntity>();
        /// <summary>
        /// Keyed by StringUtils.keyByParams(player name, base id); oortRadiusByBase is the only
        /// place that creates or updates entries.
        /// </summary>
        private Dictionary<String, OortBaseRadius> _oortRadiusesMap = new Dictionary<String, OortBaseRadius>();

        public OortService()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void OnLogin()
        {
            base.OnLogin();

            if (!_isNeedMonitoring)
            {
                return;
            }

            // Stopping first unregisters any earlier handler, and clearing drops the old session's
            // objects so the fresh OortGetObjects response rebuilds the cache; startMonitoring
            // sets the flag back to true.
            stopMonitoring();
            _oortObjects.Clear();
            startMonitoring();
        }

        public override void Dealloc()
        {
            base.Dealloc();
            stopMonitoring();
            _isNeedMonitoring = false;
            _oortObjects.Clear();
            _oortObjects = null;
        }

        public void startMonitoring()
        {
            _isNeedMonitoring = true;

            // Before login is accepted only the flag is recorded, and OnLogin finishes the start
            // later.
            if (!_isLoginAccept)
            {
                return;
            }

            // The handler is registered before the full fetch, so changes that arrive while the
            // list is loading are also applied; addOortObject skips ids that are already cached.
            CommandProcessor.Instance.RegisterHandler(ServerCommand.OortNotificationChangeCloud, new CommandHandler<EmptyNotification>(onOortObjectsChanged));
            OortGetObjects();
        }

        public void stopMonitoring()
        {
            _isNeedMonitoring = false;
            // Leaves the cached objects in place; callers that need an empty cache clear it
            // themselves, as OnLogin and Dealloc do.
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.OortNotificationChangeCloud);
        }

        #region [ Oort Nubes ]

        public bool isMyOorRadiusIsNube
        {
            get
            {
                if (!AppUtils.isExistCurrentUser || BasesService.instance.CurrentBase == null)
                {
                    return false;
                }

                // Only reads the cache, so this stays false for a base until oortRadiusByBase has
                // run for the current player's current base.
                String key = StringUtils.keyByParams(PlayerModel.CurrPlayer.Name, BasesService.instance.CurrentBase.id);

                if (_oortRadiusesMap.ContainsKey(key) && _oortRadiusesMap[key].isNube)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the cached radius for the owner-and-base key, creating or refreshing the entry
        /// first. The nube flag comes from the local player's ScienceService.isOwnNube for every
        /// base, except that a TRADE_STATION relationship forces it to false. Example: an entry
        /// cached with isNube true gets, on a later call where the flag is false, isNube false and
        /// a radius recomputed by OortUtils.radiusByNube(false).
        /// </summary>
        public float oortRadiusByBase(DiplomacyBaseInfo baseInfo)
        {
            Boolean isNube = ScienceService.instance.isOwnNube;

            if (baseInfo.relationship.relationship == DiplomacyRelationship.TRADE_STATION)
            {
                isNube = false;
            }

            String key = StringUtils.keyByParams(baseInfo.relationship.userName, baseInfo.id);

            if (!_oortRadiusesMap.ContainsKey(key))
            {
                _oortRadiusesMap.Add(key, new OortBaseRadius(isNube, OortUtils.radiusByNube(isNube)));
            }

            if (_oortRadiusesMap[key].isNube != isNube)
            {
                _oortRadiusesMap[key].isNube = isNube;
                _oortRadiusesMap[key].radius = OortUtils.radiusByNube(isNube);
            }

            return _oortRadiusesMap[key].radius;
        }

        /// <summary>
        /// False when either base is null. The distance passed on is the RadarRadius of myBase's
        /// star base as held in BasesService. It is 0 when the current player's own radius is a
        /// nube, when myBase is not in BasesService.Bases, or when it has no star base. Both bases
        /// are compared by ShownLocationInfo.
        /// </summary>
        public bool isAcceptBasesByRadarRange(BaseInfo myBase, BaseInfo targetBase)
        {
            if (myBase == null || targetBase == null)
            {
                return false;
            }

            Int32 distance = !isMyOorRadiusIsNube && BasesService.instance.Bases.ContainsKey(myBase.id) && (BasesService.instance.Bases[myBase.id].starBase != null)
                    ? BasesService.instance.Bases[myBase.id].starBase.RadarRadius
                    : 0;

            return OortUtils.isAcceptByRadarRange(myBase.ShownLocationInfo, targetBase.ShownLocationInfo, distance);
        }

        #endregion
        #region [ Oort Cloud ]

        /// <summary>
        /// Returns the service's own dictionary instance, so callers see later additions and
        /// removals; after Dealloc it is null.
        /// </summary>
        public Dictionary<String, DynamicSectorEntity> oortObjects
        {
            get { return _oortObjects; }
        }

        #endregion

        public AsyncToken makeManeuver(long baseId, IReadonlyManeurModel maneuver)
        {
            return Command.ExecuteWithUIResponder(new OortMakeManeuverCommand(baseId, maneuver), null);
        }

        public AsyncToken accelerateManeuver(long baseId)
        {
            return Command.ExecuteWithUIResponder(new OortAccelerateManeuverCommand(baseId), null);
        }

        public AsyncToken OortGetData()
        {
            return Command.ExecuteWithUIResponder(new OortGetDataCommand(), null);
        }

        /// <summary>
        /// Always moves the current base, so BasesService.instance.CurrentBase must be set or
        /// reading its id throws.
        /// </summary>
        public AsyncToken TeleportBase(BaseLocationInfo location)
        {
            return Command.ExecuteWithUIResponder(new TeleportBaseCommand(BasesService.instance.CurrentBase.id, location), null);
        }

        public AsyncToken CreateAI(BaseLocationInfo location, int trit)
        {
            return Command.ExecuteWithUIResponder(new CreateAICommand(location, trit), null);
        }

        /// <summary>
        /// Picks a random cached nebula. When the pick is null, it returns a new CommandAsyncToken
        /// without sending any command, so callers still get a token.
        /// </summary>
        public AsyncToken TeleportToNebula()
        {
            NebulaInfo nebula = (NebulaInfo)ArrayUtils.rndObjectInArray(DictionaryUtils.filterToListByType<NebulaInfo>(_oortObjects).ToArray());

            if (nebula == null)
            {
                return new CommandAsyncToken();
            }

            return TeleportBase(nebula.location);
        }

        /// <summary>
        /// Same pattern as TeleportToNebula, over the cached trade stations.
        /// </summary>
        public AsyncToken TeleportToTradeStation()
        {
            TradeStationInfo tradeStation = (TradeStationInfo)ArrayUtils.rndObjectInArray(DictionaryUtils.filterToListByType<TradeStationInfo>(_oortObjects).ToArray());

            if (tradeStation == null)
            {
                return new CommandAsyncToken();
            }

            return TeleportBase(tradeStation.location);
        }

        /// <summary>
        /// The token is not returned; results arrive only through onOortGetObjects.
        /// </summary>
        public void OortGetObjects()
        {
            var asyncToken = Command.ExecuteWithUIResponder(new OortGetObjectsCommand(), null);
            asyncToken.AddResponder<Response>(onOortGetObjects, null);
        }

        public AsyncToken CreateManeuverToSpecificPoint(long baseId, IReadonlyOortLocationModel location, bool isAccelerated)
        {
            return Command.ExecuteWithUIResponder(new CreateManeuverToSpecificPointCommand(baseId, location, isAccelerated), null);
        }

        /// <summary>
        /// The payload holds "nebulas" and "tradeStations" sections, each with "created" object
        /// data and "removed" ids. Created items go through addOortObject, so known ids are not
        /// replaced, and removed ids missing from the cache are skipped.
        /// </summary>
        private void onOortObjectsChanged(EmptyNotification notification)
        {
            notification.data = notification.data.GetCommandData("data");

            //NEBULAS
            CommandData nebulaData = notification.data.GetCommandData("nebulas");
            var addedNebulas = nebulaData.GetArray("created");

            foreach (CommandData itemData in addedNebulas)
            {
                addOortObject(itemData);
            }

            var removedNebulas = nebulaData.GetArray("removed");

            foreach (string nebulaId in removedNebulas)
            {
                if (!_oortObjects.ContainsKey(nebulaId))
                {
                    continue;
                }
                _oortObjects.Remove(nebulaId);
            }

            //TRADE STATIONS
            CommandData tradeStationData = notification.data.GetCommandData("tradeStations");
            var addedTradeStations = tradeStationData.GetArray("created");

            foreach (CommandData itemData in addedTradeStations)
            {
                addOortObject(itemData);
            }

            var removedTradeStations = tradeStationData.GetArray("removed");

            foreach (string nebulaId in removedTradeStations)
            {
                if (!_oortObjects.ContainsKey(nebulaId))
                {
                    continue;
                }
                _oortObjects.Remove(nebulaId);
            }

            // Raised once per notification, after both sections are applied.
            if (OnOortObjectsUpdated != null)
            {
                OnOortObjectsUpdated();
            }
        }

        private void onOortGetObjects(Response response)
        {
            var items = response.data.GetArray("data");

            foreach (CommandData itemData in items)
            {
                addOortObject(itemData);
            }

            // Besides filling this service's cache, the whole response is also handed to
            // OortController2.DeserializeNebulasTradeStations.
            OortController2.DeserializeNebulasTradeStations(response.data);


            if (OnOortObjectsUpdated != null)
            {
                OnOortObjectsUpdated();
            }
        }

        /// <summary>
        /// Adds only new ids: existing entries are kept as they are, not updated, and items whose
        /// type does not parse to a known entity are dropped. Returns early once Dealloc has nulled
        /// the dictionary.
        /// </summary>
        private void addOortObject(CommandData itemData)
        {
            if (_oortObjects == null)
            {
                return;
            }

            string key = itemData.GetString("id");

            if (_oortObjects.ContainsKey(key))
            {
                return;
            }

            DynamicSectorEntity item = parseSectorItem(itemData);

            if (item == null)
            {
                return;
            }

            _oortObjects.Add(key, item);
        }

        /// <summary>
        /// Maps the "type" int to OortEntityType. Nebulas get their width and height in km from
        /// OortCloudConfig.nebulasMapConfig keyed by nebulaType, whose indexer throws for a missing
        /// key. Any other type returns null.
        /// </summary>
        private DynamicSectorEntity parseSectorItem(CommandData itemData)
        {
            OortEntityType type = EnumUtils.parse<OortEntityType>(itemData.GetInt("type"));

            switch (type)
            {
                case OortEntityType.NEBULA:
                    {
                        NebulaInfo nebula = new NebulaInfo(itemData);
                        NebulaConfigInfo config = ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig[nebula.nebulaType];
                        nebula.widthInKm = config.widthInKm;
                        nebula.heightInKm = config.heightInKm;
                        return nebula;
                    }
                case OortEntityType.TRADE_STATION:
                    {
                        TradeStationInfo tradeStation = new TradeStationInfo(itemData);
                        return tradeStation;
                    }
            }
            return null;
        }
    }
}
