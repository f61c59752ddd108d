/*
 * Routes each server reply to client-side listeners and builds the game client's outgoing
 * requests. ProcessServerCommand reads the reply's error code first. It may switch servers or
 * schedule a relogin and stop there; otherwise it forwards any next-update time, shows error
 * popups, raises OnDataReceived and then looks the command up in a dispatch table. Most table
 * handlers raise one public event each and log a warning when nobody subscribed. Outgoing requests
 * are either queued at once by Send methods or returned unsent by static Get…Command builders for
 * the caller to queue. Sends go through the SendToServer overloads, which feed NetworkClient's
 * queue or ALNetwork.Send with optional reply callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AstroLords.Net
{
    using System;
    using System.Text;
    using global::AstroLords.Premium;
    using global::AstroLords.Player;
    using global::AstroLords.Domain;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.Base.Logic;
    using Assets.Scripts.Client;
    using Astrolords.Commands;
    using Astrolords.Datatypes;
    using global::Battle;
    using Managment;
    using PushNotifications;
    using Server;
    using ServerException;
    using Shop;
    using System.Linq;

    /// <summary>
    /// One shared instance reached through Instance. Listeners attach to its events, and
    /// RemoveAllEventHandlers detaches a fixed subset of them in one call.
    /// </summary>
    public sealed class NetworkCommandsProcessor
    {
        /// <summary>
        /// Evaluates to 3,600,000. Every login request built in this class sends it as the
        /// "duration" field, so changing it changes all login paths at once.
        /// </summary>
        public const int LoginDuration = 60 * 60 * 1000;
        /// <summary>
        /// Dispatch table from reply command to handler, filled once in the constructor and never
        /// changed. Three rating commands share OnGetRatingPageHandler, and ExitFromBattle and
        /// LeaveBattle both end in the OnLeaveBattle event. A command with no entry still raises
        /// OnDataReceived but nothing else.
        /// </summary>
        private readonly Dictionary<ServerCommand, Action<CommandData>> _eventHandlers;
        /// <summary>
        /// Created by the static constructor on first use of the type, so Instance never returns
        /// null.
        /// </summary>
        private static readonly NetworkCommandsProcessor SingletonInstance;

        /// <summary>
        /// Runs once before the first access to any static member. Any exception from building the
        /// table would surface as a TypeInitializationException on every later use of the class.
        /// </summary>
        static NetworkCommandsProcessor()
        {
            SingletonInstance = new NetworkCommandsProcessor();
        }

        /// <summary>
        /// Private, so the static constructor's instance is the only one and every subscriber
        /// shares one set of events.
        /// </summary>
        private NetworkCommandsProcessor()
        {
            // Keys must be unique: the collection initializer calls Dictionary.Add, which throws
            // ArgumentException on a duplicate ServerCommand and would make type initialization
            // fail.
            _eventHandlers = new Dictionary<ServerCommand, Action<CommandData>>
            {
                {ServerCommand.Login, OnLoginHandler},
                {ServerCommand.LoginViaFacebook, OnLoginViaFacebookHandler},
                {ServerCommand.LoginViaTwitter, OnLoginViaTwitterHandler},
                {ServerCommand.LoginViaDeviceId, OnLoginViaDeviceIdHandler},
                {ServerCommand.SwitchToUserByItsName, OnGameMasterLoginViaLoginHandler},
                {ServerCommand.SwitchToUserByItsLogin, OnGameMasterLoginViaPlayerNameHandler},
                {ServerCommand.LoginBasedOnWebSessionId, OnLoginViaWebHandler},
                {ServerCommand.LoginViaLauncherEvvitra, OnLoginViaLauncherHandler},
                {ServerCommand.SaveExternalInvite, OnSaveExternalInviteHandler},
                {ServerCommand.Register, OnRegisterHandler},
                {ServerCommand.SetOnceFacebookId, OnSetOnceFacebookIdHandler},
                {ServerCommand.PushSubscription, OnPushSubscriptionHandler},
                {ServerCommand.LoadSnapshot, OnLoadSnapshotHandler},
                {ServerCommand.LoadBasesData, OnLoadBaseDataHandler},
                {ServerCommand.PlayerBaseError, OnPlayerBaseErrorHandler},
                {ServerCommand.HangarGetShip, OnGetShipHandler},
                {ServerCommand.HangarGetLords, OnGetGeneralsHandler},
                {ServerCommand.GeneralChangeNotification, OnGeneralChangeNotificationHandler},
                {ServerCommand.BasesLocationChangeNotification, OnBasesLocationChangeNotificationHandler},
                {ServerCommand.HireGeneral, OnHireGeneral},
                {ServerCommand.DismissGeneral, OnDismissGeneral},
                {ServerCommand.GetBattles, OnBattleListUpdateHandler},
                {ServerCommand.LeaveBattle, OnLeaveBattleHandler},
                {ServerCommand.GetBattleUsers, OnGetBattleUsersHandler},
                {ServerCommand.GetBattleUsersTeam, OnGetBattleUsersTeamHandler},
                {ServerCommand.GetBattleSingleUsers, OnGetBattleSingleUsersHandler},
                {ServerCommand.ExitFromBattle, OnExitFromBattleResponce},
                {ServerCommand.StartBattle, OnStartBattleHandler},
                {ServerCommand.DisbandTeam, DisbandTeam},
                {ServerCommand.GetBattleConfig, OnGetConfigHandler},
                {ServerCommand.GetBattleData, OnGetDataHandler},
                {ServerCommand.BattleEvent, OnBattleEventHandler},
                {ServerCommand.Heartbeat, OnHeartbeatHandler},
                {ServerCommand.ServerReady, OnServerReadyHandler},
                {ServerCommand.ShopReload, OnGetShopHandler},
                {ServerCommand.BuildBuilding, OnBuildHandler},
                {ServerCommand.Produce, OnProduceHandler},
                {ServerCommand.CompleteOneProduction, OnCompleteOneProductionHandler},
                {ServerCommand.PauseResumeConveyor, OnPauseResumeConveyorHandler},
                {ServerCommand.UpgradeBuilding, OnUpgradeHandler},
                {ServerCommand.DestroyBuilding, OnDestroyHandler},
                {ServerCommand.SalvageBuilding, OnSalvageHandler},
                {ServerCommand.ReloadConfiguration, OnReloadConfigurationHandler},
                {ServerCommand.PauseResumeBuilding, OnPauseResumeBuildingHandler},
                {ServerCommand.GetGenerals, GetGeneralsHandler},
                {ServerCommand.GetCurrentUserInRating, OnGetRatingPageHandler},
                {ServerCommand.GetPointedUserInRating, OnGetRatingPageHandler},
                {ServerCommand.GetRatingRange, OnGetRatingPageHandler},
                {ServerCommand.FinishBattle, FinishBattleHandler},
                {ServerCommand.DailyBonusReroll, OnGetDailyBonusRerollHandler},
                {ServerCommand.DailyBonusCollect, OnGetDailyBonusCollectHandler},
                {ServerCommand.DailyBonusActivateNextDay, OnGetDailyBonusActivateNextDayHandler},
                {ServerCommand.DailyBonusReactivate, OnGetDailyBonusAddDaysDebugHandler},
                {ServerCommand.ConverTritiumToDeuterium, OnConverTritiumToDeuteriumHandler},
                {ServerCommand.FinishBuilding, OnFinishBuildingHandler},
                {ServerCommand.PushChatMessage, OnPushChatHandler},
                {ServerCommand.TeamInviteNotification, OnTeamInviteHandler},
                {ServerCommand.BattleInviteNotification, OnBattleInviteHandler},
                {ServerCommand.PremiumServiceCreationPushNotification, OnPremiumServiceCreatedNotification},
                {ServerCommand.TutorialSetStep, OnTutorialStepSet},
                {ServerCommand.QuestStateChangeNotification, OnQuestStateChangedHandler},
                {ServerCommand.BattleAwake, OnBattleAwakeHandler},
                {ServerCommand.EventNotification, OnEventNotificationHandler},
                {ServerCommand.PremiumServiceNotificationAutoEspionagePerformed, OnAutoEspionagePerformedHandler},
                {ServerCommand.PremiumServiceNotificationAutoExplorationPerformed, OnAutoExplorationPerformedHandler},
            };
        }

        /// <summary>
        /// Shared by all eight login reply handlers (name, Facebook, Twitter, device id, both
        /// switch-user commands, web session and launcher). A listener must read the CommandData to
        /// tell the paths apart.
        /// </summary>
        public event Action<CommandData> OnLogin;
        /// <summary>
        /// Raised only for web-session login replies, and only after OnLogin has run.
        /// </summary>
        public event Action<CommandData> OnLoginWiaWeb;
        public event Action<CommandData> OnRegister;
        public event Action<CommandData> OnSetOnceFacebookId;
        public event Action<CommandData> OnResetExternalIdLink;
        public event Action<CommandData> OnPushSubscription;
        public event Action<CommandData> OnServerReady;
        public event Action<CommandData> OnSaveExternalInvite;
        public event Action<CommandData> OnActivateExternalInviteAward;
        public event Action<CommandData> OnGetConfig;
        public event Action<CommandData> OnGetData;
        public event Action<CommandData> OnBattleEvent;
        public event Action<CommandData> OnStartBattle;
        /// <summary>
        /// Parameterless: DisbandTeam drops the reply data before raising it.
        /// </summary>
        public event Action DisbandTeamAction;
        /// <summary>
        /// Parameterless: the reload-configuration reply content is not forwarded.
        /// </summary>
        public event Action OnReloadConfigurationEvent;
        public event Action<CommandData> OnLoadSnapshotEvent;
        public event Action<CommandData> OnHireGeneralEvent;
        public event Action<CommandData> OnDismissGeneralEvent;
        public event Action<CommandData> OnSetShip;
        public event Action<CommandData> OnGetShip;
        public event Action<CommandData> OnGetGenerals;
        public event Action<CommandData> OnGeneralChangeNotification;
        public event Action<CommandData> OnBasesLocationChangeNotification;
        public event Action<CommandData> OnGetMiniBots;
        public event Action<CommandData> OnSetMiniBots;
        public event Action<CommandData> OnGetBattleList;
        public event Action<CommandData> OnGetUserResources;
        public event Action<CommandData> OnLoadBaseData;
        public event Action<CommandData> OnBuildResponse;
        public event Action<CommandData> OnProduceResponse;
        public event Action<CommandData> OnCompleteOneProductionResponse;
        public event Action<CommandData> OnPauseResumeConveyor;
        public event Action<CommandData> OnUpgradeResponse;
        public event Action<CommandData> OnDestroyResponse;
        public event Action<CommandData> OnSalvageResponse;
        public event Action<CommandData> OnPauseResumeBuildingResponse;
        public event Action<CommandData> OnPlayerBaseError;
        public event Action<CommandData> OnGetBattleUsersResponse;
        public event Action<CommandData> OnGetBattleUsersTeamResponse;
        public event Action<CommandData> OnGetBattleSingleUsersResponse;
        public event Action<CommandData> OnGetDataWithUserList;
        public event Action AllUsersReady;
        public event Action<CommandData> OnLeaveBattle;
        public event Action<CommandData> OnJoinNewUser;
        /// <summary>
        /// Receives the raw nextUpdateTime value and the controller name, which is empty when the
        /// reply names none. Raised by CheckForNextUpdateTime before the reply's own handler runs.
        /// </summary>
        public event Action<long, string> OnNextUpdateTimeReceived;
        /// <summary>
        /// Raised for FinishBattle replies, whether they report success or failure.
        /// </summary>
        public event Action<CommandData> FinishBattleResponse;
        public event Action<CommandData> OnConverTritiumToDeuteriumResponse;
        public event Action<CommandData> OnFinishBuildingResponse;
        /// <summary>
        /// Raised for ServerCommand.GetGenerals replies. It is a different event from
        /// OnGetGenerals, which serves HangarGetLords.
        /// </summary>
        public event Action<CommandData> GetGeneralsResponse;
        public event Action<CommandData> OnBattleAwaken;
        public event Action<CommandData> OnEventNotification;
        public event Action<CommandData> OnQuestStateChanged;
        public event Action<CommandData> OnAutoEspionagePerformed;
        public event Action<CommandData> OnAutoExplorationPerformed;
        /// <summary>
        /// Unlike most events here, it receives a Shop built from the reply's "shop" sub-object
        /// rather than the raw CommandData.
        /// </summary>
        public event Action<global::Shop.Shop> OnGetShop;
        /// <summary>
        /// Raised for every reply that the reconnect and relogin checks do not consume, after error
        /// popups and before the command-specific handler.
        /// </summary>
        public event Action<CommandData> OnDataReceived;
        public event Action<CommandData> OnGetRatingPageResponse;
        public event Action<CommandData> OnGetDailyBonusRerollResponse;
        public event Action<CommandData> OnGetDailyBonusCollectResponse;
        public event Action<CommandData> OnGetDailyBonusActivateNextDayResponse;
        public event Action<CommandData> OnGetDailyBonusAddDaysDebugResponse;
        public event Action<CommandData> OnPushChatResponce;
        public event Action<CommandData> OnInviteToTeamResponse;
        public event Action<CommandData> OnInviteToBattleResponse;

        /// <summary>
        /// Returns the instance made in the static constructor.
        /// </summary>
        public static NetworkCommandsProcessor Instance
        {
            get { return SingletonInstance; }
        }

        /// <summary>
        /// Returns true only for the NO_ENOUGH_RIGHTS error. The caller then drops the reply
        /// without raising any event.
        /// </summary>
        private bool ReloginIfNeeded(String error)
        {
            if (error == "NO_ENOUGH_RIGHTS")
            {
                // Deferred to the next frame, so BaseModel.Relogin runs after the current dispatch
                // has returned rather than inside it.
                MonoBehaviourInstance.ExecuteAtNextFrame(() => BaseModel.Relogin());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Order matters. The reconnect and relogin checks come first because a reply they consume
        /// must reach neither popups nor subscribers. Next-update time and the error popup are
        /// handled before any subscriber is called. requestData is the request this reply answers;
        /// here it is used only for error reporting.
        /// </summary>
        public void ProcessServerCommand(CommandData commandData, CommandData requestData)
        {
            var serverCommand = commandData.GetServerCommand();
            // Yields ErrorCodes.None for successful replies and for replies without a "success"
            // key, so the checks below fire only on an explicit failure.
            var error = GetError(commandData);

            if (ReconnectToAnotherServerIfNeeded(error, commandData, requestData))
                return;
            if (ReloginIfNeeded(error))
                return;

            CheckForNextUpdateTime(commandData);

            ServerErrorMessagePopup.ShowServerErrorIfNeeded(commandData, requestData);

            // Extra alert only in the scene named "hangar"; this line raises no alert for the same
            // error in any other scene.
            if (Application.loadedLevelName == "hangar" && error == AppGlobalConstants.ErrorCodes.BattleCanNotJoin)
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.BattleCanNotJoin);

            // Fires before the specific handler, including for failed replies and for commands
            // missing from the table.
            if (OnDataReceived != null)
                OnDataReceived(commandData);

            // Unknown commands are ignored silently. Handlers also receive failed replies, so
            // subscribers must check GetSuccess or GetError themselves.
            if (_eventHandlers.ContainsKey(serverCommand))
                _eventHandlers[serverCommand](commandData);
        }

        /// <summary>
        /// Acts only on MODULE_IS_ABSENT. It reports the failure with request and reply details,
        /// then advances the IP list. If an untried address remains, it switches NetworkClient to a
        /// random address and returns true so the reply is dropped. Once every address has been
        /// tried, it returns false and the reply goes through normal failure handling.
        /// </summary>
        private bool ReconnectToAnotherServerIfNeeded(String error, CommandData data, CommandData requestData)
        {
            var isModuleAbsentError = error == "MODULE_IS_ABSENT";
            if (!isModuleAbsentError)
                return false;

            // The developer report is built from both the reply and the request, so it is sent
            // even when no address is left to try.
            string message = ServerErrorMessagePopup.GetMessageToDevelopers(data, requestData);
            ProblemLoggerController.SendToDevelopers(error, message);

            AppGlobalVariables.RandomIpLoader.MoveToNextIP();
            if (AppGlobalVariables.RandomIpLoader.AllIPsTried)
            {
                Debug.Log("Reconnect tried all ips");
                return false;
            }

            // GetRandomIP chooses the host; the port stays AppGlobalVariables.Port across every
            // switch.
            var ip = AppGlobalVariables.RandomIpLoader.GetRandomIP();
            NetworkClient.Instance.ChangeServer(ip, AppGlobalVariables.Port);

            return true;
        }

        /// <summary>
        /// Forwards an optional server-side next-update time to whoever listens. With no listener
        /// the value is only logged and is not kept.
        /// </summary>
        private void CheckForNextUpdateTime(CommandData commandData)
        {
            // long.MaxValue is both the default for a missing key and the "absent" marker, so a
            // reply carrying exactly long.MaxValue is treated as having no update time. Example:
            // nextUpdateTime 1500 with no controller name raises OnNextUpdateTimeReceived(1500,
            // empty name).
            var nextUpdateTime = commandData.GetLong("nextUpdateTime", long.MaxValue);
            if (nextUpdateTime == long.MaxValue)
                return;

            string nextUpdateTimeControllerName = string.Empty;
            // The controller name is read only when present; without this check GetString would be
            // called on a missing key.
            if (commandData.ContainsKey("nextUpdateTimeControllerName"))
                nextUpdateTimeControllerName = commandData.GetString("nextUpdateTimeControllerName");

            if (OnNextUpdateTimeReceived != null)
                OnNextUpdateTimeReceived(nextUpdateTime, nextUpdateTimeControllerName);
            else
                Debug.Log("CheckForNextUpdateTime received but no one is listening for event.");
        }

        /// <summary>
        /// Sets only the listed events to null. Others such as OnRegister, OnServerReady,
        /// OnDataReceived, OnNextUpdateTimeReceived and the building, daily bonus, rating and chat
        /// events keep their subscribers. Assigning null is allowed here because these are
        /// field-like events declared in this class.
        /// </summary>
        public void RemoveAllEventHandlers()
        {
            OnLogin = null;
            OnLoginWiaWeb = null;
            OnGetConfig = null;
            OnGetData = null;
            OnBattleEvent = null;
            OnStartBattle = null;
            OnSetShip = null;
            OnGetShip = null;
            OnGetBattleList = null;
            OnLeaveBattle = null;

            OnPlayerBaseError = null;

            OnLoadBaseData = null;
            OnGetUserResources = null;

            OnGetBattleUsersResponse = null;
            OnGetBattleUsersTeamResponse = null;
            OnGetBattleSingleUsersResponse = null;
            OnGetDataWithUserList = null;

            OnHireGeneralEvent = null;
            OnDismissGeneralEvent = null;

            OnGetShop = null;
        }

        /// <summary>
        /// A reply without a "success" key counts as failed here.
        /// </summary>
        public static bool GetSuccess(CommandData data)
        {
            if (!data.ContainsKey("success"))
                return false;

            return data.GetBool("success");
        }

        /// <summary>
        /// Returns ErrorCodes.None both when "success" is true and when the key is missing. A reply
        /// without the flag is therefore neither a success for GetSuccess nor an error here. Only
        /// an explicit false yields the reply's "error" string.
        /// </summary>
        public static String GetError(CommandData data)
        {
            if (!data.ContainsKey("success"))
                return AppGlobalConstants.ErrorCodes.None;

            bool success = data.GetBool("success");
            if (!success)
            {
                // The error text is used directly as a code; ProcessServerCommand compares it with
                // constants such as "MODULE_IS_ABSENT", "NO_ENOUGH_RIGHTS" and
                // ErrorCodes.BattleCanNotJoin.
                return data.GetString("error");
            }

            return AppGlobalConstants.ErrorCodes.None;
        }

        /// <summary>
        /// Returns true when a popup was shown, with the error code used as the message key.
        /// Callers can use the result to stop processing a failed reply.
        /// </summary>
        public static Boolean ShowErrorIfExists(CommandData data)
        {
            var error = NetworkCommandsProcessor.GetError(data);
            if (error == AppGlobalConstants.ErrorCodes.None)
                return false;

            PopUpController.Instance.showAlertWithMessageKey(error);
            return true;
        }

        #region Command handlers

        /// <summary>
        /// The handlers below share one pattern: they log a warning when no one subscribed,
        /// otherwise they raise the event with the unchanged reply.
        /// </summary>
        private void OnLoginHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        private void OnLoginViaFacebookHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        /// <summary>
        /// Raises the general OnLogin first and then the web-only OnLoginWiaWeb. OnLoginWiaWeb
        /// fires even when OnLogin had no subscriber.
        /// </summary>
        private void OnLoginViaWebHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);

            if (OnLoginWiaWeb != null)
                OnLoginWiaWeb(data);
        }

        private void OnLoginViaLauncherHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        private void OnLoginViaTwitterHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        private void OnLoginViaDeviceIdHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        /// <summary>
        /// Game-master switch-user replies share OnLogin with regular logins, so the same login
        /// subscribers handle them.
        /// </summary>
        private void OnGameMasterLoginViaLoginHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        private void OnGameMasterLoginViaPlayerNameHandler(CommandData data)
        {
            if (OnLogin == null)
                Debug.LogWarning("No handler for OnLoginEvent");
            else
                OnLogin(data);
        }

        private void OnRegisterHandler(CommandData data)
        {
            if (OnRegister == null)
                Debug.LogWarning("No handler for OnLoginViaFacebookEvent");
            else
                OnRegister(data);
        }

        private void OnSetOnceFacebookIdHandler(CommandData data)
        {
            if (OnSetOnceFacebookId == null)
                Debug.LogWarning("No handler for OnSetOnceFacebookIdHandler");
            else
                OnSetOnceFacebookId(data);
        }

        private void OnPushSubscriptionHandler(CommandData data)
        {
            if (OnPushSubscription == null)
                Debug.LogWarning("No handler for OnPushSubscriptionHandler");
            else
                OnPushSubscription(data);
        }

        /// <summary>
        /// Raised for ServerReady replies; GetSendServerReadyCommand builds that request with the
        /// client locale.
        /// </summary>
        private void OnServerReadyHandler(CommandData data)
        {
            if (OnServerReady == null)
                Debug.LogWarning("No handler for OnServerReadyEvent");
            else
                OnServerReady(data);
        }

        private void OnSaveExternalInviteHandler(CommandData data)
        {
            if (OnSaveExternalInvite == null)
                Debug.LogWarning("No handler for OnSaveExternalInviteEvent");
            else
                OnSaveExternalInvite(data);
        }

        private void OnActivateExternalInviteAwardHandler(CommandData data)
        {
            if (OnActivateExternalInviteAward == null)
                Debug.LogWarning("No handler for OnActivateExternalInviteAwardEvent");
            else
                OnActivateExternalInviteAward(data);
        }

        private void OnLoadSnapshotHandler(CommandData data)
        {
            if (OnLoadSnapshotEvent == null)
                Debug.LogWarning("No handler for OnLoadSnapshotEvent");
            else
                OnLoadSnapshotEvent(data);
        }

        private void OnGetUserResourcesHandler(CommandData data)
        {
            if (OnGetUserResources == null)
                Debug.LogWarning("No handler for OnGetUserResources");
            else
                OnGetUserResources(data);
        }

        /// <summary>
        /// While BattleClient.BattleEntered is true, the reply bypasses OnLoadBaseData and calls
        /// BattleClient.LoadbaseDataAfterLeavingBattle instead, without passing the reply on.
        /// Subscribers see base data only outside a battle.
        /// </summary>
        private void OnLoadBaseDataHandler(CommandData data)
        {
            if(BattleClient.BattleEntered)
            {
                BattleClient.LoadbaseDataAfterLeavingBattle();
            }
            else if (OnLoadBaseData == null)
                Debug.LogWarning("No handler for OnLoadBaseData");
            else
                OnLoadBaseData(data);
        }

        private void OnPlayerBaseErrorHandler(CommandData data)
        {
            if (OnPlayerBaseError == null)
                Debug.LogWarning("No handler for OnPlayerBaseError");
            else
                OnPlayerBaseError(data);
        }

        /// <summary>
        /// Has an empty body, so heartbeat replies raise only OnDataReceived and any next-update
        /// time.
        /// </summary>
        private void OnHeartbeatHandler(CommandData data)
        {
        }

        private void OnBattleEventHandler(CommandData data)
        {
            if (OnBattleEvent == null)
                Debug.LogWarning("No handler for OnBattleEvent");
            else
                OnBattleEvent(data);
        }

        /// <summary>
        /// Handles GetBattleConfig replies, the command that SendGetConfig sends.
        /// </summary>
        private void OnGetConfigHandler(CommandData data)
        {
            if (OnGetConfig == null)
                Debug.LogWarning("No handler for OnGetConfig");
            else
                OnGetConfig(data);
        }

        /// <summary>
        /// Handles GetBattleData replies, the command that SendGetData sends.
        /// </summary>
        private void OnGetDataHandler(CommandData data)
        {
            if (OnGetData == null)
                Debug.LogWarning("No handler for OnGetData");
            else
                OnGetData(data);
        }

        private void FinishBattleHandler(CommandData data)
        {
            if (FinishBattleResponse == null)
                Debug.LogWarning("No handler for FinishBattleResponse");
            else
                FinishBattleResponse(data);
        }

        private void OnStartBattleHandler(CommandData data)
        {
            if (OnStartBattle == null)
                Debug.LogWarning("No handler for OnStartBattle");
            else
                OnStartBattle(data);
        }

        /// <summary>
        /// The reply data is dropped because DisbandTeamAction takes no arguments.
        /// </summary>
        private void DisbandTeam(CommandData data)
        {
            if (DisbandTeamAction == null)
                Debug.LogWarning("No handler for Disband Team");
            else
                DisbandTeamAction();
        }

        /// <summary>
        /// A reply without "users" raises nothing, not even OnGetDataWithUserList. With it, the
        /// command-specific event fires first and then the shared user-list event; the team and
        /// single variants follow the same order.
        /// </summary>
        private void OnGetBattleUsersHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
                return;

            if (OnGetBattleUsersResponse == null)
                Debug.LogWarning("No handler for OnGetBattleUserList");
            else
                OnGetBattleUsersResponse(data);

            // Runs even when the specific event had no subscriber, so user-list listeners always
            // see the data.
            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// Same flow as OnGetBattleUsersHandler, ending in the team-specific event.
        /// </summary>
        private void OnGetBattleUsersTeamHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
                return;

            if (OnGetBattleUsersTeamResponse == null)
                Debug.LogWarning("No handler for OnGetBattleUserList");
            else
                OnGetBattleUsersTeamResponse(data);

            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// Public and silent when unsubscribed, so other code can push data into the same user-list
        /// event that the three battle-user handlers feed.
        /// </summary>
        public void OnGetDataWithUserListHandler(CommandData data)
        {
            if (OnGetDataWithUserList != null)
                OnGetDataWithUserList(data);
        }

        private void OnGetBattleSingleUsersHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
                return;

            if (OnGetBattleSingleUsersResponse == null)
            {
                // Warns only when AppGlobalVariables.LoggingNetworkEnabled is set, unlike most
                // handlers here, which always warn.
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    Debug.LogWarning("No handler for OnGetBattleUserList");
            }
            else
                OnGetBattleSingleUsersResponse(data);

            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// ExitFromBattle and LeaveBattle replies both raise OnLeaveBattle. Only this path makes
        /// its warning depend on LoggingNetworkEnabled.
        /// </summary>
        private void OnExitFromBattleResponce(CommandData data)
        {
            if (OnLeaveBattle == null)
            {
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    Debug.LogWarning("No handler for OnLeaveBattle");
            }
            else
                OnLeaveBattle(data);
        }

        private void OnLeaveBattleHandler(CommandData data)
        {
            if (OnLeaveBattle == null)
                Debug.LogWarning("No handler for OnLeaveBattle");
            else
                OnLeaveBattle(data);
        }

        private void OnJoinNewUserHandler(CommandData data)
        {
            if (OnJoinNewUser == null)
                Debug.LogWarning("No handler for OnJoinNewUser");
            else
                OnJoinNewUser(data);
        }

        private void OnSetMiniBotsHandler(CommandData data)
        {
            if (OnSetMiniBots == null)
                Debug.LogWarning("No handler for OnSetMiniBots");
            else
                OnSetMiniBots(data);
        }

        private void OnGetMiniBotsHandler(CommandData data)
        {
            if (OnGetMiniBots == null)
                Debug.LogWarning("No handler for OnGetMiniBots");
            else
                OnGetMiniBots(data);
        }

        /// <summary>
        /// Handles HangarGetShip replies. SendGetShip returns the messageId it put in the request.
        /// </summary>
        private void OnGetShipHandler(CommandData data)
        {
            if (OnGetShip == null)
                Debug.LogWarning("No handler for OnGetShip");
            else
                OnGetShip(data);
        }

        /// <summary>
        /// Serves ServerCommand.HangarGetLords and raises OnGetGenerals, which is a different event
        /// from GetGeneralsResponse.
        /// </summary>
        private void OnGetGeneralsHandler(CommandData data)
        {
            if (OnGetGenerals == null)
                Debug.LogWarning("No handler for OnGetGenerals");
            else
                OnGetGenerals(data);
        }

        private void OnGeneralChangeNotificationHandler(CommandData data)
        {
            if (OnGeneralChangeNotification == null)
                Debug.LogWarning("No handler for OnHangarEquipAction");
            else
                OnGeneralChangeNotification(data);
        }

        private void OnBasesLocationChangeNotificationHandler(CommandData data)
        {
            if (OnBasesLocationChangeNotification == null)
                Debug.LogWarning("No handler for OnBasesLocationChangeNotification");
            else
                OnBasesLocationChangeNotification(data);
        }

        private void OnHireGeneral(CommandData data)
        {
            if (OnHireGeneralEvent == null)
                Debug.LogWarning("No handler for OnHireGeneral");
            else
                OnHireGeneralEvent(data);
        }

        private void OnDismissGeneral(CommandData data)
        {
            if (OnDismissGeneralEvent == null)
                Debug.LogWarning("No handler for OnDismissGeneral");
            else
                OnDismissGeneralEvent(data);
        }

        private void OnSetShipHandler(CommandData data)
        {
            if (OnSetShip == null)
                Debug.LogWarning("No handler for OnSetShip");
            else
                OnSetShip(data);
        }

        /// <summary>
        /// Battle list updates warn only with LoggingNetworkEnabled set.
        /// </summary>
        private void OnBattleListUpdateHandler(CommandData data)
        {
            if (OnGetBattleList == null)
            {
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    Debug.LogWarning("No handler for OnBattleListUpdate");
            }
            else
                OnGetBattleList(data);
        }

        /// <summary>
        /// The Shop is built only when someone listens; with no subscriber, the "shop" sub-object
        /// is never read.
        /// </summary>
        private void OnGetShopHandler(CommandData data)
        {
            if (OnGetShop == null)
                Debug.LogWarning("No handler for OnGetShop");
            else
                OnGetShop(new global::Shop.Shop(data.GetCommandData("shop")));
        }

        /// <summary>
        /// Handles BuildBuilding replies. This and the other building replies below pass the raw
        /// reply and raise their event on success and failure alike.
        /// </summary>
        private void OnBuildHandler(CommandData data)
        {
            if (OnBuildResponse == null)
                Debug.LogWarning("No handler for OnBuildCommandResponse in OnBuildHandler");
            else
                OnBuildResponse(data);
        }

        /// <summary>
        /// Handles Produce replies; GetSendProduceCommand builds the matching request.
        /// </summary>
        private void OnProduceHandler(CommandData data)
        {
            if (OnProduceResponse == null)
                Debug.LogWarning("No handler for OnProduceResponse in OnProduceHandler");
            else
                OnProduceResponse(data);
        }

        private void OnCompleteOneProductionHandler(CommandData data)
        {
            if (OnCompleteOneProductionResponse == null)
                Debug.LogWarning("No handler for OnProduceResponse in OnProduceHandler");
            else
                OnCompleteOneProductionResponse(data);
        }

        /// <summary>
        /// Handles PauseResumeConveyor replies; SendPauseResumeConveyor builds the matching
        /// request.
        /// </summary>
        private void OnPauseResumeConveyorHandler(CommandData data)
        {
            if (OnPauseResumeConveyor == null)
                Debug.LogWarning("No handler for OnPauseResumeConveyor in OnPauseResumeConveyorHandler");
            else
                OnPauseResumeConveyor(data);
        }

        private void OnUpgradeHandler(CommandData data)
        {
            if (OnUpgradeResponse == null)
                Debug.LogWarning("No handler for OnUpgradeResponse in OnUpgradeHandler");
            else
                OnUpgradeResponse(data);
        }

        private void OnDestroyHandler(CommandData data)
        {
            if (OnDestroyResponse == null)
                Debug.LogWarning("No handler for OnDestroyResponse in OnDestroyHandler");
            else
                OnDestroyResponse(data);
        }

        private void OnSalvageHandler(CommandData data)
        {
            if (OnSalvageResponse == null)
                Debug.LogWarning("No handler for OnSalvageResponse in OnSalvageHandler");
            else
                OnSalvageResponse(data);
        }

        /// <summary>
        /// OnReloadConfigurationEvent is parameterless, so the reply content is not forwarded.
        /// </summary>
        private void OnReloadConfigurationHandler(CommandData data)
        {
            if (OnReloadConfigurationEvent == null)
                Debug.LogWarning("No handler for OnReloadConfigurationEvent in OnReloadConfigurationHandler");
            else
                OnReloadConfigurationEvent();
        }

        private void OnPauseResumeBuildingHandler(CommandData data)
        {
            if (OnPauseResumeBuildingResponse == null)
                Debug.LogWarning("No handler for OnPauseResumeBuildingResponse in OnPauseResumeBuildingHandler");
            else
                OnPauseResumeBuildingResponse(data);
        }

        /// <summary>
        /// Table entry for ServerCommand.GetGenerals; GetSendGetGeneralListCommand builds that
        /// request.
        /// </summary>
        private void GetGeneralsHandler(CommandData data)
        {
            if (GetGeneralsResponse == null)
                Debug.LogWarning("No handler for GetGeneralResponse in GetGeneral");
            else
                GetGeneralsResponse(data);
        }

        /// <summary>
        /// Serves GetCurrentUserInRating, GetPointedUserInRating and GetRatingRange alike.
        /// Subscribers must tell the three kinds apart from the reply content.
        /// </summary>
        private void OnGetRatingPageHandler(CommandData data)
        {
            if (OnGetRatingPageResponse == null)
                Debug.LogWarning("No handler for GetRatingPageResponse");
            else
                OnGetRatingPageResponse(data);
        }

        /// <summary>
        /// These daily bonus handlers are public, so code can invoke them directly with a
        /// CommandData as well as through the dispatch table.
        /// </summary>
        public void OnGetDailyBonusRerollHandler(CommandData data)
        {
            if (OnGetDailyBonusRerollResponse == null)
                Debug.LogWarning("No handler for GetDailyBonusRerollResponse");
            else
                OnGetDailyBonusRerollResponse(data);
        }

        public void OnGetDailyBonusCollectHandler(CommandData data)
        {
            if (OnGetDailyBonusCollectResponse == null)
                Debug.LogWarning("No handler for GetDailyBonusCollectResponse");
            else
                OnGetDailyBonusCollectResponse(data);
        }

        public void OnGetDailyBonusActivateNextDayHandler(CommandData data)
        {
            if (OnGetDailyBonusActivateNextDayResponse == null)
                Debug.LogWarning("No handler for GetDailyBonusActivateNextDayResponse");
            else
                OnGetDailyBonusActivateNextDayResponse(data);
        }

        /// <summary>
        /// Handles DailyBonusReactivate replies; GetSendDailyBonusAddDaysDebugRequestCommand builds
        /// that request with "day" set to 1.
        /// </summary>
        public void OnGetDailyBonusAddDaysDebugHandler(CommandData data)
        {
            if (OnGetDailyBonusAddDaysDebugResponse == null)
                Debug.LogWarning("No handler for GetDailyBonusAddDaysDebugResponse");
            else
                OnGetDailyBonusAddDaysDebugResponse(data);
        }

        /// <summary>
        /// Handles the reply to the ConverTritiumToDeuterium command that
        /// SendConverTritiumToDeuterium sends.
        /// </summary>
        private void OnConverTritiumToDeuteriumHandler(CommandData data)
        {
            if (OnConverTritiumToDeuteriumResponse == null)
                Debug.LogWarning("No handler for OnConverTritiumToDeuterium");
            else
                OnConverTritiumToDeuteriumResponse(data);
        }

        private void OnFinishBuildingHandler(CommandData data)
        {
            if (OnFinishBuildingResponse == null)
                Debug.LogWarning("No handler for OnFinishBuilding");
            else
                OnFinishBuildingResponse(data);
        }

        private void OnQuestStateChangedHandler(CommandData data)
        {
            if (OnQuestStateChanged == null)
                Debug.LogWarning("No handler for OnQuestStateChanged");
            else
                OnQuestStateChanged(data);
        }

        private void OnTutorialStepSet(CommandData data)
        {
            bool success = data.GetBool("success");
        }

        /// <summary>
        /// Unlike most handlers, the chat handler and the two invite handlers below stay silent
        /// when nobody subscribed.
        /// </summary>
        private void OnPushChatHandler(CommandData data)
        {
            if (OnPushChatResponce != null)
                OnPushChatResponce(data);
        }

        private void OnTeamInviteHandler(CommandData data)
        {
            if (OnInviteToTeamResponse != null)
                OnInviteToTeamResponse(data);
        }

        private void OnBattleInviteHandler(CommandData data)
        {
            if (OnInviteToBattleResponse != null)
                OnInviteToBattleResponse(data);
        }

        /// <summary>
        /// Not event based: each such notification goes straight to
        /// PremiumServicesController.Instance.
        /// </summary>
        private void OnPremiumServiceCreatedNotification(CommandData data)
        {
            PremiumServicesController.Instance.OnCreatePremiumServiceNotificationReceived(data);
        }

        private void OnBattleAwakeHandler(CommandData data)
        {
            if (OnBattleAwaken == null)
                Debug.LogWarning("No handler for OnBattleAwakeHandler");
            else
                OnBattleAwaken(data);
        }

        private void OnEventNotificationHandler(CommandData data)
        {
            if (OnEventNotification == null)
                Debug.LogWarning("No handler for OnEventNotification");
            else
                OnEventNotification(data);
        }

        private void OnAutoEspionagePerformedHandler(CommandData data)
        {
            if (OnAutoEspionagePerformed == null)
                Debug.LogWarning("No handler for OnAutoEspionagePerformedHandler");
            else
                OnAutoEspionagePerformed(data);
        }

        private void OnAutoExplorationPerformedHandler(CommandData data)
        {
            if (OnAutoExplorationPerformed == null)
                Debug.LogWarning("No handler for OnAutoExplorationPerformedHandler");
            else
                OnAutoExplorationPerformed(data);
        }

        #endregion

        #region Senders

        /// <summary>
        /// Sends the amount under "tritium"; the reply is delivered to response through
        /// SendToServer's delegate overload.
        /// </summary>
        public void SendConverTritiumToDeuterium(int tritiumAmount, NetworkCommands.SendToServerResponseDelegate response)
        {
            CommandData data = new CommandData(ServerCommand.ConverTritiumToDeuterium);
            data.SetInt("tritium", tritiumAmount);
            SendToServer(data, response);
        }

        /// <summary>
        /// Only builds the request; the caller must queue it. It still sets
        /// AppGlobalVariables.CurrentLogin to username right away, while the Send…Login methods
        /// below reset it to empty. autoCreate defaults to false.
        /// </summary>
        public static CommandData GetSendLoginCommand(string username, string password, bool autoCreate = false)
        {
            AppGlobalVariables.CurrentLogin = username;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("name", username);
            commandData.SetString("password", password);
            // The version string goes through UpdaterLogic.StringVersionToObsoleteInt; every
            // "version" field in this class uses the same conversion.
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetBool("autoCreate", autoCreate);
            commandData.SetInt("duration", LoginDuration);

            return commandData;
        }

        public void SendLoginViaFacebook(string accessToken, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            // CurrentLogin is cleared because this request carries an access token instead of a
            // user name.
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.LoginViaFacebook);
            commandData.SetString("token", accessToken);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());

            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaTwitter(string token, string tokenSecret, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.LoginViaTwitter);
            commandData.SetString("token", token);
            // The secret goes out under the key "tokenSecurity", not "tokenSecret".
            commandData.SetString("tokenSecurity", tokenSecret);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Sends clientId as "siteClientId". CreateLoginBasedOnPreviousSessionCommand builds the
        /// same command, adds a messageId and returns it unsent.
        /// </summary>
        public void SendLoginViaWeb(string clientId, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.LoginBasedOnWebSessionId);
            commandData.SetString("siteClientId", clientId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaLauncherEvvitra(string token, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.LoginViaLauncherEvvitra);
            commandData.SetString("token", token);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Shared body for token logins that use the plain Login command with an AuthType; only
        /// SendLoginViaLauncherGameXP calls it here.
        /// </summary>
        private void SendLoginViaLauncher(string token, AuthType type, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            // clientType is 1 in every request that sets it: this one and the RALMETEC, VK, Google
            // and Steam senders.
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// GameXP login is SendLoginViaLauncher with AuthType.GAMEXP.
        /// </summary>
        public void SendLoginViaLauncherGameXP(string token, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            SendLoginViaLauncher(token, AuthType.GAMEXP, onResponse);
        }

        /// <summary>
        /// Name-and-password login tagged AuthType.LAUNCHER. Unlike GetSendLoginCommand, it does
        /// not record the login name in CurrentLogin.
        /// </summary>
        public void SendLoginViaLauncherRALMETEC(string login, string pass, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("name", login);
            commandData.SetString("password", pass);
            commandData.SetInt("type", (int)AuthType.LAUNCHER);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);
            // Always true here, whereas GetSendLoginCommand defaults autoCreate to false.
            commandData.SetBool("autoCreate", true);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Same fields as SendLoginViaLauncher but public; the caller chooses the AuthType.
        /// </summary>
        public void SendLoginViaVK(string token, AuthType type, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
             AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Same request shape as SendLoginViaVK, with an extra debug log line.
        /// </summary>
        public void SendLoginViaGoogle(string token, AuthType type, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            Debug.Log("NetworkCommandsProcessor.Send.SendLoginViaGoogle");
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// AuthType is fixed to STEAM instead of being passed in.
        /// </summary>
        public void SendLoginViaSteam(string token, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)AuthType.STEAM);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Resolves this machine's host name through DNS and returns the first IPv4 address in the
        /// resolved list as text.
        /// </summary>
        private string GetOwnIp()
        {
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// Uses the plain Login command with the device id under "id", not
        /// ServerCommand.LoginViaDeviceId. It attaches no callback and sends no clientType.
        /// </summary>
        public void SendLoginViaDeviceId(string deviceId, AuthType type)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            CommandData commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("id", deviceId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());
            commandData.SetInt("type", (int)type);
            commandData.SetInt("duration", LoginDuration);

            SendToServer(commandData);
        }

        /// <summary>
        /// Sends login and username as separate fields and, unlike the login senders, no duration.
        /// No callback is attached.
        /// </summary>
        public void SendRegister(string login, string password, string email, string userName)
        {
            CommandData commandData = new CommandData(ServerCommand.Register);
            commandData.SetString("login", login);
            commandData.SetString("password", password);
            commandData.SetString("email", email);
            commandData.SetString("username", userName);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());

            SendToServer(commandData);
        }

        /// <summary>
        /// Carries version and platform like the login senders, but no duration, and has no
        /// callback.
        /// </summary>
        public void SendSetOnceFacebookId(string accessToken)
        {
            CommandData data = new CommandData(ServerCommand.SetOnceFacebookId);
            data.SetString("token", accessToken);
            data.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            data.SetString("platform", Application.platform.ToString());

            SendToServer(data);
        }

        /// <summary>
        /// Each enum value is cast to int and added to an ArrayList because SetArray takes an
        /// ArrayList. For example, two notification types become a two-element array of their
        /// integer codes, in list order. An empty list sends an empty array.
        /// </summary>
        public void SendPushSubscription(String deviceToken, DeviceType deviceType, List<NotificationType> notificationTypes)
        {
            CommandData data = new CommandData(ServerCommand.PushSubscription);
            data.SetString("deviceToken", deviceToken);
            data.SetInt("deviceType", (int)deviceType);

            ArrayList typedArray = new ArrayList();
            foreach (NotificationType notificationType in notificationTypes)
            {
                typedArray.Add((int) notificationType);
            }
            data.SetArray("notificationTypes", typedArray);

            SendToServer(data);
        }

        /// <summary>
        /// onComplete is optional and receives GetSuccess of the reply, so a reply without a
        /// "success" key reports false.
        /// </summary>
        public void SaveExternalInvite(string id, AuthType type, Action<bool> onComplete = null)
        {
            CommandData data = new CommandData(ServerCommand.SaveExternalInvite);
            data.SetString("id", id);
            data.SetInt("type", (int)type);

            SendToServer(data, (responseData, requestData) =>
            {
                bool success = GetSuccess(responseData);
                if (onComplete != null)
                    onComplete(success);
            });
        }

        public void ActivateExternalInviteAward(AuthType authType)
        {
            CommandData data = new CommandData(ServerCommand.ActivateExternalInviteAward);
            data.SetInt("type", (int)authType);

            SendToServer(data);
        }

        /// <summary>
        /// Static admin senders of the debug panel: each hands its request to the UI-test recorder,
        /// then queues it through NetworkClient with no response callback.
        /// </summary>
        public static void SendRecounPlayer(string name, int quantity)
        {
            var data = new CommandData(ServerCommand.LongRecountAccount);
            data.SetInt("quantity", quantity);
            data.SetString("name", name);
            global::UnitTest.UnitTestDebugPanel.OnDebugPanelCommandReceived(data);
            SendToServer(data);
        }
        public static void SendTurnOffPremium(string name)
        {
            var data = new CommandData(ServerCommand.TurnOffPremium);
            data.SetString("name", name);
            global::UnitTest.UnitTestDebugPanel.OnDebugPanelCommandReceived(data);
            SendToServer(data);
        }

        /// <summary>
        /// baseId is read from BaseView2.ShownBaseId when the command is built, not when it is
        /// queued. Building the command and then switching bases still targets the earlier base.
        /// </summary>
        public static CommandData GetSendSetResourcesCommand(EntityType type, long quantity)
        {
            CommandData data = new CommandData(ServerCommand.SetResources);
            data.SetInt("type", (int)type);
            data.SetLong("quantity", quantity);
            data.SetLong("baseId", BaseView2.ShownBaseId);
            return data;
        }

        /// <summary>
        /// Returns an unsent SetScience request with category, name and level passed through
        /// unchanged.
        /// </summary>
        public static CommandData GetSetScienceCommand(string category, string name, int level)
        {
            CommandData data = new CommandData(ServerCommand.SetScience);
            data.SetString("category", category);
            data.SetString("name", name);
            data.SetInt("level", level);
            return data;
        }

        /// <summary>
        /// Captures BaseView2.ShownBaseId at build time, as GetSendSetResourcesCommand does.
        /// </summary>
        public static CommandData GetSendComepleteAllConstructionsCommand()
        {
            CommandData data = new CommandData(ServerCommand.CompleteAllConstructions);
            data.SetLong("baseId", BaseView2.ShownBaseId);
            return data;
        }

        public static CommandData GetSendEraseUserDataCommand()
        {
            return new CommandData(ServerCommand.EraseUserdata);
        }

        /// <summary>
        /// The mission removal builders all target a player by "username"; the pointed variants add
        /// one "missionId" string.
        /// </summary>
        public static CommandData GetRemoveAllInteractiveMissionsFromGamerCommand(string userName)
        {
            CommandData data = new CommandData(ServerCommand.RemoveAllInteractiveMissionsFromGamer);
            data.SetString("username", userName);
            return data;
        }

        public static CommandData GetRemoveAllStandaloneMissionsFromGamerCommand(string userName)
        {
            CommandData data = new CommandData(ServerCommand.RemoveAllStandaloneMissionsFromGamer);
            data.SetString("username", userName);
            return data;
        }

        public static CommandData GetRemovePointedInteractiveMissionsFromGamerCommand(string userName, string missionsId)
        {
            CommandData data = new CommandData(ServerCommand.RemovePointedInteractiveMissionsFromGamer);
            data.SetString("username", userName);
            data.SetString("missionId", missionsId);
            return data;
        }

        public static CommandData GetRemovePointedStandaloneMissionsFromGamerCommand(string userName, string missionsId)
        {
            CommandData data = new CommandData(ServerCommand.RemovePointedStandaloneMissionsFromGamer);
            data.SetString("username", userName);
            data.SetString("missionId", missionsId);
            return data;
        }

        /// <summary>
        /// This builder and the next two return a bare command with no fields.
        /// </summary>
        public static CommandData GetSendSetFakeDataCommand()
        {
            return new CommandData(ServerCommand.SetFakeData);
        }

        public static CommandData GetSendSetNewBaseCommand()
        {
            return new CommandData(ServerCommand.SetNewBase);
        }

        public static CommandData GetSendSetFakeDataForPublishersCommand()
        {
            return new CommandData(ServerCommand.SetFakeDataForPublishers);
        }

        /// <summary>
        /// Also captures the shown base at build time. premium defaults to false and is sent as
        /// "premiumSlot".
        /// </summary>
        public static CommandData GetSendProduceCommand(int buildingId, EntityType type, int count, bool premium = false)
        {
            CommandData commandData = new CommandData(ServerCommand.Produce);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("quantity", count);
            commandData.SetInt("buildingId", buildingId);
            commandData.SetBool("premiumSlot", premium);
            return commandData;
        }

        /// <summary>
        /// conveyorId goes out as "slotId" and work as "hasToWork". Two delegates are passed: the
        /// internal OnPauseResumeConveyorResponse first, then the caller's onResponse.
        /// </summary>
        public void SendPauseResumeConveyor(int buildingId, int conveyorId, bool work, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.PauseResumeConveyor);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            commandData.SetInt("buildingId", buildingId);
            commandData.SetInt("slotId", conveyorId);
            commandData.SetBool("hasToWork", work);

            SendToServer(commandData, OnPauseResumeConveyorResponse, onResponse);
        }

        private void OnPauseResumeConveyorResponse(CommandData responseData, CommandData requestData)
        {
        }

        /// <summary>
        /// capId is sent under "lordId".
        /// </summary>
        public void SendGetConfig(long capId, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.GetBattleConfig);
            commandData.SetLong("lordId", capId);

            // battleId is added only while no replay is playing; during replay the request has no
            // battleId.
            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// lordId comes from BattleClient.CurrentGeneralIdForBattle rather than from a parameter.
        /// </summary>
        public void SendGetData(string battleId)
        {
            CommandData commandData = new CommandData(ServerCommand.GetBattleData);
            commandData.SetLong("lordId", BattleClient.CurrentGeneralIdForBattle);
            commandData.SetString("battleId", battleId);

            // When no replay is playing, this overwrites the battleId argument with
            // BattleClient.EnteredBattleId, so the argument is what gets sent only during replay
            // playback.
            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData);
        }

        /// <summary>
        /// Stamps the request with AppGlobalVariables.ServerTick under "clientt". onResponse is
        /// optional and receives GetSuccess together with the reply's "servt" value.
        /// </summary>
        public void SendShoot(long time, int slot, int angle, int power, long lordId, Action<bool, long> onResponse = null)
        {
            CommandData commandData = new CommandData(ServerCommand.Shoot);
            commandData.SetLong("time", time);
            commandData.SetInt("slot", slot);
            commandData.SetInt("angle", angle);
            commandData.SetInt("power", power);
            commandData.SetLong("lordId", lordId);
            commandData.SetLong("clientt", AppGlobalVariables.ServerTick);

            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, (responseData, requestData) =>
            {
                if (onResponse != null)
                    onResponse(GetSuccess(responseData), responseData.GetLong("servt"));
            });
        }

        /// <summary>
        /// Goes through the Action&lt;bool&gt; overload of SendToServer, so onResponse receives
        /// GetSuccess of the reply.
        /// </summary>
        public void SendRespawnInBattle(Action<bool> onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.RespawnInBattle);

            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// onBattleLeft runs for any reply, successful or not, and this request carries no
        /// battleId.
        /// </summary>
        public void SendLeaveGeneralInBattle(Action onBattleLeft)
        {
            CommandData commandData = new CommandData(ServerCommand.LeaveGeneralInBattle);

            SendToServer(commandData, (responseData, requestData) =>
            {
                if (onBattleLeft != null)
                    onBattleLeft();
            });
        }
        /// <summary>
        /// An explicit battleId is written first and then replaced by BattleClient.EnteredBattleId
        /// whenever no replay is playing, so the argument is kept only during replay playback. With
        /// a null or empty argument during replay, no battleId is sent. Both optional delegates are
        /// passed on unchanged.
        /// </summary>
        public void SendActivateAutopilot(long shipId, string battleId = null, NetworkCommands.SendToServerResponseDelegate response1 = null, NetworkCommands.SendToServerResponseDelegate response2 = null)
        {
            CommandData commandData = new CommandData(ServerCommand.ActivateAutopilot);
            commandData.SetLong("shipId", shipId);

            if (!string.IsNullOrEmpty(battleId))
            {
                commandData.SetString("battleId", battleId);
            }

            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, response1, response2);
        }

        /// <summary>
        /// Follows the same battleId rules as SendActivateAutopilot.
        /// </summary>
        public void SendDeActivateAutopilot(long shipId, string battleId = null, NetworkCommands.SendToServerResponseDelegate response1 = null, NetworkCommands.SendToServerResponseDelegate response2 = null)
        {
            CommandData commandData = new CommandData(ServerCommand.DeactivateAutopilot);
            commandData.SetLong("shipId", shipId);

            if (!string.IsNullOrEmpty(battleId))
            {
                commandData.SetString("battleId", battleId);
            }

            if(!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, response1, response2);
        }

        /// <summary>
        /// Carries an explicit battleId only; the replay check used by other battle requests does
        /// not apply here.
        /// </summary>
        public void SendInviteUserInBattleFromBossCard(string name, string battleId, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.BattleTeamInviteUserFromBossCard);
            commandData.SetString("name", name);
            commandData.SetString("battleId", battleId);

            SendToServer(commandData, onResponse);
        }

        public void SendShopReload()
        {
            SendToServer(new CommandData(ServerCommand.ShopReload));
        }

        public void SendBuyLot(int lotId)
        {
            CommandData commandData = new CommandData(ServerCommand.BuyLot);
            commandData.SetInt("lotId", lotId);

            SendToServer(commandData);
        }

        /// <summary>
        /// A new messageId is written into the request and returned, so the caller keeps the same
        /// id that was sent.
        /// </summary>
        public Guid SendGetShip(int lordId)
        {
            Guid messageId = Guid.NewGuid();

            CommandData data = new CommandData(ServerCommand.HangarGetShip);
            data.SetInt("lordId", lordId);
            data.SetString("messageId", messageId.ToString());

            SendToServer(data);
            return messageId;
        }

        public void SendSetShip(ArrayList weapons)
        {
            Debug.Log("SEND SET SHIP");
        }

        public void SendGetMiniBots()
        {
            Debug.Log("SendGetMiniBots");
        }

        public void SendSetMiniBots(int nMiniBots)
        {
            Debug.Log("SendSetMiniBots");
        }

        /// <summary>
        /// lordId is the current player's first general (index 0), so PlayerModel.CurrPlayer must
        /// already hold one.
        /// </summary>
        public void SendBattleStartMoreAction(NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.BattleStartMoreAction);
            data.SetLong("lordId", PlayerModel.CurrPlayer.GetGeneralByInd(0).Id);

            SendToServer(data, onResponse);
        }

        public static CommandData GetSendGetGeneralListCommand()
        {
            return new CommandData(ServerCommand.GetGenerals);
        }

        public static CommandData GetSetFakeLordLevelCommand(long lordId, int levelID)
        {
            CommandData data = new CommandData(ServerCommand.SetFakeLordLevel);
            data.SetLong("lordId", lordId);
            data.SetInt("lordLevel", levelID);
            return data;
        }

        public static CommandData GetSendReturnLordFromFightCommand(long lordId)
        {
            CommandData command = new CommandData(ServerCommand.ReturnLordFromAction);
            command.SetLong("lordId", lordId);
            return command;
        }

        /// <summary>
        /// onResponse defaults to null; the Action&lt;bool&gt; overload then ignores the reply.
        /// </summary>
        public void SendLeaveBattleFromBattleScene(long lordId, string battleId, Action<bool> onResponse = null)
        {
            CommandData command = new CommandData(ServerCommand.ExitFromBattle);
            command.SetString("battleId", battleId);
            command.SetLong("lordId", lordId);

            SendToServer(command, onResponse);
        }

        /// <summary>
        /// Requests the rating page around the current player; the returned Guid is the "messageId"
        /// sent with it.
        /// </summary>
        public Guid SendCurrentPlayerRatingPageRequest(RatingFilter filter, RatingField sortingField, bool sortingAscending, int pageSize)
        {
            Guid messageId = Guid.NewGuid();
            CommandData data = new CommandData(ServerCommand.GetCurrentUserInRating);
            SetFilterAndSorting(data, filter, sortingField);
            data.SetBool("sortingAscending", sortingAscending);
            data.SetInt("count", pageSize);
            data.SetString("messageId", messageId.ToString());
            SendToServer(data);
            return messageId;
        }

        public Guid SendPointedPlayerRatingPageRequest(string playerName, RatingFilter filter, RatingField sortingField, bool sortingAscending, int pageSize)
        {
            Guid messageId = Guid.NewGuid();
            CommandData data = new CommandData(ServerCommand.GetPointedUserInRating);
            // The name is sent upper-cased, e.g. "abc" goes out as "ABC".
            data.SetString("name", playerName.ToUpper());
            SetFilterAndSorting(data, filter, sortingField);
            data.SetBool("sortingAscending", sortingAscending);
            data.SetInt("count", pageSize);
            data.SetString("messageId", messageId.ToString());
            SendToServer(data);
            return messageId;
        }

        public Guid SendCertainRatingPageRequest(int offsetInRows, RatingFilter filter, RatingField sortingField, bool sortingAscending, int pageSize)
        {
            Guid messageId = Guid.NewGuid();
            CommandData data = new CommandData(ServerCommand.GetRatingRange);
            // An offset of -1 leaves "startPosition" out; any other value, e.g. 40, is sent as the
            // start row.
            if(offsetInRows != -1)
                data.SetInt("startPosition", offsetInRows);
            SetFilterAndSorting(data, filter, sortingField);
            data.SetBool("sortingAscending", sortingAscending);
            data.SetString("messageId", messageId.ToString());
            data.SetInt("count", pageSize);
            SendToServer(data);
            return messageId;
        }

        /// <summary>
        /// Always sends ratingFilter, but omits sortingFieldId when the sort field is the attribute
        /// the filter groups by: FRACTIONS with FRACTION, CLANS with CLAN_NAME, EFTITLE with
        /// EFTITLE. Example: CLANS sorted by CLAN_NAME sends only ratingFilter, while CLANS sorted
        /// by any other field sends both keys.
        /// </summary>
        private void SetFilterAndSorting(CommandData data, RatingFilter filter, RatingField sortingField)
        {
            data.SetInt("ratingFilter", (int) filter);
            if(filter == RatingFilter.FRACTIONS && sortingField == RatingField.FRACTION)
            {
                return;
            }
            if(filter == RatingFilter.CLANS && sortingField == RatingField.CLAN_NAME)
            {
                return;
            }
            if(filter == RatingFilter.EFTITLE && sortingField == RatingField.EFTITLE)
            {
                return;
            }
            data.SetInt("sortingFieldId", (int) sortingField);
        }

        /// <summary>
        /// Reroll and next-day requests carry no fields and take no callback; of the daily bonus
        /// senders, only collect accepts one.
        /// </summary>
        public void SendDailyBonusRerollRequest()
        {
            CommandData data = new CommandData(ServerCommand.DailyBonusReroll);
            SendToServer(data);
        }

        public void SendDailyBonusCollectRequest(NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.DailyBonusCollect);
            SendToServer(data, onResponse);
        }
        public void SendDailyBonusActivateNextDayRequest()
        {
            CommandData data = new CommandData(ServerCommand.DailyBonusActivateNextDay);
            SendToServer(data);
        }

        /// <summary>
        /// Returns an unsent DailyBonusReactivate request with "day" set to 1.
        /// </summary>
        public static CommandData GetSendDailyBonusAddDaysDebugRequestCommand()
        {
            CommandData data = new CommandData(ServerCommand.DailyBonusReactivate);
            data.SetInt("day", 1);
            return data;
        }

        private void OnDailyBonusAddDaysResponse(CommandData responseData, CommandData requestData)
        {
            bool success = responseData.GetBool("success");
            Debug.Log("Convenient response handling worked, success = " + success);
        }

        /// <summary>
        /// Logs the step, then sends it as "tutorialStep"; onResponse may be null.
        /// </summary>
        public void SendSetTutorialStep(int finishedStep, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            Debug.Log("Set tutorial step " + finishedStep);
            CommandData data = new CommandData(ServerCommand.TutorialSetStep);
            data.SetInt("tutorialStep", finishedStep);
            SendToServer(data, onResponse);
        }

        public void SendBattleStartTutorialTraining(NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            SendToServer(GetSendBattleStartTutorialTrainingCommand(), onResponse);
        }

        /// <summary>
        /// Uses the same first-general rule as SendBattleStartMoreAction.
        /// </summary>
        public static CommandData GetSendBattleStartTutorialTrainingCommand()
        {
            CommandData data = new CommandData(ServerCommand.BattleStartTutorialTraining);
            data.SetLong("lordId", PlayerModel.CurrPlayer.GetGeneralByInd(0).Id);

            return data;
        }

        #endregion

        #region Old sendings

        /// <summary>
        /// Queues directly on NetworkClient with no callbacks. This is a different path from the
        /// delegate overloads below, which use ALNetwork.Send.
        /// </summary>
        public static void SendToServer(CommandData data)
        {
            NetworkClient.Instance.PutInQueue(data);
        }

        /// <summary>
        /// Returns an unsent ServerReady request carrying AppGlobalVariables.ClientLanguage as
        /// "locale".
        /// </summary>
        public static CommandData GetSendServerReadyCommand()
        {
            CommandData commandData = new CommandData(ServerCommand.ServerReady);
            commandData.SetString("locale", AppGlobalVariables.ClientLanguage);

            return commandData;
        }

        /// <summary>
        /// Adapts a bool callback to the delegate overload. A null response is allowed; the reply
        /// is then ignored.
        /// </summary>
        public static void SendToServer(CommandData requestData, Action<bool> response)
        {
            SendToServer(requestData, (responseData, requestData2) =>
            {
                if (response != null)
                    response(GetSuccess(responseData));
            });
        }

        /// <summary>
        /// Every delegate-based send in this class ends here; the responses array may be empty.
        /// </summary>
        public static void SendToServer(CommandData requestData, params NetworkCommands.SendToServerResponseDelegate[] responses)
        {
            ALNetwork.Send(requestData, responses);
        }

        /// <summary>
        /// Wraps several prepared requests in one CommandsBatch under "commands". The callbacks
        /// attach to the batch as a whole, not to each inner request.
        /// </summary>
        public static void SendToServer(ArrayList requestsData, params NetworkCommands.SendToServerResponseDelegate[] responses)
        {
            CommandData data = new CommandData(ServerCommand.CommandsBatch);
            data.SetArray("commands", requestsData);
            SendToServer(data, responses);
        }


        public static CommandData GetSendFreezeBotsCommand()
        {
            return GetSetBotStatusCommand(true);
        }

        public static CommandData GetSendUnfreezeBotsCommand()
        {
            return GetSetBotStatusCommand(false);
        }

        /// <summary>
        /// Freeze and unfreeze share the FreezeBots command and differ only in "state": true
        /// freezes, false unfreezes. Like other battle requests, battleId is added only while no
        /// replay is playing.
        /// </summary>
        private static CommandData GetSetBotStatusCommand(Boolean status)
        {
            CommandData data = new CommandData(ServerCommand.FreezeBots);
            data.SetBool("state", status);

            if(!BattleRepeatController.ReplayIsPlaying)
                data.SetString("battleId", BattleClient.EnteredBattleId);

            return data;
        }

        /// <summary>
        /// A null subscriberName leaves "to" out.
        /// </summary>
        public void SendSubscribeForChat(ChatController.ChatType type, String subscriberName, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.ChatSubscribe);
            data.SetInt("type", (int)type);
            if(subscriberName!= null)
                data.SetString("to", subscriberName);

            SendToServer(data, onResponse);
        }

        /// <summary>
        /// A null subscriberName leaves out "from"; the unsubscribe request uses that key where the
        /// subscribe request uses "to".
        /// </summary>
        public void SendUnSubscribeForChat(ChatController.ChatType type, String subscriberName, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.ChatUnSubscribe);
            data.SetInt("type", (int)type);
            if (subscriberName != null)
                data.SetString("from", subscriberName);

            SendToServer(data, onResponse);
        }

        /// <summary>
        /// usersList and to are each omitted when null; body is always sent, even when it is null.
        /// </summary>
        public void SendMessageOnChat(ChatController.ChatType type, ArrayList subscriberName, String bodyText, String To, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.SendMessageOnChat);
            data.SetInt("type", (int)type);
            if (subscriberName != null)
                data.SetArray("usersList", subscriberName);
            if (To != null)
                data.SetString("to", To);
            data.SetString("body", bodyText);

            SendToServer(data, onResponse);
        }

        /// <summary>
        /// lockDuration is sent as a string, exactly as passed.
        /// </summary>
        public void SendLockChat(String userName, String lockDuration, String description, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData data = new CommandData(ServerCommand.ChatLock);
            data.SetString("username", userName);
            data.SetString("lockDuration", lockDuration);
            data.SetString("description", description);

            SendToServer(data, onResponse);
        }

        /// <summary>
        /// Builds the web-session login without sending it and without touching CurrentLogin,
        /// unlike SendLoginViaWeb.
        /// </summary>
        public CommandData CreateLoginBasedOnPreviousSessionCommand(string clientId)
        {
            CommandData commandData = new CommandData(ServerCommand.LoginBasedOnWebSessionId);
            commandData.SetString("siteClientId", clientId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", Application.platform.ToString());

            // Adds a fresh messageId only if the CommandData constructor has not already set one,
            // so the returned request always carries an id.
            if (!commandData.ContainsKey("messageId"))
                commandData.SetString("messageId", Guid.NewGuid().ToString());

            commandData.SetInt("duration", LoginDuration);

            return commandData;
        }

        #endregion

        #region Battle load

        /// <summary>
        /// Demo battle requests carry no fields; the reply goes to onResponse.
        /// </summary>
        public void SendStartDemoBattle(NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.BattleDemo);
            SendToServer(commandData, onResponse);
        }

        #endregion
    }
}
