/*
 * Drives radar and Oort cloud updates for the current player through static methods and one shared
 * flag. When called, Update acts only while the player views their own base in the oortCloud
 * scene. It then asks for a full radar reload when the single-player period has passed and, after
 * a one-second delay, for the dynamic multiplayer contents when the multiplayer period has passed.
 * Server answers are written into each base's RadarModel. Init and Destroy attach and detach a
 * handler that reloads the radar when auto exploration is activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using AstroLords;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;

namespace AstroLords.OortCloud
{
    public static class OortController2
    {

        #region variabless

        /// <summary>
        /// Set when a multiplayer radar request is scheduled or sent, and cleared in that request's
        /// response callback; while it is set, Update returns at once.
        /// </summary>
        private static bool _radarIsCurrentlyUpdating = false;

        #endregion

        #region startup

        /// <summary>
        /// Clears the flag left from any earlier session, then subscribes; each call adds one
        /// subscription and Destroy removes one, so the two calls should be paired.
        /// </summary>
        public static void Init()
        {
            _radarIsCurrentlyUpdating = false;
            PremiumServicesModel.OnServiceBecomeActive += UpdateViewOnAutoExplorationActivated;
        }

        public static void Destroy()
        {
            PremiumServicesModel.OnServiceBecomeActive -= UpdateViewOnAutoExplorationActivated;
        }
        #endregion

        public static bool PlayerIsInOortCloud
        {
            get
            {
                return ScienceService.instance.PlayerIsInOortCloud;
            }
        }

        #region update

        public static void Update()
        {
            //If player has selected another player skip radar updates.
            if (BaseView2.ShownPlayer.Id != PlayerModel.CurrPlayer.Id)
                return;

            if (!PlayerIsInOortCloud)
            {
                return;
            }

            if (Scene.CurrentSceneName != "oortCloud")
            {
                return;
            }

            // This check comes before both radar checks, so a pending multiplayer request also
            // holds back single-player reloads.
            if (_radarIsCurrentlyUpdating)
                return;

            // Needs a shown base whose starbase is switched on and has a positive radar radius.
            if (BaseView2.ShownBase != null && BaseView2.ShownBase.Starbase.Switch.Enabled && BaseView2.ShownBase.Starbase.RadarRadius > 0)
            {
                // Negative once more than RadarUpdateDuration has passed since the last
                // single-player update: last 10,000, duration 5,000 and tick 16,000 give -1,000,
                // so a reload is sent.
                long diff = BaseView2.ShownBase.Starbase.RadarContents.LastUpdateSingleplayerTime
                    - AppGlobalVariables.ServerTick
                    + OortCloudConfig.Instance.RadarUpdateDuration;
                if (diff < 0)
                {
                    // Marks every base of the player as sent, but only the shown base is reloaded.
                    foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases)
                    {
                        baseModel.Starbase.RadarContents.OnSinglePlayerContentsUpdateSent();
                    }
                    SendUpdateRadarContents(BaseView2.ShownBaseId);
                }
                var diff2 = BaseView2.ShownBase.Starbase.RadarContents.LastUpdateMultiplayerContentTime +
                          ConfigGeneralVisualization.Instance.MultiplayerRadarUpdateDuration;
                // This check doesn't depend on the single-player one, so one call can start both
                // requests.
                if (diff2 < AppGlobalVariables.ServerTick)
                {
                    if (!_radarIsCurrentlyUpdating)
                    {
                        // The id is captured now, so the request goes to this base even if the
                        // shown base changes during the one-second delay.
                        long checkedBaseId = BaseView2.ShownBaseId;
                        MonoBehaviourInstance.ExecuteAfterDelay(1f, () =>
                        {
                            // The base checked above is the one refreshed when the delay fires.
                            SendUpdateRadarMultiplayerContent(checkedBaseId);
                        });
                    }
                    // Set at once rather than when the delayed request starts, so Update returns
                    // early during the delay; the request's response clears it again.
                    _radarIsCurrentlyUpdating = true;
                }
            }
        }

        #endregion

        #region radar2


        /// <summary>
        /// Sends a RadarGetDynamicContent request for the base and applies the answer to that
        /// base's radar if the player still has it. onResponse gets the raw response after the flag
        /// is cleared, whether or not it holds an error.
        /// </summary>
        public static void SendUpdateRadarMultiplayerContent(long baseId, Action<CommandData> onResponse = null)
        {
            // The send time is marked on the requested base, if the player still owns it.
            IReadonlyBaseModel sentBase = PlayerModel.CurrPlayer.GetBaseModel(baseId);
            if (sentBase != null)
                sentBase.Starbase.RadarContents.OnMultiPlayerContentsUpdateSent();
            CommandData request = new CommandData(ServerCommand.RadarGetDynamicContent);
            request.SetLong("baseId", baseId);
            // Set here as well, so a call made outside Update also pauses Update until the answer
            // arrives.
            _radarIsCurrentlyUpdating = true;
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
               {
                   // Cleared before the error check, so an error response does not leave Update
                   // blocked.
                   _radarIsCurrentlyUpdating = false;
                   if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                   {
                       // Looked up again, because the base may be gone by the time the response
                       // arrives.
                       IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);
                       if (baseModel != null)
                       {
                           // Contents are stamped with the server time from the response, not the
                           // local server tick.
                           long newServt = responseData.GetLong("servt");
                           baseModel.Starbase.RadarContents.UpdateRadarMultiplayerContents(responseData, newServt);
                       }
                   }
                   if (onResponse != null)
                   {
                       onResponse(responseData);
                   }                  
               });
        }
        
        /// <summary>
        /// Asks the server to inspect one hex. baseId must name a base of the current player,
        /// because its radar is fetched directly. The hex is marked as under inspection until the
        /// response arrives, and onResponse learns whether exploration data came back.
        /// </summary>
        public static void SendInspectSector(long baseId, long hexId, Action<bool, CommandData> onResponse = null)
        {
            RadarModel radar = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.RadarContents;
            radar.OnHexInspectionStarted(hexId);
            CommandData request = new CommandData(ServerCommand.RadarInspectSector);
            request.SetLong("baseId", baseId);
            request.SetLong("sectorId", hexId);
            NetworkCommandsProcessor.SendToServer(request, (resposeData, requestData) =>
               {
                   bool genInfoFound = false;
                   if (!NetworkCommandsProcessor.ShowErrorIfExists(resposeData))
                   {
                       if (resposeData.ContainsKey("data"))
                       {
                           CommandData rawGenInfo = resposeData.GetCommandData("data");
                           genInfoFound = true;
                           // The result is built against the radar's own hex object for hexId and
                           // stored under that hex.
                           OortEntityModel genInfo = OortEntityModel.Deserialize(rawGenInfo, radar.GetHexById(hexId));
                           radar.AddExplorationResult(genInfo, hexId);
                       }
                   }
                   else
                   {
                       var error = NetworkCommandsProcessor.GetError(resposeData);
                       // For this one error, the whole radar of the base is reloaded through
                       // SendUpdateRadarContents.
                       if(error == "RADAR_SECTOR_NOT_FOUND")
                       {
                           SendUpdateRadarContents(baseId);
                       }
                   }
                   // Runs for every response, success or error, so the inspection mark is always
                   // cleared.
                   radar.OnHexInspectionEnded(hexId);
                   if (onResponse != null)
                   {
                       onResponse(genInfoFound, resposeData);
                   }
               });
        }

        /// <summary>
        /// Uses the radar of the base the mission started from; that base must belong to the
        /// current player.
        /// </summary>
        public static void OnExplorationPerformed(ExplorationMissionInfo mission)
        {
            long baseId = mission.source.id;
            RadarModel radar = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.RadarContents;
            radar.OnHexExploredByMission(mission);
        }
        #endregion radar2

        #region general
        /// <summary>
        /// Called after a radar update to drop asteroids that no base's radar holds any more.
        /// </summary>
        public static void OnRadarUpdated()
        {
            UpdateAsteroidsInRadarRemoving();
        }

        /// <summary>
        /// For each asteroid that OortModel2 lists as in radars, builds a matching
        /// OortAsteroidModel and searches every item of every hex of every base's radar with
        /// Equals; asteroids found nowhere are removed. Does nothing when isOwnNube is set.
        /// </summary>
        private static void UpdateAsteroidsInRadarRemoving()
        {
            if (ScienceService.instance.isOwnNube)
                return;
            
            List<OortAsteroidModel> toRemove = null;
            IEnumerable<DiplomacyBaseInfo> asteroidsInRadars = OortModel2.Instance.AsteroidsInRadars;
            foreach (DiplomacyBaseInfo diplomacyBaseInfo in asteroidsInRadars)
            {
                var oortType = diplomacyBaseInfo.GetOortType();
                OortAsteroidModel asteroid = new OortAsteroidModel(oortType, diplomacyBaseInfo.relationship.getUserName, diplomacyBaseInfo.id, diplomacyBaseInfo.StringId);

                bool found = false;
                var bases = PlayerModel.CurrPlayer.Bases;
                foreach (IReadonlyBaseModel baseModel in bases)
                {
                    RadarModel radar = baseModel .Starbase.RadarContents;
                    foreach (RadarModel.Hex hex in radar.Hexes)
                    {
                        foreach (OortEntityModel item in hex.Items)
                        {
                            if (item.Equals(asteroid))
                            {
                                found = true;
                                // This break leaves only the item loop; the hex and base loops go
                                // on, but found stays true.
                                break;
                            }
                        }
                    }
                }

                if (!found)
                {
                    // The list is created only on the first miss, so a scan without misses
                    // allocates nothing.
                    if (toRemove == null)
                    {
                        toRemove = new List<OortAsteroidModel>();
                    }
                    toRemove.Add(asteroid);
                }
            }

            if (toRemove != null)
            {
                // Removal waits until the scan has ended, so RemoveBaseFromRadar never runs while
                // AsteroidsInRadars is being enumerated.
                foreach (OortAsteroidModel item in toRemove)
                {
                    OortModel2.Instance.RemoveBaseFromRadar(item.Type, item.OwnerName, item.AsteroidId, item.StringId);
                }
            }
        }

        /// <summary>
        /// Reloads one base through LoadBasesData by requesting a single asteroid entity by id,
        /// then hands the radar data of each starbase building to that base's model. onResponse
        /// runs for every response, including errors and data for another base.
        /// </summary>
        public static void SendUpdateRadarContents(long baseId, System.Action onResponse = null)
        {
            UnityEngine.Debug.Log("Update radar using partially unparsed loadbasedata");
            CommandData request = new CommandData(ServerCommand.LoadBasesData);
            System.Collections.ArrayList basesList = new System.Collections.ArrayList();

            CommandData requestedBasesData = new CommandData();
            requestedBasesData.SetString("category", Entity.EntityCategoryToName(EntityCategory.Asteroid));
            requestedBasesData.SetLong("id", baseId);
            basesList.Add(requestedBasesData);

            request.SetArray("requestedEntities", basesList);
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
            {
                System.Collections.ArrayList rawData = NetworkCommandsProcessor.ShowErrorIfExists(responseData) ? null : responseData.GetArray("data");
                // Only the first entry is used, and only when its id matches the requested base;
                // an error, an empty array or a different id skips the update.
                CommandData baseData = rawData != null && rawData.Count > 0 ? rawData[0] as CommandData : null;
                if (baseData != null && baseData.GetLong("id") == baseId)
                {
                    System.Collections.ArrayList buildsInfoList = baseData.GetArray("buildings");
                    foreach (CommandData buildData in buildsInfoList)
                    {
                        EntityType type = (EntityType)buildData.GetInt("buildingType");
                        // Radar data is read only from starbase building types.
                        if (!StarbaseModel.IsStarbase(type))
                            continue;
                        CommandData radarData = buildData.GetCommandData("radar");
                        StarbaseModel starbaseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase as StarbaseModel;
                        // Contents are stamped with the local server tick, while the multiplayer
                        // path uses servt from the response.
                        starbaseModel.UpdateRadar(radarData, AppGlobalVariables.ServerTick);
                    }
                }
                if (onResponse != null)
                {
                    onResponse();
                }
            });
        }

        /// <summary>
        /// Reacts only to the auto exploration service: reloads the radar of the base that service
        /// belongs to, then redraws the radar view if one exists.
        /// </summary>
        private static void UpdateViewOnAutoExplorationActivated(string activatedPremiumServiceName)
        {
            if (activatedPremiumServiceName != PremiumServicesConfig.AutoExplorationServiceName)
            {
                return;
            }

            // Takes the first service registered under that name and reads its base id.
            BaseRelatedPremiumService autoExplorationService = BaseModel.PremiumServices.GetServices(activatedPremiumServiceName).First() as BaseRelatedPremiumService;
            SendUpdateRadarContents(autoExplorationService.BaseId, () =>
            {
                if (OortView2.Instance != null)
                {
                    OortView2.Instance.UpdateRadarView();
                }
            });
        }

        /// <summary>
        /// Sorts the entries of the data array by type into nebulas and trade stations and ignores
        /// every other type, then hands both lists to OortModel2. Both update calls run even when a
        /// list is empty.
        /// </summary>
        public static void DeserializeNebulasTradeStations(CommandData data)
        {
            List<OortNebulaModel> nebulaList = new List<OortNebulaModel>();
            List<OortTradeStationModel> tradeStationList = new List<OortTradeStationModel>();
            var sectorData = data.GetArray("data");
            foreach (CommandData nebulaRawData in sectorData)
            {
                var type = EnumUtils.parse<OortEntityType>(nebulaRawData.GetInt("type"));
                if (type == OortEntityType.NEBULA)
                {
                    OortNebulaModel nebula = OortNebulaModel.DeserializeNebula(nebulaRawData);
                    nebulaList.Add(nebula);
                }
                if (type == OortEntityType.TRADE_STATION)
                {
                    OortTradeStationModel tradeStation = OortTradeStationModel.DeserializeTradeStation(nebulaRawData);
                    tradeStationList.Add(tradeStation);
                }
            }
            OortModel2.Instance.UpdateNebulas(nebulaList);
            OortModel2.Instance.UpdateTradeStations(tradeStationList);
        }

        #endregion
    }
}
