/*
 * Runs the client side of arena battle lobbies: it builds server commands to create, join, leave,
 * ready, unready, invite and kick, and sends each through NetworkCommandsProcessor with a response
 * handler and a completion callback. Successful results are applied to the static ArenaModel,
 * whose JoinedBattle is the shared state almost every method reads. A few static flags (kicking,
 * leaving, rejoining, start-immediately sent, getting unready) keep duplicate requests from going
 * out while one is pending. OnLogin subscribes to pushed invitations and OnLogout removes them.
 * Update, when polled, expires battles, re-kicks, recomputes State, auto-starts, syncs available
 * battle types and unreadies when the team shrinks. A backtracking search decides whether lobby
 * groups can be split into big enough teams.
 */
using AstroLords.Arena;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.QuestVisualization;
using AstroLords.Quests;
using AstroLords.Units;
using Arena;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstroLords.Settings;

public static class ArenaController
{
    /// <summary>
    /// Set just before a start-immediately request is sent and cleared in its response handler;
    /// UpdateStartImmediatelyOnClient checks it so no second request goes out while one is pending.
    /// </summary>
    private static bool _startImmediatelySent;
    /// <summary>
    /// True from KickPrivate sending a kick until OnKickResponse runs; UpdateKicking sends no
    /// further kicks while it is set, so at most one automatic kick is in flight.
    /// </summary>
    private static bool IsKicking;

    #region battle type validation
    /// <summary>
    /// Only the four team-deathmatch variants return true; every other BattleType returns false.
    /// </summary>
    public static bool BattleTypeIsTDMMod(BattleType type)
    {
        return
            type == BattleType.TeamDeathMatch ||
            type == BattleType.TeamDeathMatch1 ||
            type == BattleType.TeamDeathMatch2 ||
            type == BattleType.TeamDeathMatch3;
    }

    #endregion

    /// <summary>
    /// Resets the arena model and hooks OnInviteReceived to both battle and team invitations. Pair
    /// each call with OnLogout, because += adds the handler again on every call and invitations
    /// would then be added more than once.
    /// </summary>
    public static void OnLogin()
    {
        ArenaModel.Reset();
        NetworkCommandsProcessor.Instance.OnInviteToBattleResponse += OnInviteReceived;
        NetworkCommandsProcessor.Instance.OnInviteToTeamResponse += OnInviteReceived;
    }

    public static void OnLogout()
    {
        NetworkCommandsProcessor.Instance.OnInviteToBattleResponse -= OnInviteReceived;
        NetworkCommandsProcessor.Instance.OnInviteToTeamResponse -= OnInviteReceived;
        // Drops the joined battle without refunding the bet; through SetJoinedBattle this also
        // unsubscribes the pushed player-list handler.
        RemoveJoinedBattle(false);
    }

    #region try join/create battle response

    /// <summary>
    /// Creates a single battle or, with createTeam, a team lobby. The respawn mode comes from the
    /// auto-join config for this vsAliens and type pair and is captured so the local model built in
    /// OnCreateBattleResponse matches the request. The first callback builds the model and the
    /// second only reports success to the caller.
    /// </summary>
    public static void CreateBattle(BattleType type, EntityContainer bet, bool vsAliens, bool createTeam, Action<bool> OnResponse = null)
    {
        ServerCommand commandId = createTeam ? ServerCommand.CreateTeam : ServerCommand.BattleSingleCreate;
        CommandData command = new CommandData(commandId);
        var respawn = ConfigAutoJoinBattle.GetBattleCreationConfig(vsAliens, type).RespMode;
        command.SetInt("respawnable", (int)respawn);
        command.SetInt("bet", bet.Credits);
        command.SetInt("type", (int)type);
        command.SetBool("alien", vsAliens);

        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) => OnCreateBattleResponse(type, bet, null, vsAliens, createTeam, respawn, responseData),
            (responseData, requestData) => { if (OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });
    }

    /// <summary>
    /// Asks the server to start a tutorial training for the given captain. No local battle model is
    /// created here; the caller only gets the success flag.
    /// </summary>
    public static void CreateTutorialTraining(long captainId, Action<bool> OnResponse = null)
    {
        CommandData command = new CommandData(ServerCommand.BattleStartTutorialTraining);
        command.SetLong("lordId", captainId);

        NetworkCommandsProcessor.SendToServer(command,
            delegate(CommandData responseData, CommandData requestData) {
                if (OnResponse != null)
                {
                    OnResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                }
            });
    }

    /// <summary>
    /// The response carries only the lobby type and the battle id, so the model is assembled from
    /// the values the client sent, with a null reward.
    /// </summary>
    private static void OnCreateBattleResponse(BattleType type, EntityContainer bet, EntityContainer reward, bool vsAliens, bool createTeam, RespawnableMode resp, CommandData responseData)
    {
        // Errors the arena filter ignores (NOT_BATTLE_TEAM_OWNER, LEAVE_FINISHED_BATTLE_ERROR)
        // fall through, and a model is still built from the response.
        if (ShowErrorIfExistsArenaSpecific(responseData)) return;
        PresetBattleModel.LobbyTypeEnum modelTypeBasedOnResponse = PresetBattleModel.DeserializeLobbyType(responseData);
        // The response field holding the id depends on the lobby type, which
        // GetBattleIdMessageField maps to the field name.
        string battleId = responseData.GetString(PresetBattleModel.GetBattleIdMessageField(modelTypeBasedOnResponse));
        var battle = new PresetBattleModel(battleId, modelTypeBasedOnResponse, type, reward, bet, long.MaxValue, false, -1, vsAliens, string.Empty, resp);
        OnBattleCreatedOrJoined(battle);
    }

    /// <summary>
    /// Used for boss-card and quest battles, whose response carries the whole battle, so
    /// PresetBattleModel parses it directly instead of using local values.
    /// </summary>
    private static void OnCreateBattleResponseIfBattleSerialized(CommandData responseData, CommandData requestData)
    {
        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) return;
        var battle = new PresetBattleModel(responseData);
        OnBattleCreatedOrJoined(battle);
    }

    /// <summary>
    /// Shared end point of create and join: it stores the battle and, when it is non-null, requests
    /// the player list so the lobby fills in.
    /// </summary>
    private static void OnBattleCreatedOrJoined(PresetBattleModel battle)
    {
        SetJoinedBattle(battle);
        if (battle != null)
        {
            SendUpdatePlayersList();
        }
    }

    /// <summary>
    /// Subscribes to pushed user lists only on the transition from no battle to a battle, and
    /// unsubscribes only on the transition back to none. Switching from one battle straight to
    /// another therefore keeps exactly one subscription.
    /// </summary>
    private static void SetJoinedBattle(PresetBattleModel battle)
    {
        var prevValue = ArenaModel.JoinedBattle;
        ArenaModel.SetJoinedBattle(battle);
        if (prevValue == null && ArenaModel.JoinedBattle != null)
        {
            NetworkCommandsProcessor.Instance.OnGetDataWithUserList += OnUpdatePlayersResponse;
        }
        if (prevValue != null && ArenaModel.JoinedBattle == null)
        {
            NetworkCommandsProcessor.Instance.OnGetDataWithUserList -= OnUpdatePlayersResponse;
        }
    }

    /// <summary>
    /// Common exit path. The order matters: the refund reads JoinedBattle.Bet and the lobby player,
    /// and both are gone once SetJoinedBattle(null) runs, so the refund must come first. The chosen
    /// general is always marked unready.
    /// </summary>
    private static void RemoveJoinedBattle(bool returnBet)
    {
        if (returnBet) ReturnBetIfNeeded();
        if (ArenaModel.CurrentGeneralForBattle != null)
        {
            ArenaModel.CurrentGeneralForBattle.OnUnreadyForBattle();
        }
        SetJoinedBattle(null);
    }

    /// <summary>
    /// Creates a battle from a boss card. On success the card is removed from the local player. The
    /// error is shown here as well as in the response handler.
    /// </summary>
    public static void CreateBattle(BossCardModel bossCard, Action<bool> onResponse = null)
    {
        var cmd = new CommandData(ServerCommand.BattleCreateFromCard);
        cmd.SetLong("cardId", bossCard.id);
        NetworkCommandsProcessor.SendToServer(cmd,
            OnCreateBattleResponseIfBattleSerialized,
            (responseData, requestData) =>
            {
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                if (success) PlayerModel.CurrPlayer.RemoveCard(bossCard.id);
                if (onResponse != null) onResponse(success);
            });
    }

    /// <summary>
    /// Creates a battle for a quest id; the response is parsed as a full battle model.
    /// </summary>
    public static void CreateBattle(long questId, Action<bool> onResponse = null)
    {
        var cmd = new CommandData(ServerCommand.BattleCreateFromQuest);
        cmd.SetLong("id", questId);
        NetworkCommandsProcessor.SendToServer(cmd,
            OnCreateBattleResponseIfBattleSerialized,
            (responseData, requestData) => { if (onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });
    }

    /// <summary>
    /// Looks the id up in invitations first, then arena battles, then quest battles, and the first
    /// match supplies the lobby type the join command needs.
    /// </summary>
    public static void JoinBattle(string id, Action<bool> onResponse = null)
    {
        var battle = ArenaModel.GetInvitation(id);
        if (battle == null) battle = ArenaModel.GetArenaBattle(id);
        if (battle == null) battle = ArenaModel.GetQuestBattle(id);
        AppUtils.Assert(battle != null, "Cant join non-existant battle. Joining battle depends i=on its lobbytype");
        JoinBattle(id, battle.LobbyType, onResponse);
    }

    /// <summary>
    /// The balancer join runs first. Its callback goes on to the real join whatever success value
    /// it receives.
    /// </summary>
    public static void JoinBattle(string id, PresetBattleModel.LobbyTypeEnum lobbyType, Action<bool> onResponse = null)
    { 
        SameBalancerJoiner.Join(id, delegate(bool success) {
            JoinBattleOnCurrBalancer(id, lobbyType, onResponse);
        });
    }

    /// <summary>
    /// Single lobbies cannot be joined. Battle lobbies send JoinBattle with battleId, and every
    /// other type (Team) sends JoinTeam with battleTeamId.
    /// </summary>
    private static void JoinBattleOnCurrBalancer(string id, PresetBattleModel.LobbyTypeEnum lobbyType, Action<bool> onResponse = null)
    {
        AppUtils.Assert(lobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant join single battle");
        CommandData command;
        if (lobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
        {
            command = new CommandData(ServerCommand.JoinBattle);
            command.SetString("battleId", id);
        }
        else
        {
            command = new CommandData(ServerCommand.JoinTeam);
            command.SetString("battleTeamId", id);
        }

        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) => OnBattleJoinResponse(id, responseData, requestData),
            (responseData, requestData) =>
            {
                // The invitation is consumed whether the join succeeded or failed.
                if (ArenaModel.GetInvitation(id) != null) ArenaModel.RemoveInvitation(id);

                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                var error = NetworkCommandsProcessor.GetError(responseData);
                if (!success)
                {
                    // On failure a matching quest battle is dropped from the local list. A
                    // finished or missing battle forces an unthrottled list refresh, bypassing the
                    // interval check in UpdateBattles.
                    if (ArenaModel.GetQuestBattle(id) != null) ArenaModel.RemoveQuestBattle(id);
                    if (error == AppGlobalConstants.ErrorCodes.BattleFinished ||
                        error == AppGlobalConstants.ErrorCodes.BattleNotFound)
                    {
                        UpdateBattlesPrivate();
                    }
                }

                if (onResponse != null) onResponse(success);
            });
    }

    /// <summary>
    /// Any error triggers a throttled list refresh. A missing battle or team is reported as an
    /// expired invitation, and handling stops there.
    /// </summary>
    private static void OnBattleJoinResponse(string battleId, CommandData responseData, CommandData requestData)
    {
        var error = NetworkCommandsProcessor.GetError(responseData);
        if (!string.IsNullOrEmpty(error))
        {
            UpdateBattles();
        }
        if (error == "BATTLE_TEAM_NOT_FOUND" || error == "BATTLE_NOT_FOUND")
        {
            PopUpController.Instance.showAlertWithMessageKey("ARENA_INVITATION_EXPIRED");
            return;
        }
        if (ShowErrorIfExistsArenaSpecific(responseData)) return;
        var battle = new PresetBattleModel(responseData);
        // If the arena list already holds a battle with this id, that instance becomes the joined
        // battle, so the list entry and the joined battle are the same object.
        var existingBattle = ArenaModel.GetArenaBattle(battle.ExistingId);
        if (existingBattle != null) battle = existingBattle;
        OnBattleCreatedOrJoined(battle);
    }

    #endregion

    /// <summary>
    /// The general is stored first, but only if the player is not already ready (see
    /// SetGeneralForBattle). Only errors from the server are handled.
    /// </summary>
    public static void EnterCaptainsBattle(long capId)
    {
        SetGeneralForBattle(capId);
        CommandData command = new CommandData(ServerCommand.EnterGeneralsBattle);
        command.SetLong("lordId", capId);
        NetworkCommandsProcessor.SendToServer(command,
            OnEnterGeneralsBattleResponse);
    }

    private static void OnEnterGeneralsBattleResponse(CommandData responseData, CommandData requestData)
    {
        var error = NetworkCommandsProcessor.GetError(responseData);
        if (!string.IsNullOrEmpty(error))
        {
            PopUpController.Instance.showAlertWithMessageKey(error);
            // NOT_IN_BATTLE means the client's view of its generals is stale, so they are
            // requested again.
            if (error == "NOT_IN_BATTLE")
            {
                SyncCommand.SendUpdateGenerals();
            }
        }
    }

    #region battles jandling

    /// <summary>
    /// Throttled refresh. If the last update time plus the interval is still ahead of ServerTick,
    /// OnResponse runs at once and no request is sent. Example: last update 10000, interval 5000,
    /// tick 12000 gives 15000 &gt; 12000, so the call is skipped and returns false.
    /// </summary>
    public static bool UpdateBattles(Action OnResponse = null)
    {
        if (ArenaModel.LastArenaBattlesUpdateTime + ArenaModel.ArenaBattlesUpdateInterval > AppGlobalVariables.ServerTick)
        {
            if (OnResponse != null) OnResponse();
            return false;
        }
        UpdateBattlesPrivate(OnResponse);
        return true;
    }

    /// <summary>
    /// Sends unconditionally and always returns true; OnResponse runs from the completion callback.
    /// </summary>
    private static bool UpdateBattlesPrivate(Action OnResponse = null)
    {
        CommandData command = new CommandData(ServerCommand.GetBattles);
        NetworkCommandsProcessor.SendToServer(command,
            OnUpdateBattlesResponse,
            (responseData, requestData) => { if (OnResponse != null) OnResponse(); });
        return true;
    }

    private static void OnUpdateBattlesResponse(CommandData responseData, CommandData requestData)
    {
        // The server's "servt" becomes the last update time, falling back to the local tick, so
        // the throttle follows the server clock.
        ArenaModel.LastArenaBattlesUpdateTime = responseData.GetLong("servt", AppGlobalVariables.ServerTick);
        var data = responseData.GetArray("data", null);
        // Without a "data" array the list and statistics stay as they were, although the update
        // time has already moved forward.
        if (data == null) return;

        var battles = new List<PresetBattleModel>();
        for (var i = 0; i < data.Count; i++)
        {
            var battle = new PresetBattleModel(data[i] as CommandData);
            // Battles whose visualization is flagged HideOnArena are left out of the list the
            // model receives.
            var visualization = BattleVisualizationConfig.Instance.GetBattleVisualization(battle.BattlePresetType);
            if (visualization != null && visualization.HideOnArena)
            {
                continue;
            }
            battles.Add(battle);
        }

        ArenaModel.UpdateBattles(battles);
        // Statistics are parsed on every successful list; an empty ArrayList is passed when
        // "status" is absent.
        if (responseData.ContainsKey("status"))
        {
            BattleStatisticManager.ParseStatistics(responseData.GetArray("status"));
        }
        else
        {
            BattleStatisticManager.ParseStatistics(new ArrayList());
        }
    }

    #endregion

    #region leave battle

    /// <summary>
    /// True from LeaveBattle sending its request until its completion callback runs.
    /// OnUpdatePlayersResponse reads it to skip the removed-from-battle notice when the player is
    /// leaving on purpose.
    /// </summary>
    public static bool IsLeavingBattle { get; private set; }
    /// <summary>
    /// The command type and the id field come from JoinedBattle's lobby type and its ExistingId.
    /// The lord id is added only when the current player is already ready.
    /// </summary>
    public static void LeaveBattle(string id, Action<bool> OnResponse = null)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Cant leave battle, not joined to any");
        ServerCommand commandId;
        switch (ArenaModel.JoinedBattle.LobbyType)
        { 
            case PresetBattleModel.LobbyTypeEnum.Single:
                commandId = ServerCommand.LordLeaveSingle;
                break;
            case PresetBattleModel.LobbyTypeEnum.Team:
                commandId = ServerCommand.LordLeaveTeam;
                break;
            default:
                commandId = ServerCommand.LeaveBattle;
                break;
        }
        CommandData command = new CommandData(commandId);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (playerInBattle != null && playerInBattle.IsReady)
        {
            command.SetLong("lordId", ArenaModel.CurrentGeneralIdForBattle);
        }

        IsLeavingBattle = true;
        NetworkCommandsProcessor.SendToServer(command,
            OnLeaveResponse,
            (responseData, requestData) =>
            {
                IsLeavingBattle = false;
                // NotBattleMember counts as success, since the player is not in the battle either
                // way.
                var success = NetworkCommandsProcessor.GetSuccess(responseData) ||
                    NetworkCommandsProcessor.GetError(responseData) == AppGlobalConstants.ErrorCodes.NotBattleMember;
                if (OnResponse != null) OnResponse(success);
            });
    }

    /// <summary>
    /// On a shown error, only a finished or missing battle is cleaned up locally. On success the
    /// battle is removed with a refund if the player was ready.
    /// </summary>
    private static void OnLeaveResponse(CommandData responseData, CommandData requestData)
    {
        if (ShowErrorIfExistsArenaSpecific(responseData))
        {
            if (LeaveBattleIfBattleFinishedOnServer(responseData)) return;
            return;
        }
        RemoveJoinedBattle(true);
    }

    /// <summary>
    /// Refunds only for a player whose status is Ready, which matches OnGetReadyResponse taking the
    /// bet only after a successful ready.
    /// </summary>
    private static void ReturnBetIfNeeded()
    {
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (playerInBattle == null || playerInBattle.Status != BattleLobbyPlayerModel.StatusInBattle.Ready) return;

        ReturnBet();
    }

    #endregion

    #region invite / kick cases

    /// <summary>
    /// Removes the entry with this id through ArenaModel.RemoveBattle.
    /// </summary>
    public static void RemoveInvite(string id)
    {
        ArenaModel.RemoveBattle(id);
    }

    #endregion

    #region starting battle

    /// <summary>
    /// Allowed only while searching opponents and never for Battle lobbies. Single lobbies use the
    /// single-start command; Team lobbies use the team action.
    /// </summary>
    public static void StartImmediately(Action<bool> OnResponse = null)
    {
        AppUtils.Assert(GetState() == JoinedBattleState.SearchingOpponents, "Start immediately can only be called in SearchingOpponents state");
        AppUtils.Assert(ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle, "Start immediately is not accessible for battle lobby type");
        ServerCommand requestCommand;
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
        {
            requestCommand = ServerCommand.BattleSingleImmediateStart;
        }
        else
        {
            requestCommand = ServerCommand.BattleTeamImmediateStartAction;
        }
        CommandData command = new CommandData(requestCommand);
       command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);

        // Set before sending so the polling in UpdateStartImmediatelyOnClient cannot send a
        // duplicate while this request is pending.
        _startImmediatelySent = true;
        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) =>{
            _startImmediatelySent = false;
            var success = true;
            if (ShowErrorIfExistsArenaSpecific(responseData))
            { 
                success = false;
            }
            if (success)
            {
                // Marks the battle itself, which stops UpdateStartImmediatelyOnClient even after
                // _startImmediatelySent is cleared.
                ArenaModel.JoinedBattle.OnStartImmediatelySent();
            }
            if (OnResponse != null) OnResponse(success);
        });
    }

    /// <summary>
    /// LastBattleParamsManager receives the joined battle before it is cleared. The battle is then
    /// removed from the list and dropped without a bet refund.
    /// </summary>
    public static void OnBattleStarts()
    {
        LastBattleParamsManager.OnStartBattle(ArenaModel.JoinedBattle);
        if (ArenaModel.JoinedBattle != null)
        {
            ArenaModel.RemoveBattle(ArenaModel.JoinedBattle.BattleId);
            RemoveJoinedBattle(false);
        }
    }
    #endregion

    #region requests

    /// <summary>
    /// The general is set in the model unconditionally, before the assert, and the ready command is
    /// chosen by lobby type.
    /// </summary>
    public static void SendGetReady(long captainId, Action OnResponse = null)
    {
        ArenaModel.SetGeneralForBattle(captainId);
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Cant get ready, no joined battle");
        ServerCommand serverCommand;
        switch (ArenaModel.JoinedBattle.LobbyType)
        {
            case PresetBattleModel.LobbyTypeEnum.Single:
                serverCommand = ServerCommand.LordBattleSingleReady;
                break;
            case PresetBattleModel.LobbyTypeEnum.Team:
                serverCommand = ServerCommand.LordTeamReady;
                break;
            default:
                serverCommand = ServerCommand.BattleGeneralReady;
                break;
        }
        CommandData command = new CommandData(serverCommand);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        command.SetLong("lordId", captainId);
        NetworkCommandsProcessor.SendToServer(command,
            OnGetReadyResponse,
            (responseData, requestData) => { if (OnResponse != null) OnResponse(); });
    }

    /// <summary>
    /// Handles BattleFinished and BattleNotFound: refunds if the player was ready, clears the
    /// battle, resyncs generals and refreshes the list without throttle. Returns true only when it
    /// handled one of these two.
    /// </summary>
    private static bool LeaveBattleIfBattleFinishedOnServer(CommandData responseData)
    {
        var error = NetworkCommandsProcessor.GetError(responseData);
        if (error == AppGlobalConstants.ErrorCodes.BattleFinished ||
            error == AppGlobalConstants.ErrorCodes.BattleNotFound)
        {
            RemoveJoinedBattle(true);
            SyncCommand.SendUpdateGenerals();
            UpdateBattlesPrivate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignored if the battle was left while the request was pending. For other errors in a Single
    /// lobby, the battle is left and the error shown 0.1 seconds after the leave completes.
    /// </summary>
    private static void OnGetReadyResponse(CommandData responseData, CommandData requestData)
    {
        if (ArenaModel.JoinedBattle == null) return;

        if (ShowErrorIfExistsArenaSpecific(responseData))
        {
            if (LeaveBattleIfBattleFinishedOnServer(responseData)) return;
            if ((ArenaModel.JoinedBattle != null) && (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single))
            {
                LeaveBattle(ArenaModel.JoinedBattle.ExistingId, delegate(bool success) {
                    MonoBehaviourInstance.ExecuteAfterDelay(0.1f, delegate() {
                        NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                    });
                });
            }
            return;
        }

        // On success the bet is taken from the base of the chosen general, and that base id is
        // stored so ReturnBet later refunds to the same base.
        if (ArenaModel.JoinedBattle.Bet != null)
        {
            var senderGeneralOwnBase = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle).OwnBase;
            ArenaModel.JoinedBattle.Bet.SubtractFromPlayer(senderGeneralOwnBase.Id, PlayerModel.CurrPlayer.Id);
            ArenaModel.OnBetTakenFromBase(senderGeneralOwnBase.Id);
        }

        ArenaModel.SetPlayerReady(true);
    }

    /// <summary>
    /// True while SendGetUnready is leaving and rejoining a Battle lobby, from the leave request
    /// until the rejoin callback or a failed leave.
    /// </summary>
    public static bool RejoiningBattle { get; private set; }
    /// <summary>
    /// Team lobbies have a dedicated unready command. Battle lobbies do it by leaving and rejoining
    /// the same id, and the caller gets the rejoin result. Single lobbies are asserted out.
    /// </summary>
    public static void SendGetUnready(Action<bool> OnResponse = null)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Player cant go unready on single battles");
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
        {
            CommandData command = new CommandData(ServerCommand.LordBattleTeamUnReady);
            command.SetString("battleTeamId", ArenaModel.JoinedBattle.BattleTeamId);            
            NetworkCommandsProcessor.SendToServer(command, OnUnreadyResponse,
            (responseData, requestData) => { if (OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });            
        }
        else
        {
            // The id is captured before leaving, because a successful leave clears JoinedBattle.
            var battleToRejoin = ArenaModel.JoinedBattleId;
            RejoiningBattle = true;
            LeaveBattle(battleToRejoin, delegate(bool success) {
                if (!success)
                {
                    RejoiningBattle = false;
                    if (OnResponse != null) OnResponse(false);
                    return;
                }
                JoinBattle(battleToRejoin, delegate(bool rejoinSuccess) {
                    RejoiningBattle = false;
                    if (OnResponse != null) OnResponse(rejoinSuccess);
                });                
            });
        }
    }

    /// <summary>
    /// On success the general is marked unready, the bet is refunded to BetTakenFromBase and the
    /// player is flagged not ready. Errors only clean up a finished or missing battle.
    /// </summary>
    private static void OnUnreadyResponse(CommandData responseData, CommandData requestData)
    {
        if (ShowErrorIfExistsArenaSpecific(responseData))
        {
            if (LeaveBattleIfBattleFinishedOnServer(responseData)) return;
			return;
        }

        ArenaModel.CurrentGeneralForBattle.OnUnreadyForBattle();
        ReturnBet();
        ArenaModel.SetPlayerReady(false);
    }

    private static void ReturnBet()
    {
        if (ArenaModel.JoinedBattle.Bet != null)
        {
            ArenaModel.JoinedBattle.Bet.AddToPlayer(ArenaModel.BetTakenFromBase, PlayerModel.CurrPlayer.Id);
        }
    }

    /// <summary>
    /// False with no battle, once it started, or for Single lobbies. Always true for Team. For
    /// Battle lobbies it is true only when there is no owner name or the current player is the
    /// owner.
    /// </summary>
    public static bool InviteAllowed
    {
        get
        {
            if (ArenaModel.JoinedBattle == null) return false;
            if (ArenaModel.JoinedBattleStarted) return false;
            if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single) return false;
            if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team) return true;
            return String.IsNullOrEmpty(ArenaModel.JoinedBattle.OwnerName) || (ArenaModel.JoinedBattle.OwnerName == PlayerModel.CurrPlayer.Name);
        }
    }
    /// <summary>
    /// Team lobbies use BattleTeamInviteUser; Battle lobbies use the boss-card invite command. The
    /// battle id field follows the lobby type.
    /// </summary>
    public static void Invite(string playerName, Action<bool> OnResponse = null)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Cant invite, no battle joined");
        AppUtils.Assert(ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant invite to single battle");
        ServerCommand cmd;
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
        { 
            cmd = ServerCommand.BattleTeamInviteUser;
        }
        else
        {
            cmd = ServerCommand.BattleTeamInviteUserFromBossCard;            
        }        
        CommandData command = new CommandData(cmd);
        command.SetString("name", playerName);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) => OnInviteResponse(responseData, requestData, playerName),
            (responseData, requestData) => { if (OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });
    }

    private static void OnInviteResponse(CommandData responseData, CommandData requestData, string playerName)
    {
        if (ShowErrorIfExistsArenaSpecific(responseData)) return;
        // The outgoing invitation is recorded only after the server accepted it.
        ArenaModel.AddOutcomingInvitation(playerName);
    }

    /// <summary>
    /// Server-pushed invitation, subscribed in OnLogin; the payload is parsed as a full battle
    /// model and stored.
    /// </summary>
    private static void OnInviteReceived(CommandData data)
    {
        PresetBattleModel battle = new PresetBattleModel(data);
        ArenaModel.AddInvitation(battle);        
    }

    /// <summary>
    /// Sends the kick, then shows a tip once for Battle lobbies while the saved setting says it is
    /// still due, and records that it was shown.
    /// </summary>
    public static void Kick(string playerName, Action<bool> OnResponse = null)
    {
        KickPrivate(playerName, OnResponse);
        if (ClientSavedSettings.ShouldShowPlayerIsKickingTip && 
            ArenaModel.JoinedBattle != null &&
            ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
        { 
            PopUpController.Instance.showAlertWithMessageKey("KICK_USER_FROM_BATTLE_TIP");
            ClientSavedSettings.OnShownPlayerIsKickingTip();
        }
    }    

    /// <summary>
    /// Team lobbies delete the user outright. Battle lobbies send KickBattleUser, which
    /// OnKickResponse records as a kick with a timestamp. IsKicking is set before sending.
    /// </summary>
    private static void KickPrivate(string playerName, Action<bool> OnResponse = null)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Cant kick, no battle joined");
        AppUtils.Assert(ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single, "Cant kick from single battle");

        ServerCommand cmd;
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
        {
            cmd = ServerCommand.DeleteUserFormBattle;
        }
        else
        {
            cmd = ServerCommand.KickBattleUser;
        }
        CommandData command = new CommandData(cmd);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        command.SetString("username", playerName);
        IsKicking = true;
        NetworkCommandsProcessor.SendToServer(command, 
            (responseData, requestData) => OnKickResponse(playerName, responseData, requestData), 
            (responseData, requestData) => { if (OnResponse != null) OnResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });                
    }

    /// <summary>
    /// Error filter for arena responses. NOT_BATTLE_TEAM_OWNER and LEAVE_FINISHED_BATTLE_ERROR
    /// return false, so callers go on as if no error. NO_RIGHTS_TO_KICK, NotBattleMember and
    /// AleadyInBattle return true without showing anything. Every other case goes to the generic
    /// display, which reports whether an error existed.
    /// </summary>
    private static bool ShowErrorIfExistsArenaSpecific(CommandData responseData)
    {
        var error = NetworkCommandsProcessor.GetError(responseData);
        if (error == "NOT_BATTLE_TEAM_OWNER") return false;
        if (error == "LEAVE_FINISHED_BATTLE_ERROR") return false;
        if (
            error == "NO_RIGHTS_TO_KICK" || 
            error == AppGlobalConstants.ErrorCodes.NotBattleMember ||
            error == AppGlobalConstants.ErrorCodes.AleadyInBattle)
        {
            return true;
        }

        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) return true;

        return false;
    }

    /// <summary>
    /// IsKicking is cleared first, even on failure, so UpdateKicking can send again later.
    /// </summary>
    private static void OnKickResponse(string playerName, CommandData responseData, CommandData requestData)
    {
        IsKicking = false;
        if (ShowErrorIfExistsArenaSpecific(responseData))
        {
            if (LeaveBattleIfBattleFinishedOnServer(responseData)) return;
            return;
        }

        if (ArenaModel.JoinedBattle == null) return;
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
        {
            ArenaModel.RemovePlayer(playerName);
        }
        else
        {
            // In Battle lobbies the player stays listed with the server time of the kick;
            // UpdateKicking kicks again if they are still not ready after the timeout.
            ArenaModel.SetKicked(playerName, responseData.GetLong("servt"));
        }
    }    

    /// <summary>
    /// Asserts a joined battle and picks the users request for its lobby type; the reply goes
    /// through the same handler as pushed lists.
    /// </summary>
    public static void SendUpdatePlayersList(Action OnResponse = null)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Updating players list possible only when joined some battle");
        ServerCommand requestCommand;
        switch (ArenaModel.JoinedBattle.LobbyType)
        { 
            case PresetBattleModel.LobbyTypeEnum.Single:
                requestCommand = ServerCommand.GetBattleSingleUsers;
                break;
            case PresetBattleModel.LobbyTypeEnum.Team:
                requestCommand = ServerCommand.GetBattleUsersTeam;
                break;
            default:
                requestCommand = ServerCommand.GetBattleUsers;
                break;            
        }
        CommandData command = new CommandData(requestCommand);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        NetworkCommandsProcessor.SendToServer(command,
            OnUpdatePlayersResponse,
            (responseData, requestData) => { if (OnResponse != null) OnResponse(); });
    }

    /// <summary>
    /// Serves both pushed lists and request replies. The battle id is read from battleId, then
    /// battleTeamId, then battleSingleId, taking the first non-empty one, and lists for any other
    /// battle are ignored.
    /// </summary>
    private static void OnUpdatePlayersResponse(CommandData responseData)
    {
        if (ArenaModel.JoinedBattle == null) return;
        var battleId = string.Empty;
        battleId = responseData.GetString("battleId", string.Empty);
        if (string.IsNullOrEmpty(battleId)) battleId = responseData.GetString("battleTeamId", string.Empty);
        if (string.IsNullOrEmpty(battleId)) battleId = responseData.GetString("battleSingleId", string.Empty);

        if (string.IsNullOrEmpty(battleId) || ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattleId != battleId) return;

        var data = responseData.GetArray("users");
        var players = new List<BattleLobbyPlayerModel>();
        for (var i = 0; i < data.Count; i++)
        {
            players.Add(new BattleLobbyPlayerModel(data[i] as CommandData));
        }

        // Snapshot taken before the update: the size of the current player's lobby group, their
        // kicked flag, and whether a list arrived before. These let the code detect changes
        // afterwards.
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        var prevPlayersCount = playerInBattle != null ? ArenaModel.GetPlayersCountByLobbyId(playerInBattle.LobbyId) : 0;               
        var wasKicked = playerInBattle != null && playerInBattle.Kicked;
        var prevPlayersReceived = ArenaModel.JoinedBattlePlayersReceived;
        ArenaModel.UpdatePlayers(players);

        playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        // If the current player is absent from the new list, they were removed: the battle is
        // cleared without a refund, and the lobby view is told unless this client is leaving on
        // purpose.
        if (playerInBattle == null)
        {            
            RemoveJoinedBattle(false);
            if (!IsLeavingBattle)
            {
                BattleLobbyView.OnPlayerRemovedFromBattle();                
            }
            return;
        }

        // Alerts fire only on later lists, never the first one: when this player is newly kicked
        // in a Battle lobby, or when their group in a Team lobby shrank, for example from 3 to 2.
        if (prevPlayersReceived)
        {
            if (!wasKicked && playerInBattle.Kicked && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
            {
                PopUpController.Instance.showAlertWithMessageKey("KIKED_PREVENTATION");
            }
            else if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team)
            {
                if (prevPlayersCount > ArenaModel.GetPlayersCountByLobbyId(playerInBattle.LobbyId))
                {
                    PopUpController.Instance.showAlertWithMessageKey("PLAYER_LEFT_YOUR_TEAM_TIP");
                }
            }            
        }

        // The first list received for a Single lobby sends ready with the stored general.
        if (!prevPlayersReceived)
        {
            if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
            {
                //this is to be sure that single battle is ready
                SendGetReady(ArenaModel.CurrentGeneralIdForBattle);                                
            }
        }
    }

    /// <summary>
    /// Adapter matching the two-argument callback signature SendToServer expects.
    /// </summary>
    private static void OnUpdatePlayersResponse(CommandData responseData, CommandData requestData)
    {
        OnUpdatePlayersResponse(responseData);
    }

    /// <summary>
    /// Compared against ServerTick, in the same units as KickedAt.
    /// </summary>
    public const long KickingTimeout = 15000L;
    /// <summary>
    /// Only for Battle lobbies. Each player marked kicked but not ready is kicked again once
    /// ServerTick reaches KickedAt + KickingTimeout + 800. Example: KickedAt 100000 means kicking
    /// starts at 115800. KickPrivate sets IsKicking, so later players in the same pass wait.
    /// </summary>
    private static void UpdateKicking()
    {
        if (ArenaModel.JoinedBattle == null) return;
        if (ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle) return;
        for (var i = 0; i < ArenaModel.PlayersCount; i++)
        {
            var player = ArenaModel.GetPlayer(i);
            if (!player.Kicked) continue;
            if (player.IsReady) continue;            
            if (player.KickedAt + KickingTimeout + 800L > AppGlobalVariables.ServerTick) continue;
            if (!IsKicking)
            {
                KickPrivate(player.UserName);
            }
        }
    }

    /// <summary>
    /// Checked in order: no battle or not in the list gives None, and not ready gives GettingReady.
    /// A ready player in a Battle lobby always gets OtherPlayersGettingReady, so that lobby type
    /// never reaches SearchingOpponents. Other lobbies reach it only when GetTeamReadyness holds.
    /// </summary>
    public static JoinedBattleState GetState()
    {
        if (ArenaModel.JoinedBattle == null) return JoinedBattleState.None;
        var player = ArenaModel.GetCurrPlayerInLobby();
        if (player == null) return JoinedBattleState.None;
        if (!player.IsReady) return JoinedBattleState.GettingReady;        
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle) return JoinedBattleState.OtherPlayersGettingReady;
        if (!GetTeamReadyness()) return JoinedBattleState.OtherPlayersGettingReady;
        return JoinedBattleState.SearchingOpponents;
    }

    /// <summary>
    /// Returns team readyness even for battle
    /// </summary>
    /// <returns></returns>
    public static bool GetTeamReadyness()
    {
        // Every listed player must be ready; an empty list passes this loop.
        for (var i = 0; i < ArenaModel.PlayersCount; i++)
        {
            if (!ArenaModel.GetPlayer(i).IsReady) return false;
        }
        //override for battle type team
        if (ArenaModel.JoinedBattle != null &&
            ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Team &&
            ArenaModel.JoinedBattle.AutoJoinConfig != null &&
            ArenaModel.JoinedBattle.AutoJoinConfig.MinTeamMembersForReady > ArenaModel.PlayersCount)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Asserts a joined battle, the SearchingOpponents state and existing restrictions. Single
    /// lobbies use their own command and all others the team one. The model changes only in the
    /// response handler.
    /// </summary>
    public static void RemoveLevelRestrictions(Action<bool> onResponse)
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Remove restrictions possible only when joined some battle");
        AppUtils.Assert(State == JoinedBattleState.SearchingOpponents, "Remove restrictions possible only when searching opponents");
        AppUtils.Assert(ArenaModel.SearchRestrictionsExist, "Remove restrictions possible only when searching opponents");
        ServerCommand cmd;
        switch (ArenaModel.JoinedBattle.LobbyType)
        {
            case PresetBattleModel.LobbyTypeEnum.Single:
                cmd = ServerCommand.BattleSingleChangeReqirements;
                break;
            default:
                cmd = ServerCommand.BattleTeamChangeReqirements;
                break;
        }
        CommandData command = new CommandData(cmd);
        command.SetString(PresetBattleModel.GetBattleIdMessageField(ArenaModel.JoinedBattle.LobbyType), ArenaModel.JoinedBattle.ExistingId);
        NetworkCommandsProcessor.SendToServer(command,
            OnRemoveRestrictionsResponse,
            (responseData, requestData) => { if (onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); });
    }

    /// <summary>
    /// Restrictions are dropped locally only when the filter reports no error.
    /// </summary>
    private static void OnRemoveRestrictionsResponse(CommandData responseData, CommandData requestData)
    {
        if (ShowErrorIfExistsArenaSpecific(responseData)) return;
        ArenaModel.RemoveRestrictions();
    }

    /// <summary>
    /// Once the current player is ready, the stored general is left unchanged.
    /// </summary>
    public static void SetGeneralForBattle(long lordId)
    {       
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (playerInBattle != null && playerInBattle.IsReady) return;
        ArenaModel.SetGeneralForBattle(lordId);
    }

    /// <summary>
    /// Expiration runs before the state is recomputed, so an expired battle already yields None in
    /// the same pass. State is updated before the start-immediately and unready checks that read
    /// it.
    /// </summary>
    public static void Update()
    {
        UpdateBattleExpiration();
        UpdateKicking();
        UpdateBattleState();
        UpdateStartImmediatelyOnClient();
        UpdateTimedBattles();
        UpdateUnreadyIfTeamBecomeInvalid();
    }
    
    /// <summary>
    /// Keeps UpdateUnreadyIfTeamBecomeInvalid from sending another unready while one is in flight.
    /// </summary>
    private static bool _gettingUnready;
    /// <summary>
    /// Applies only to a ready player whose lobby needs more than one member and whose list has
    /// arrived, and is skipped while searching. Example: minimum 3 with 2 players sends one
    /// unready.
    /// </summary>
    private static void UpdateUnreadyIfTeamBecomeInvalid()
    {
        if (ArenaModel.JoinedBattle == null || State == JoinedBattleState.SearchingOpponents) return;
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (playerInBattle == null || !playerInBattle.IsReady) return;
        int minMembers = ArenaModel.JoinedBattle.MinTeamMembersForReady;
        if (minMembers <= 1 || !ArenaModel.JoinedBattlePlayersReceived) return;
        bool teamIsEnoughForReady = ArenaModel.PlayersCount >= minMembers;
        if (teamIsEnoughForReady) return;
        if (_gettingUnready) return;
        _gettingUnready = true;
        SendGetUnready(delegate(bool success) {
            _gettingUnready = false;
        });
    }

    /// <summary>
    /// Both the alien and the lord configs are synced on every call.
    /// </summary>
    private static void UpdateTimedBattles()
    {
        UpdateTimedBattles(true);
        UpdateTimedBattles(false);
    }

    /// <summary>
    /// For each configured battle type, AutoJoinBattlesModel is changed only when its availability
    /// differs from the config's IsAvailable: the type is added when it should be available and
    /// removed when it should not.
    /// </summary>
    private static void UpdateTimedBattles(bool vsAliens)
    {
        var configForVs = vsAliens ? ConfigAutoJoinBattle.BattleWithAliens : ConfigAutoJoinBattle.BattleWithLords;
        foreach (var battleConfig in configForVs.BattleTypeConfigList)
        {
            var shouldBeAvailable = battleConfig.Value.IsAvailable;
            var alreadyAvailable = AutoJoinBattlesModel.BattleTypeIsAvailable(battleConfig.Key, vsAliens);
            if (shouldBeAvailable != alreadyAvailable)
            {
                if (shouldBeAvailable)
                {
                    AutoJoinBattlesModel.AddToAvailable(battleConfig.Key, vsAliens);
                }
                else
                {
                    AutoJoinBattlesModel.RemoveFromAvailable(battleConfig.Key, vsAliens);
                }
            }
        }
    }

    /// <summary>
    /// A joined battle past its EndTime is removed with a refund and an alert. In both list loops,
    /// i is stepped back after a removal so the element now at that index is also checked, provided
    /// the removal shortens the list being walked.
    /// </summary>
    private static void UpdateBattleExpiration()
    {
        if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.EndTime < AppGlobalVariables.ServerTick)
        {
            RemoveJoinedBattle(true);
            PopUpController.Instance.showAlertWithMessageKey("JOINED_BATTLE_EXPIRED");
        }

        for (var i = 0; i < ArenaModel.ArenaBattlesCount; i++)
        {
            if (ArenaModel.GetArenaBattle(i).EndTime < AppGlobalVariables.ServerTick)
            {
                ArenaModel.RemoveBattle(ArenaModel.GetArenaBattle(i).ExistingId);
                i--;
            }
        }

        for (var i = 0; i < ArenaModel.QuestBattlesCount; i++)
        {
            if (ArenaModel.GetQuestBattle(i).EndTime < AppGlobalVariables.ServerTick)
            {
                ArenaModel.RemoveQuestBattle(ArenaModel.GetQuestBattle(i).ExistingId);
                i--;
            }
        }
    }

    /// <summary>
    /// Cached value written by UpdateBattleState on each Update; GetState computes the value afresh
    /// instead.
    /// </summary>
    public static JoinedBattleState State { get; private set; }

    /// <summary>
    /// Records the search start time only on entering SearchingOpponents;
    /// RemainingTimeBeforeStartImmediately counts down from it.
    /// </summary>
    private static void UpdateBattleState()
    {
        var prevState = State;        
        State = GetState();
        if (State == JoinedBattleState.SearchingOpponents && prevState != JoinedBattleState.SearchingOpponents)
        {
            ArenaModel.SetStartSearchingTime(AppGlobalVariables.ServerTick);
        }

    }

    /// <summary>
    /// All must hold: a joined battle, the target is not this player, this player is ready, the
    /// target is listed, Ready and not already kicked, and the target is not the owner. Only Battle
    /// lobbies allow it.
    /// </summary>
    public static bool CanKickFromCurrBattle(string userName)
    {
        if (ArenaModel.JoinedBattle == null) return false;
        if (userName == PlayerModel.CurrPlayer.Name) return false;
        var playerInBattle = ArenaModel.GetCurrPlayerInLobby();
        if (playerInBattle == null || !playerInBattle.IsReady) return false;
        var kickingPlayerInBattle = ArenaModel.GetPlayer(userName);
        if (kickingPlayerInBattle == null) return false;
        if (kickingPlayerInBattle.Status != BattleLobbyPlayerModel.StatusInBattle.Ready) return false;
        if (kickingPlayerInBattle.Kicked) return false;
        if (ArenaModel.JoinedBattle.OwnerName == userName) return false;
        if (ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle) return true;
        return false;
    }

    #region start immediately

    /// <summary>
    /// -1 means no automatic start (no battle or no config), and 0 makes a tutorial start at once.
    /// Otherwise the config's seconds become ticks, for example 30 gives 30000.
    /// </summary>
    public static long StartImmediatelyDuration
    {
        get
        {
            if (ArenaModel.JoinedBattle == null) return -1;
            if (ArenaModel.JoinedBattle.Type == BattleType.TrainingTutorial) return 0;
            var config = ConfigAutoJoinBattle.GetBattleCreationConfig(ArenaModel.JoinedBattle.VsAlien, ArenaModel.JoinedBattle.Type);
            if (config != null)
            {
                return config.TimeBeforeImmediatelyStart * 1000;
            }
            return -1;
        }
    }

    /// <summary>
    /// Example: search started at 200000 with a duration of 30000 and tick 225000 gives 5000
    /// remaining. A result at or below zero lets the automatic start fire.
    /// </summary>
    public static long RemainingTimeBeforeStartImmediately
    {
        get
        {
            return ArenaModel.StartSearching + StartImmediatelyDuration - AppGlobalVariables.ServerTick;
        }
    }

    /// <summary>
    /// Sends start-immediately automatically once searching, with a non-negative duration and the
    /// countdown at zero, provided neither the global flag nor the battle says it was already sent.
    /// </summary>
    private static void UpdateStartImmediatelyOnClient()
    {
        if (State != JoinedBattleState.SearchingOpponents) return;
        if (StartImmediatelyDuration < 0) return;
        if (RemainingTimeBeforeStartImmediately > 0) return;
        if (_startImmediatelySent) return;
        if (ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattle.StartImmediatelySent) return;
        ArenaController.StartImmediately();
    }

    /// <summary>
    /// Only training is offered while the MoreActions quest is missing or still started.
    /// </summary>
    public static bool GetOnlyTrainingAccessible()
    {
        var quest = QuestsModel.Instance.GetQuestByName(QuestsConfig.MoreActions, true);
        if (quest == null) return true;
        if (quest.Status == QuestStatus.Started) return true;        
        return false;
    }

    /// <summary>
    /// Two teams are needed, except one for tutorials and duels. The per-team minimum comes from
    /// the auto-join mode chosen by whether restrictions were removed. Without a config the minimum
    /// is 0, which makes the search succeed at once because empty teams already meet it.
    /// </summary>
    public static bool EnoughPlayersToStartImmediately()
    {
        if (ArenaModel.JoinedBattle == null || State != JoinedBattleState.SearchingOpponents) return false;

        int reqTeamsToStart = 2;
        if (ArenaModel.JoinedBattle.Type == BattleType.TrainingTutorial ||
            ArenaModel.JoinedBattle.Type == BattleType.Duel) reqTeamsToStart = 1;
        var reqPlayersInTeamToStart = 0;
        if (ArenaModel.JoinedBattle.AutoJoinConfig != null)
        {
            reqPlayersInTeamToStart = ArenaModel.JoinedBattle.AutoJoinConfig.GetModeConfig(! ArenaModel.SearchRestrictionsExist).MinTeamMembersForStart;
        }

        return EnoughPlayersToStartImmediately(reqTeamsToStart, reqPlayersInTeamToStart, ArenaModel.Players);
    }

    /// <summary>
    /// Loads the shared static working lists and runs the search. The result depends only on the
    /// arguments, but the lists are shared state, so calls must not overlap.
    /// </summary>
    public static bool EnoughPlayersToStartImmediately(int teamsCount, int requiredPlayersInTeam, IEnumerable<BattleLobbyPlayerModel> players)
    {
        _requiredTeamsCount = teamsCount;
        _requiredPlayersInTeam = requiredPlayersInTeam;
        _team1ToCreate.Clear();
        _team2ToCreate.Clear();
        _playersToPutInTeam.Clear();
        foreach (var player in players)
        {
            _playersToPutInTeam.Add(player);
        }

        return CreatingTeamsPossibleRecursive();
    }

    #region test enough players

    /// <summary>
    /// Debug helper: each space-separated token becomes one player's lobby id, so repeated tokens
    /// form one group. The result is logged.
    /// </summary>
    public static void TestEnoughPlayersToStartImmediately(int teamsCount, int requiredPlayersInTeam, string lobbyIdsInput)
    {
        var lobbyIds = lobbyIdsInput.Split(' ');
        var players = new List<BattleLobbyPlayerModel>();
        foreach (var lobbyId in lobbyIds)
        {
            players.Add(new BattleLobbyPlayerModel(lobbyId));                        
        }
        var canCreate = ArenaController.EnoughPlayersToStartImmediately(teamsCount, requiredPlayersInTeam, players);
        Debug.Log(string.Format("test creating {0} teams with {1} players from {2} - can create : {3}", teamsCount, requiredPlayersInTeam, lobbyIdsInput, canCreate));
    }

    #endregion

    /// <summary>
    /// Search inputs and working state used by CreatingTeamsPossibleRecursive, filled in by
    /// EnoughPlayersToStartImmediately.
    /// </summary>
    private static int _requiredTeamsCount;
    private static int _requiredPlayersInTeam;
    private static List<BattleLobbyPlayerModel> _team1ToCreate = new List<BattleLobbyPlayerModel>();
    private static List<BattleLobbyPlayerModel> _team2ToCreate = new List<BattleLobbyPlayerModel>();
    private static List<BattleLobbyPlayerModel> _playersToPutInTeam = new List<BattleLobbyPlayerModel>();

    /// <summary>
    /// Debug text listing the lobby ids in the pool and in both teams.
    /// </summary>
    private static string LogCurrState
    {
        get
        {
            var logStr = "Pool={";
            foreach (var player in _playersToPutInTeam)
            {
                logStr += player.LobbyId + ",";
            }
            logStr += "} team1={";
            foreach (var player in _team1ToCreate)
            {
                logStr += player.LobbyId + ",";
            }
            logStr += "} team2={";
            foreach (var player in _team2ToCreate)
            {
                logStr += player.LobbyId + ",";
            }
            logStr += "}";
            return logStr;
        }
    }

    /// <summary>
    /// Backtracking over lobby groups: players sharing a LobbyId always move together. Example with
    /// 2 teams of 2 and ids "a a b c": the a pair goes to team1; putting b in team1 fails, so b
    /// goes to team2, and c then completes team2, giving true. Leftover players are allowed.
    /// </summary>
    private static bool CreatingTeamsPossibleRecursive()
    {
        //stop condition

        if (_team1ToCreate.Count >= _requiredPlayersInTeam)
        {
            if (_requiredTeamsCount < 2 || _team2ToCreate.Count >= _requiredPlayersInTeam)
            {
                // no matter whether all players are putted in team or not
                return true;
            }
        }

        if (_playersToPutInTeam.Count == 0)
        {
            return false;
        }

        //we always taking the first player from pool - because CreatingTeamsPossibleRecursive() returns false if new combinations are not acceptable for creating one of the teams, 
        //so players order in teams doesn't matter
        var firstLobbyId = _playersToPutInTeam[0].LobbyId;

        //we append players in team1-first
        AddTeamPlayersToTeam(firstLobbyId, 0);
        // The first group is tried in team1 and undone if that leads nowhere, then tried in team2
        // when two teams are needed.
        if (CreatingTeamsPossibleRecursive()) return true;
        //if we here, combination isn't valid, and we need to rollback our changes in collections
        RemoveTeamPlayersFromTeam(firstLobbyId, 0);

        if (_requiredTeamsCount > 1)
        {
            AddTeamPlayersToTeam(firstLobbyId, 1);
            if (CreatingTeamsPossibleRecursive()) return true;
            // Undoing appends the group at the pool's end, which changes the pool order; the
            // captured firstLobbyId still names the right group.
            RemoveTeamPlayersFromTeam(firstLobbyId, 1);
        }

        return false;
    }

    /// <summary>
    /// Moves every member of the group from the team back into the pool. Scanning backward keeps
    /// RemoveAt from skipping elements.
    /// </summary>
    private static void RemoveTeamPlayersFromTeam(string lobbyId, int teamInd)
    {
        var teamToRemove = teamInd == 0 ? _team1ToCreate : _team2ToCreate;
        for (int i = teamToRemove.Count - 1; i >= 0; i--)
        {
            if (teamToRemove[i].LobbyId == lobbyId)
            {
                _playersToPutInTeam.Add(teamToRemove[i]);
                teamToRemove.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Moves every pool member with this lobby id into the chosen team, scanning backward for the
    /// same reason.
    /// </summary>
    private static void AddTeamPlayersToTeam(string lobbyId, int teamInd)
    {
        var teamToAdd = teamInd == 0 ? _team1ToCreate : _team2ToCreate;
        for (int i = _playersToPutInTeam.Count - 1; i >= 0; i--)
        {
            if (_playersToPutInTeam[i].LobbyId == lobbyId)
            {
                teamToAdd.Add(_playersToPutInTeam[i]);
                _playersToPutInTeam.RemoveAt(i);
            }
        }
    }

    #endregion

    /// <summary>
    /// Values produced by GetState and cached in State.
    /// </summary>
    public enum JoinedBattleState
    {
        None,
        GettingReady,
        OtherPlayersGettingReady,
        SearchingOpponents
    }
    #endregion

    /// <summary>
    /// True only when the current player is in the lobby list with a LordId equal to id and status
    /// Ready.
    /// </summary>
    public static bool CantainIsReady(long id)
    {
        var player = ArenaModel.GetPlayer(PlayerModel.CurrPlayerName);
        if (player == null)
        {
            return false;
        }
        return player.LordId == id && player.Status == BattleLobbyPlayerModel.StatusInBattle.Ready;
    }
}
