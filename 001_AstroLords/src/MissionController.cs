/*
 * Static mission helpers shared across the game. They compute the buffed mission slot limit and
 * apply server notifications that add batches of auto missions. They also run a per-base queue
 * that sends a storage sync once an entry has waited long enough, one base per `Update` call. The
 * remaining helpers fetch the attackers and defenders of a mission battle, and join a mission
 * battle after leaving any current battle. `Update` must be called regularly for queued syncs to
 * be sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class MissionController
{
    /// <summary>
    /// Compared against `AppGlobalVariables.ServerTick` differences, so it uses the same unit as
    /// that tick.
    /// </summary>
    const long SyncExplorersUpdateInterval = 3000;

    /// <summary>
    /// Maps a base id to the server tick when it was first queued; shared static state across all
    /// callers.
    /// </summary>
    static Dictionary<long, long> _enqueuedSyncPilotTimesByBaseIds = new Dictionary<long, long>();

    #region Buffs

    public static int CalcMissionsLimit(long playerId)
    {
        // Starts from the configured slot limit and applies buffs under the "MISSION/SLOT_LIMIT"
        // key for the given player.
        BuffableInt limit = new BuffableInt(ConfigController.Instance.getConfig<MissionConfig>().missionSlotsLimit, "MISSION/SLOT_LIMIT", playerId, new PredicatesCollection());
        // The value is read before `Destroy`, and the temporary buffable object is not kept.
        int result = limit.Value;
        limit.Destroy();

        return result;
    }
    #endregion

    #region Commands

    // MASSIVE AUTO MISSIONS  *******************
    public static void OnAutoEspionagePerformedNotification(CommandData data)
    {
        OnMissionsAddedNotification(data);
    }

    public static void OnAutoExplorationPerformedNotification(CommandData data)
    {
        OnMissionsAddedNotification(data);
    }

    static void OnMissionsAddedNotification(CommandData data)
    {
        // An error response stops processing, so no missions are added.
        if (NetworkCommandsProcessor.ShowErrorIfExists(data))
            return;

        ArrayList missions = data.GetArray("missions");
        foreach (CommandData missionData in missions)
            PlayerModel.CurrPlayer.Missions.addMission(missionData);

        // Statistics and listeners are refreshed once per batch, and not at all for an empty list.
        if (missions.Count > 0)
        {
            PlayerModel.CurrPlayer.Missions.calculateStatisticsAndFindNextLoadMission();
            PlayerModel.CurrPlayer.Missions.fireNotification(null);
        }
    }
    // ******************************************
    // Sync  ************************************
    public static void Update()
    {
        UpdateSyncExplorers();
    }

    public static void EnqueueSyncExplorers(long baseId)
    {
        // Repeated enqueues for the same base keep the first tick, so the wait is counted from the
        // first request.
        if (!_enqueuedSyncPilotTimesByBaseIds.ContainsKey(baseId))
            _enqueuedSyncPilotTimesByBaseIds.Add(baseId, AppGlobalVariables.ServerTick);
    }

    static void UpdateSyncExplorers()
    {
        long enqueuedToSyncBaseId = -1;
        foreach (KeyValuePair<long, long> pair in _enqueuedSyncPilotTimesByBaseIds)
        {
            // An entry qualifies once it is strictly older than the interval. Example: queued at
            // 10000, it is sent when ServerTick is 13001, not at 13000.
            if (pair.Value < (AppGlobalVariables.ServerTick - SyncExplorersUpdateInterval))
                enqueuedToSyncBaseId = pair.Key;
        }

        if (enqueuedToSyncBaseId == -1)
            return;

        // Removal happens after the loop, because changing the dictionary inside the `foreach`
        // would throw `InvalidOperationException`.
        _enqueuedSyncPilotTimesByBaseIds.Remove(enqueuedToSyncBaseId);
        SyncCommand.SendUpdateBaseStorage(enqueuedToSyncBaseId);
    }
    // ******************************************


    public static void SendGetCaptainsInMissionBattleLobby(string                                      id,
                                                           Action<bool, 
                                                               List<LordInfo>,
                                                               List<LordInfo>> onResponse)
    {
        // The lobby request is sent inside the join callback, so it runs only after the join
        // attempt completes.
        SameBalancerJoiner.Join(id,
                         delegate(bool joinSameBalancerSuccess)
                         {
                             CommandData c = new CommandData(ServerCommand.MissionGetLordsInvolvedToBattle);
                             c.SetString("missionId", id);
                             NetworkCommandsProcessor.SendToServer(c,
                                                                   (responseData, requestData) =>
                                                                   {
                                                                       bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                                                                       // On failure the callback gets false and null lists;
                                                                       // `onResponse` may be null throughout.
                                                                       if (!success)
                                                                       {
                                                                           if (onResponse != null)
                                                                               onResponse(false, null, null);

                                                                           return;
                                                                       }

                                                                       List<LordInfo> attackers = new List<LordInfo>();
                                                                       List<LordInfo> defenders = new List<LordInfo>();

                                                                       CommandData missionInfo = responseData.GetCommandData("data");
                                                                       ArrayList     attackersData = missionInfo.GetArray("attackers");
                                                                       foreach (CommandData attackerData in attackersData)
                                                                       {
                                                                           LordInfo lord = new LordInfo(attackerData);
                                                                           // Own lords are replaced by the player's own general
                                                                           // object with the same id. Other lords are limited
                                                                           // to captain-calculated buffs.
                                                                           if (lord.IsOwn)
                                                                               lord = PlayerModel.CurrPlayer.GetGeneralById(lord.Id, false);
                                                                           else
                                                                               lord.SetUseOnlyCaptainCalculatedBuffs();

                                                                           attackers.Add(lord);
                                                                       }

                                                                       ArrayList defendersData = missionInfo.GetArray("defenders");
                                                                       foreach (CommandData defenderData in defendersData)
                                                                       {
                                                                           LordInfo lord = new LordInfo(defenderData);
                                                                           if (lord.IsOwn)
                                                                               lord = PlayerModel.CurrPlayer.GetGeneralById(lord.Id, false);
                                                                           else
                                                                               lord.SetUseOnlyCaptainCalculatedBuffs();

                                                                           defenders.Add(lord);
                                                                       }

                                                                       if (onResponse != null)
                                                                           onResponse(true, attackers, defenders);
                                                                   }
                                                                  );
                         },
                         true);
    }

    public static void SendJoinMissionBattle(long        captainId,
                                             string      missionId,
                                             Action<bool> onResponse)
    {
        // An id of -1 means joining without a captain. Any other id first leaves a running battle,
        // then joins.
        if (captainId != -1)
        {
            bool wasInBattle = BattleClient.BattleEntered;
            ExitBattleAndExecute(delegate
                                 {
                                     SendJoinMissionBattlePrivate(captainId, missionId, onResponse);

                                     // The advisor alert is raised only when a battle was actually
                                     // left to enter this one.
                                     if (wasInBattle)
                                         AdvisorNotificationController.Instance.OnAlertShown("EXIT_BATTLE_TOENTER_OTHER_BATTLE");
                                 });
            
            return;
        }

        SendJoinMissionBattlePrivate(captainId, missionId, onResponse);
    }

    public static void SendJoinMissionBattlePrivate(long        captainId,
                                                    string      missionId,
                                                    Action<bool> onResponse)
    {
        // Records the selection locally before the request is sent, whatever the server answers.
        PlayerModel.CurrPlayer.Missions.AddMissionJoinBattleSelection(missionId, captainId != -1);
        
        CommandData c = new CommandData(ServerCommand.MissionJoinBattle);

        // `lordId` is sent only for a real captain, so a request without a captain carries just
        // `missionId`.
        if (captainId != -1)
            c.SetLong("lordId", captainId);

        c.SetString("missionId", missionId);
        NetworkCommandsProcessor.SendToServer(c,
                                              (responseData, requestData) =>
                                              {
                                                  if (onResponse != null)
                                                      onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                                              }
                                             );
    }

    static void ExitBattleAndExecute(Action onBattleLeft)
    {
        // Outside a battle the action runs at once. Otherwise it is handed to `ActivateAndLeave`
        // to run after leaving.
        if (!BattleClient.BattleEntered)
        {
            if (onBattleLeft != null)
                onBattleLeft();
            return;
        }
        
        BattleClient.ActivateAndLeave(onBattleLeft);
    }

    #endregion Commands
}
