/*
 * Builds LoadBasesData requests that ask the server for chosen parts of the current player's data,
 * then feeds partial replies back into the client model. Each public helper lists (category, id,
 * config) entries. SendUpdateEntities turns them into request items, keeps them with the caller's
 * handler, and OnSyncResponse pairs each reply item with its entry by position. Replies not marked
 * partial skip the per-entry updates and go straight to the handler. Command here is an alias for
 * NetworkCommandsProcessor.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Player;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;
using UnityEngine;

using Command = Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor;

public class SyncCommand
{
    public const bool QuestsAnticipationSync = true;

    public static string UserStorageConfig = "storage";
    /// <summary>
    /// Has the same text as UserStorageConfig. OnSyncResponse therefore tells base storage from
    /// user storage by the entry's category, not by this string.
    /// </summary>
    private static string AsteroidStorageConfig = "storage";
    private static string BuffsConfig = "buffs";
    private static string FractionConfig = "fraction";
    private static string ClanConfig = "clan";
    private static string BasesPositions = "basesPosition";

    /// <summary>
    /// An Id of -1 leaves the id out of the request. A null or empty Config leaves the config out,
    /// and for an Asteroid entry that means the whole base is requested.
    /// </summary>
    private struct RequestedEntity
    {
        public EntityCategory Category;
        public long Id;
        public string Config;

        public RequestedEntity(EntityCategory category, long id, string config)
        {
            Category = category;
            Id = id;
            Config = config;
        }
    }

    private struct RequestData
    {
        public List<RequestedEntity> Entities;
        public NetworkCommands.SendToServerResponseDelegate ResponseHandler;

        public RequestData(List<RequestedEntity> entities, NetworkCommands.SendToServerResponseDelegate responseHandler)
        {
            Entities = entities;
            ResponseHandler = responseHandler;
        }
    }

    /// <summary>
    /// Every SendUpdateEntities call appends its request here, at the moment the request is sent.
    /// </summary>
    private static List<RequestData> _sentRequests = new List<RequestData>();

    /// <summary>
    /// Passes a null entity list, so the request carries an empty requestedEntities array.
    /// </summary>
    public static void Send( NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        Debug.Log("send sync");
        SendUpdateEntities(null, responseHandler);
    }

    /// <summary>
    /// Outside a battle this syncs right away. Inside one it calls
    /// BattleClient.LoadbaseDataAfterLeavingBattle instead of sending.
    /// </summary>
    public static void SendOrQueue()
    {
        if (!BattleClient.BattleEntered)
        {
            Send();
        }
        else
        {
            BattleClient.LoadbaseDataAfterLeavingBattle();
        }
    }

    /// <summary>
    /// With no current player, the handler is called with two nulls and nothing is sent. Otherwise
    /// the generals from the reply are stored under the current player's id, and the captains popup
    /// is notified.
    /// </summary>
    public static void SendUpdateGenerals(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        if (AstroLords.Player.PlayerModel.CurrPlayer == null)
        {
            if(responseHandler != null)
            {
                responseHandler(null, null);
            }
            return;
        }

        var requestData = new CommandData(ServerCommand.HangarGetLords);
        
        Command.SendToServer(requestData, (responseData, _) =>
        {
            BaseModel.DeserializeGenerals(responseData, PlayerModel.CurrPlayer.Id);
            SendMissionWithCaptainsPopup.OnGetGenerals();
        }, responseHandler);
    }

    /// <summary>
    /// Only -1 is left out of the request, so -2 is sent as an id. SendUpdateBasesLocations sends
    /// the same config with no id. OnSyncResponse applies nothing for BasesPositions items, so only
    /// the handler sees this data.
    /// </summary>
    public static void SendAnticipateNotifications(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
            new RequestedEntity(EntityCategory.User, -2, BasesPositions),
        }, responseHandler);
    }

    /// <summary>
    /// Uses the server-ready command instead of LoadBasesData and takes no handler. The reply goes
    /// to BaseModel.SyncFromServerReady, and the send is queued behind the condition that no battle
    /// is entered.
    /// </summary>
    public static void SendUpdateEverything()
    {
        GameController.ExecuteAfterConditionSatisfied(() => !BattleClient.BattleEntered, () => {
            Debug.Log("send sync everything");
            var requestData = Command.GetSendServerReadyCommand();
            Command.SendToServer(requestData, (response, _) =>
            {
                BaseModel.SyncFromServerReady(response);
            });
        });
    }

    public static void SendUpdateBasesLocations(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
			new RequestedEntity(EntityCategory.User, -1, BasesPositions),
        }, responseHandler);
    }

    public static void SendUpdateBuffs(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
			new RequestedEntity(EntityCategory.User, -1, BuffsConfig),
        }, responseHandler);
    }

    public static void SendUpdateUserStorage(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
            new RequestedEntity(EntityCategory.User, -1, UserStorageConfig),
        }, responseHandler);
    }

    public static void SendUpdateBaseStorage(long baseId, NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
            new RequestedEntity(EntityCategory.Asteroid, baseId, AsteroidStorageConfig),
        }, responseHandler);
    }

    public static void SendUpdateBase(long baseId, NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
            new RequestedEntity(EntityCategory.Asteroid, baseId, null),
        }, responseHandler);
    }

    public static void SendUpdateClan(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
			new RequestedEntity(EntityCategory.User, -1, ClanConfig),
        }, responseHandler);
    }

    public static void SendUpdateFraction(NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
			new RequestedEntity(EntityCategory.User, -1, FractionConfig),
		}, responseHandler);
    }

    public static void SendUpdateBaseStorageAndUserStorageByBase(long baseId, NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> {
            new RequestedEntity(EntityCategory.Asteroid, baseId, AsteroidStorageConfig),
            new RequestedEntity(EntityCategory.User, -1, UserStorageConfig),
        }, responseHandler);
    }

    /// <summary>
    /// Looks up the base through BaseView2.ShownPlayer, then requests the same pair of storages as
    /// SendUpdateBaseStorageAndUserStorageByBase.
    /// </summary>
    public static void SendUpdateBaseStorageAndUserStorageByBuilding(long buildingId, NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        long baseId = BaseView2.ShownPlayer.GetBaseIdByBuildingId(buildingId) ;

        SendUpdateBaseStorageAndUserStorageByBase(baseId, responseHandler);
    }
    /// <summary>
    /// For example, SendUpdateBaseStorage(42) produces one item holding the Asteroid category name,
    /// id 42 and config "storage". With a null list the array is sent empty.
    /// </summary>
    private static void SendUpdateEntities(List<RequestedEntity> entitiesToUpdate,
        NetworkCommands.SendToServerResponseDelegate responseHandler = null)
    {
        var requestData = new CommandData(ServerCommand.LoadBasesData);
        var requestedEntitiesArray = new ArrayList();

        if (entitiesToUpdate != null)
        {
            for(int i = 0; i < entitiesToUpdate.Count; i++)
            {
                CommandData requestedEntityData = new CommandData();
                requestedEntityData.SetString("category", Entity.EntityCategoryToName(entitiesToUpdate[i].Category));
                if (entitiesToUpdate[i].Id != -1)
                {
                    requestedEntityData.SetLong("id", entitiesToUpdate[i].Id);
                }
                if (!string.IsNullOrEmpty(entitiesToUpdate[i].Config))
                {
                    requestedEntityData.SetString("config", entitiesToUpdate[i].Config);
                }
                requestedEntitiesArray.Add(requestedEntityData);
            }
        }
        requestData.SetArray("requestedEntities", requestedEntitiesArray);
        // The struct keeps the same list the items were built from, so reply item i can be matched
        // to entry i in request order.
        var requestDataStruct = new RequestData(entitiesToUpdate, responseHandler);
        // The callback captures this struct, so each reply is handled against the entries and
        // handler of its own request.
        Command.SendToServer(requestData, (responseData, _) => OnSyncResponse(responseData, requestDataStruct));
        _sentRequests.Add(requestDataStruct);
    }

    /// <summary>
    /// A reply with no isPartial key, or with isPartial false, only reaches the handler. For a
    /// partial reply, data[i] is applied according to Entities[i], so the server must return items
    /// in request order and at least as many as were requested. An item that is not CommandData
    /// becomes null through the as cast.
    /// </summary>
    private static void OnSyncResponse(CommandData responseData, RequestData requestData)
    {
        if (responseData.ContainsKey("isPartial") == false || responseData.GetBool("isPartial") == false)
        {
            if(requestData.ResponseHandler != null)
            {
                requestData.ResponseHandler(responseData, null);
            }
            return;
        }
        {
            ArrayList array = responseData.GetArray("data");
            for (int i = 0; i < requestData.Entities.Count; i++)
            {
                CommandData data = array[i] as CommandData;
                switch (requestData.Entities[i].Category)
                {
                    case EntityCategory.User:
                        // Picks the update by config string. A BasesPositions item falls into an
                        // empty branch and changes nothing.
                        if(requestData.Entities[i].Config == ClanConfig)
                        {
                            AstroLords.Clans.ClanController.UpdateClan(data);
                        }
                        else if(requestData.Entities[i].Config == FractionConfig)
                        {
                            AstroLords.Fractions.FractionController.UpdateFraction(data, PlayerModel.CurrPlayer.Id);
                        }
                        else if(requestData.Entities[i].Config == UserStorageConfig)
                        {
                            // User storage is applied with true and base id -1. The asteroid
                            // branch below passes false and the real base id.
                            BaseModel.UpdateUserStorageFromCommandData(data, true, -1, PlayerModel.CurrPlayer.Id);
                        }
                        else if (requestData.Entities[i].Config == BuffsConfig)
                        {
                            AstroLords.Buffs.BuffsDeserializer.UpdateBuffs(data, PlayerModel.CurrPlayer.Id);
                        }
                        else if (requestData.Entities[i].Config == BasesPositions)
                        {
                        }
                        break;
                    case EntityCategory.Building:
                        Debug.Log("Building update not impelmented");
                        break;
                    case EntityCategory.Asteroid:
                        long baseId = requestData.Entities[i].Id;
                        if (requestData.Entities[i].Config == AsteroidStorageConfig)
                        {
                            BaseModel.UpdateUserStorageFromCommandData(data, false, baseId, PlayerModel.CurrPlayer.Id);
                        }
                        else if (string.IsNullOrEmpty(requestData.Entities[i].Config))
                        {
                            // An entry with no config means the whole base was requested, so the
                            // base is rebuilt from the item using the entry's id.
                            AstroLords.Base.BaseModelDeserializer.UpdateBaseFromCommandData(requestData.Entities[i].Id, data);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        // Runs after every entry is applied, so the handler sees the updated model.
        if(requestData.ResponseHandler != null)
        {
            requestData.ResponseHandler(responseData, null);
        }
    }
}
