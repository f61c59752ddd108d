/*
 * Coordinates quest traffic between the server and QuestsModel through a lazily created singleton.
 * Its constructor subscribes to server quest-state pushes; each pushed record creates or updates a
 * model, with claimed rewards applied before the new status is stored and buff changes and
 * new-quest events raised after a status change. Update must be called regularly: it checks
 * expiring quests and flushes viewed flags, which EnqueueQuestViewedRequest collects and sends as
 * one batch once more than 1000 client ticks have passed since the first id of that batch. It also
 * sends claim, complete/fail and debug state requests, and exposes key-value client data stored in
 * the data cells of one tutorial quest.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using static Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Quests {
public class QuestsController : IQuestsSoundSource {

    private static QuestsController _instance;
    /// <summary>
    /// Client tick at which the first id of the current viewed batch was queued; set only when the
    /// queue is empty.
    /// </summary>
    private long _firstEnqueueQuestViewedCallTime;

    /// <summary>
    /// Raised with the quest id when a quest leaves Prestarted, which includes a new quest arriving
    /// in any other status.
    /// </summary>
    private event Action<long> OnQuestAdded;

    /// <summary>
    /// Callback and complete/fail flag of the most recent SendCompleteNow; the response handler
    /// reads these fields rather than per-request copies.
    /// </summary>
    private Action<QuestModel> _onCompleteFinished;
    private bool _completeOrFail;
    /// <summary>
    /// Target of the most recent debug state request, applied locally once the server reports
    /// success.
    /// </summary>
    private QuestStatus _debugSettingStatus;
    private long _debugSettingQuestId;

    /// <summary>
    /// Pending batch of viewed ids; cleared after each send.
    /// </summary>
    List<long> _viewedQuestQueueIds = new List<long>();
    /// <summary>
    /// Every id ever queued; nothing here removes entries, so each quest is queued at most once per
    /// controller.
    /// </summary>
    List<long> _viewedQuestIds = new List<long>();

    public event Action<long> OnNewQuestReceived {
        add { OnQuestAdded += value; }
        remove { OnQuestAdded -= value; }
    }

    /// <summary>
    /// Runs once, from Instance, so the server push handler is subscribed a single time.
    /// </summary>
    QuestsController() {
        NetworkCommandsProcessor.Instance.OnQuestStateChanged += OnQuestChanged;
    }

    public static QuestsController Instance {
        get {
            if (_instance == null) {
                _instance = new QuestsController();
            }
            return _instance;
        }
    }

    private IQuestsModelControllable ControllableModel {
        get { return QuestsModel.Instance; }
    }

    /// <summary>
    /// The model is filled first so FinishQuestsFromConfigIfNeeded can see the active quests.
    /// </summary>
    public static void InitQuests(CommandData serverReadyData) {
        QuestsModel.Instance.UpdateFromServer(serverReadyData);
        FinishQuestsFromConfigIfNeeded();
    }

    public void Update() {
        UpdateExpiring();
        UpdateQuestViewedRequestQueue();
    }

    void UpdateExpiring() {
        QuestModel expiredQuest = null;

        foreach (var q in QuestsModel.Instance.ActiveQuests) {
            // Fires only in the tick interval that crosses ExpirationTime. Example: delta 100,
            // expiry 5050: tick 5000 fails, tick 5100 passes because 5000 < 5050, tick 5200 fails
            // because 5100 is not below 5050.
            if (q.Status == QuestStatus.Started && q.TimeCapped &&
                AppGlobalVariables.ServerTick >= q.ExpirationTime &&
                (AppGlobalVariables.ServerTick - AppGlobalVariables.ServerTickDelta) < q.ExpirationTime) {
                expiredQuest = q;
                break;
            }
        }

        if (expiredQuest == null) {
            return;
        }

        // One sync request covers any number of expired quests; the local status is left for the
        // server to change.
        SyncCommand.SendAnticipateNotifications(null);
    }

    // Получение данных с сервера
    void OnQuestChanged(CommandData data) {
        // Pushes that arrive before a player exists are dropped.
        if (PlayerModel.CurrPlayer == null) {
            return;
        }

        var quests = data.GetArray("quests"); // List of CommandData
        foreach (CommandData questData in quests) {
            long questId = questData.GetLong("id");
            QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
            QuestStatus prevStatus;
            // An unknown id is treated as coming from Prestarted, so a quest first seen as Started
            // still gets its buffs and the new-quest event.
            if (quest == null) {
                prevStatus = QuestStatus.Prestarted;
                var newQuest = new QuestModel(questData);
                ControllableModel.AddQuest(newQuest);
                quest = newQuest;
            } else {
                prevStatus = quest.Status;
                var newStatus = QuestModel.DeserializeStatus(questData);
                if (prevStatus != newStatus) {
                    // Runs before UpdateQuest so the claim handler reads the rewards as they were
                    // before Update rebuilds them.
                    OnBeforeQuestStateChanged(quest, prevStatus, newStatus);
                }
                ControllableModel.UpdateQuest(questId, questData);
            }

            // Compared against the status after the update, which decides whether buff and event
            // handling runs.
            if (prevStatus != quest.Status) {
                OnQuestStateChanged(quest, prevStatus, quest.Status, questId);
            }
        }
    }
    
    /// <summary>
    /// On a claim, identifiable rewards are dropped and a storage sync is requested; the rest are
    /// added to the player's first base, a full sync follows after 2 seconds for base-type or
    /// premium rewards, and any award goes to the profile.
    /// </summary>
    void OnBeforeQuestStateChanged(QuestModel quest, QuestStatus prevStatus, QuestStatus nextStatus) {
        if (nextStatus == QuestStatus.Claimed) {
            var rewards = quest.GetQuestRewards();
            Domain.EntityContainer entities = rewards.Entities;

            if (entities.Identifiables.Count > 0) {
                entities.Identifiables.Clear();
                SyncCommand.SendUpdateUserStorage(null);
            }

            entities.AddToPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id);
            if (quest.GetQuestRewards().RewardBaseType != BaseType.NONE || !string.IsNullOrEmpty(quest.GetQuestRewards().PremiumServiceName)) {
                MonoBehaviourInstance.ExecuteAfterDelay(2f, () => SyncCommand.Send(null));
            }
            if (!string.IsNullOrEmpty(rewards.Award)) {
                ProfileController2.AddAward(rewards.Award);
            }
        }
    }

    void OnQuestStateChanged(QuestModel quest, QuestStatus prevStatus, QuestStatus nextStatus, long questId) {
        // Buffs follow the Started state: removed on leaving it, added on entering it.
        if (prevStatus == QuestStatus.Started && nextStatus != QuestStatus.Started) {
            BuffsController.RemoveBuffsFromQuest(questId, PlayerModel.CurrPlayer.Id);
        }

        if (prevStatus != QuestStatus.Started && nextStatus == QuestStatus.Started) {
            BuffsController.AddBuffsFromQuest(quest.Id, PlayerModel.CurrPlayer.Id);
        }

        if (prevStatus == QuestStatus.Prestarted) {
            if (OnQuestAdded != null) {
                OnQuestAdded(quest.Id);
            }
        }
    }

    /// <summary>
    /// The quest must be known to GetQuestById, as its rewards are read without a null check.
    /// </summary>
    public void SendClaimRewardRequest(long questId, Action<bool> onResponse = null) {
        CommandData data = new CommandData(ServerCommand.ClaimCompletedQuestReward);
        data.SetLong("id", questId);

        var rewards = QuestsModel.Instance.GetQuestById(questId).GetQuestRewards();
        if (rewards != null && !string.IsNullOrEmpty(rewards.PremiumServiceName)) {
            // Premium rewards need a target: base-type services get the first base id,
            // general-type ones the first own lord when the player has any.
            var premiumServiceConfig = Premium.PremiumServicesConfig.Instance.Configs[rewards.PremiumServiceName];
            if (premiumServiceConfig.Type == Premium.PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE) {
                data.SetLong("baseId", PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            }
            if (premiumServiceConfig.Type == Premium.PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL && PlayerModel.CurrPlayer.OwnLords.Count > 0) {
                data.SetLong("lordId", PlayerModel.CurrPlayer.OwnLords[0].Id);
            }
        }

        NetworkCommandsProcessor.SendToServer(data, OnClaimedResponse, (CommandData responseData, CommandData requestData) => {
            if (onResponse != null) {
                // onResponse receives the success flag of the server response.
                onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
            }
        });
    }

    void OnClaimedResponse(CommandData responseData, CommandData requestData) { }

    public void EnqueueQuestViewedRequest(long questId) {
        // Nothing is queued while a game master visits the account.
        if (ALNetwork.GameMasterVisitingAccount) {
            return;
        }

        if (_viewedQuestIds.Contains(questId) || questId == -1) {
            return;
        }

        var quest = QuestsModel.Instance.GetQuestById(questId);

        // The quest must be known to GetQuestById; viewed or unviewable quests need no request.
        if (quest.Viewed || !quest.Viewable) {
            return;
        }

        // Starts the batch timer on the first id of a new batch.
        if (_viewedQuestQueueIds.Count == 0) {
            _firstEnqueueQuestViewedCallTime = AppGlobalVariables.ClientTick;
        }

        if (!_viewedQuestQueueIds.Contains(questId)) {
            _viewedQuestQueueIds.Add(questId);
            _viewedQuestIds.Add(questId);
        }
    }

    private void UpdateQuestViewedRequestQueue() {
        if (_viewedQuestQueueIds.Count == 0) {
            return;
        }

        // Example: first id queued at tick 5000, the batch goes out on the first Update after tick
        // 6000, and ids queued meanwhile join it.
        if (AppGlobalVariables.ClientTick > _firstEnqueueQuestViewedCallTime + 1000) {
            SendQuestViewedRequest(_viewedQuestQueueIds);
            _viewedQuestQueueIds.Clear();
        }
    }

    private void SendQuestViewedRequest(List<long> questIds) {
        CommandData data = new CommandData(ServerCommand.SetQuestViewed);

        ArrayList qids = new ArrayList();
        // Copied so the queue can be cleared right after sending while the response still knows
        // which ids it covered.
        List<long> viewedQuestIds = new List<long>();
        foreach (long x in questIds) {
            viewedQuestIds.Add(x);
            qids.Add(x);
        }
        data.SetArray("quests", qids);

        NetworkCommandsProcessor.SendToServer(data, (CommandData responseData, CommandData requestData) => {
            OnViewedResponse(responseData, viewedQuestIds);
        });
    }

    void OnViewedResponse(CommandData responseData, List<long> viewedQuestIds) {
        bool success = responseData.GetBool("success");
        // On failure the model keeps these quests unviewed, and _viewedQuestIds still holds their
        // ids, so they are not queued again.
        if (!success) {
            return;
        }

        foreach (int id in viewedQuestIds) {
            ControllableModel.SetQuestViewed(id);
        }
    }

    public void SendCompleteNow(long questId, bool completeOrFail) {
        SendCompleteNow(questId, completeOrFail, null);
    }

    /// <summary>
    /// The quest is fetched before sending so its name is at hand if it has been archived by the
    /// time the response arrives.
    /// </summary>
    public void SendCompleteNow(long questId, bool completeOrFail, Action<QuestModel> OnCompleteFinished) {
        _onCompleteFinished = OnCompleteFinished;
        _completeOrFail = completeOrFail;
        QuestModel quest = QuestsModel.Instance.GetQuestById(questId);
        var type = (completeOrFail ? ServerCommand.CompleteQuest : ServerCommand.FailQuest);
        CommandData data = new CommandData(type);
        data.SetLong("id", questId);
        NetworkCommandsProcessor.SendToServer(data, (CommandData responseData, CommandData requestData) => {
            NetworkCommandsProcessor.ShowErrorIfExists(responseData);
            OnCompleteQuestRequestResponse(quest.Name, questId, responseData);
        });
    }

    void OnCompleteQuestRequestResponse(string questName, long questId, CommandData responseData) {
        string err = NetworkCommandsProcessor.GetError(responseData);
        // Besides the generic error display, a deuterium shortage shows its own alert.
        if (err == AppGlobalConstants.ErrorCodes.NotEnoughDeuterium) {
            PopUpController.Instance.showAlertWithMessageKey(err);
        }

        QuestModel quest = QuestsModel.Instance.GetQuestById(questId); // Active
        if (quest == null) {
            quest = QuestsModel.Instance.GetArchievedQuest(questName); // Archive
        }

        // Only on success is the configured deuterium price for finishing or failing subtracted
        // from the player's first base.
        if (err == AppGlobalConstants.ErrorCodes.None) {
            // Update type quest entities
            Domain.EntityContainer priceEntities = _completeOrFail ? quest.Config.GetQuestFinishNowDeuteriumPrice() : quest.Config.GetQuestFailNowDeuteriumPrice();
            foreach (var et in priceEntities.Quantities.Keys) {
                PlayerModel.CurrPlayer.GetBaseModel(PlayerModel.CurrPlayer.GetBaseIdByIndex(0)).SubtractEntitiesCountOnBase(et, priceEntities.Quantities[et]);
            }
        }

        // The callback runs on errors too, with the quest as found in the active list or archive.
        if (_onCompleteFinished != null) {
            _onCompleteFinished(quest);
        }
    }

    public void SendDebugMakeCompleteRequest(long questId) {
        SetDebugQuestState(questId, QuestStatus.Completed);
    }

    /// <summary>
    /// The first true flag in the listed order wins; with none set the state is Started.
    /// </summary>
    public void SetDebugQuestState(int questId, bool questStatePrestartedInput, bool questStateStartedInput, bool questStateCompletedInput, bool questStateClaimedInput, bool questStateFailedInput) {
        var questState = QuestStatus.Started;
        if(questStatePrestartedInput){
            questState = QuestStatus.Prestarted;
        }
        else if(questStateStartedInput){
            questState = QuestStatus.Started;
        }
        else if(questStateCompletedInput){
            questState = QuestStatus.Completed;
        }
        else if(questStateClaimedInput){
            questState = QuestStatus.Claimed;
        }
        else if(questStateFailedInput){
            questState = QuestStatus.Failed;
        }
        SetDebugQuestState((long)questId, questState);
    }

    public void SetDebugQuestState(long questId, QuestStatus status) {
        _debugSettingStatus = status;
        _debugSettingQuestId = questId;

        CommandData data = new CommandData(ServerCommand.SetQuestState);
        data.SetLong("id", questId);
        data.SetInt("state", (int)status);
        
        NetworkCommandsProcessor.SendToServer(data, OnSetDebugQuestStateResponse);
    }
    
    void OnSetDebugQuestStateResponse(CommandData responseData, CommandData requestData) {
        bool success = responseData.GetBool("success");
        if (!success) {
            return;
        }

        // The local status changes only after the server confirms, using the target stored by the
        // most recent debug request.
        ControllableModel.ChangeQuestState(_debugSettingQuestId, _debugSettingStatus);
    }

    public void OnReplyLetterSent() {
        QuestModel quest = QuestsModel.Instance.GetQuestByName(QuestsConfig.SendReplyMessage, false);
        if (quest == null) {
            return;
        }
        // Completed whenever the quest exists, regardless of its status.
        SendCompleteNow(quest.Id, true);
    }
        
    public void OnWikiClicked() { // To tell server that we went to the wiki interesting entities
        QuestModel quest = QuestsModel.Instance.GetQuestByName(QuestsConfig.OpenEncyclopedia, false);
        // Unlike the reply letter, only a Started quest is completed.
        if (quest != null && quest.Status == QuestStatus.Started) {
            SendCompleteNow(quest.Id, true);
        }
    }

    public static void SendGetQuests() {
        CommandData query = new CommandData(ServerCommand.GetOwnQuests);

        NetworkCommandsProcessor.SendToServer(
            query,
            (CommandData s, CommandData request) => { 
                // The response replaces the model's quests through UpdateFromServer.
                QuestsModel.Instance.UpdateFromServer(s);
            }
        );
    }
    
    /// <summary>
    /// Keys are write-once: a key already present sends nothing, and a new value reaches DataCells
    /// only when the server next sends that quest.
    /// </summary>
    public static void SaveClientDataOnServer(string key, int value) {
        var obj = GetClientDataOnServer(key);
        if (obj != null) {
            return;
        }

        CommandData data = new CommandData(ServerCommand.TutorialSetStep);
        CommandData questData = new CommandData();
        questData.SetInt(key, value);
        data.SetCommandData("data", questData);

        NetworkCommandsProcessor.SendToServer(data);
    }

    /// <summary>
    /// Client data lives in the data cells of the tutorial quest; returns null when that quest, its
    /// cells or the key are missing.
    /// </summary>
    private static object GetClientDataOnServer(string key) {
        var onceTutorialQuest = QuestsModel.Instance.GetQuestByName(QuestsConfig.OnceShownTutorialQuest, false);
        if (onceTutorialQuest != null && onceTutorialQuest.DataCells != null) {
            foreach (var pair in onceTutorialQuest.DataCells) {
                if (pair.Key == key) {
                    return pair.Value;
                }
            }
        }
        return null;
    }

    public static int GetClientDataIntOnServer(string key) {
        var obj = GetClientDataOnServer(key);
        int result;
        // -1 when the key is missing or its value is not an integer.
        if (obj != null && int.TryParse(obj.ToString(), out result)) {
            return result;
        }
        return -1;
    }

    public static ArrayList GetClientDataArrayOnServer(string key) {
        var obj = GetClientDataOnServer(key);
        // Null when the key is missing or its value is not an ArrayList.
        var array = obj as ArrayList;
        return array;
    }

    public static bool ClientDataOnServerExists(string key) {
        var onceTutorialQuest = QuestsModel.Instance.GetQuestByName(QuestsConfig.OnceShownTutorialQuest, false);
        if (onceTutorialQuest != null && onceTutorialQuest.DataCells != null) {
            foreach (var pair in onceTutorialQuest.DataCells) {
                if (pair.Key == key) {
                    return true;
                }
            }
        }
        return false;
    }

    public static IEnumerable<string> GetClientDataKeysOnServer() {
        var onceTutorialQuest = QuestsModel.Instance.GetQuestByName(QuestsConfig.OnceShownTutorialQuest, false);
        if (onceTutorialQuest != null && onceTutorialQuest.DataCells != null) {
            return onceTutorialQuest.DataCells.Keys;
        }
        // Null rather than an empty sequence when the tutorial quest or its cells are missing.
        return null;
    }
    
    public void AcceptQuest(long id) {
        // The tutorial starts before the model records the acceptance, so code it runs
        // synchronously still sees the previous AcceptedQuestId.
        TutorialController.PlayAcceptedQuestsTutorial(id);
        QuestsModel.Instance.SetAcceptedQuest(id);
    }
    
    /// <summary>
    /// Asks the server to complete each active quest whose name is listed in ConfigMaster.MainTask,
    /// one SendCompleteNow each with no callback.
    /// </summary>
    static void FinishQuestsFromConfigIfNeeded() {
        foreach (var activeQuest in QuestsModel.Instance.ActiveQuests) {
            if (!ConfigMaster.MainTask.Contains(activeQuest.Name)) {
                continue;
            }
            QuestsController.Instance.SendCompleteNow(activeQuest.Id, true);
        }
    }
}
}
