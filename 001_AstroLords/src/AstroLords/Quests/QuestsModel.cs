/*
 * Keeps the player's quests in two lists, updated either wholesale from a server snapshot through
 * UpdateFromServer or one quest at a time through the IQuestsModelControllable methods. Active
 * quests are looked up by id and archived ones by name, and every path that moves a quest to the
 * archive goes through AddToArchive, so entries with the same name are merged. Every change
 * notifies observers through the Observable base; adding a quest and changing a status also raise
 * OnQuestStateChanged just before that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
    /// <summary>
    /// The player's quests: the active ones by id, and the archived (claimed or failed) ones, one
    /// entry per quest name that sums how many times it was claimed and failed.
    /// </summary>
    public class QuestsModel : Observers.Observable, IQuestsModelControllable
    {
        /// <summary>
        /// Created on first use of Instance; the private constructor leaves that as the only way to
        /// get one.
        /// </summary>
        private static QuestsModel _instance;

        private readonly List<QuestModel> _activeQuests = new List<QuestModel>();
        private readonly List<QuestModel> _archievedQuests = new List<QuestModel>();

        /// <summary>
        /// Raised with the quest's id and name when a quest is added or its status changes. A quest
        /// moved to the archive by the change is no longer found by its id.
        /// </summary>
        public event Action<long, string> OnQuestStateChanged;

        public static QuestsModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuestsModel();
                }
                return _instance;
            }
        }

        public List<QuestModel> ActiveQuests { get { return _activeQuests; } }

        public List<QuestModel> ArchievedQuests { get { return _archievedQuests; } }

        public int ActiveQuestsCount { get { return _activeQuests.Count; } }

        /// <summary>
        /// Counts only archived entries whose Visible flag is set, so it can be smaller than
        /// ArchievedQuests.Count.
        /// </summary>
        public int ShownArchievedQuestsCount
        {
            get
            {
                int count = 0;
                foreach (QuestModel quest in _archievedQuests)
                {
                    if (quest.Visible)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>Id of the quest the player last accepted, -1 if none.</summary>
        public long AcceptedQuestId { get; private set; }

        private QuestsModel()
        {
            AcceptedQuestId = -1;
        }

        public static bool ShouldQuestBeArchieved(QuestStatus status)
        {
            return status == QuestStatus.Claimed || status == QuestStatus.Failed;
        }

        public void SetAcceptedQuest(long id)
        {
            // The id is stored as given; it is not checked against the active quests.
            AcceptedQuestId = id;
            NotifyObservers();
        }

        /// <summary>Only active quests have an id; archived ones are found by name.</summary>
        public QuestModel GetQuestById(long id)
        {
            foreach (QuestModel quest in _activeQuests)
            {
                if (quest.Id == id)
                {
                    return quest;
                }
            }
            return null;
        }

        public QuestModel GetQuestByName(string name, bool includeArchieved = false)
        {
            foreach (QuestModel quest in _activeQuests)
            {
                if (quest.Name == name)
                {
                    return quest;
                }
            }
            return includeArchieved ? GetArchievedQuest(name) : null;
        }

        public QuestModel GetArchievedQuest(string name)
        {
            foreach (QuestModel quest in _archievedQuests)
            {
                if (quest.Name == name)
                {
                    return quest;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the active quests with the "quests" list of the data and the archive with its
        /// "archievedQuests" list (name, claimed and failed counts), where the data has them.
        /// </summary>
        public void UpdateFromServer(CommandData data)
        {
            if (data == null)
            {
                return;
            }
            if (data.ContainsKey("archievedQuests"))
            {
                // The archive is loaded before the active list: quests in "quests" that already
                // have an archiving status are then merged into the fresh archive by AddToArchive,
                // whereas loading them first would let this Clear wipe them.
                _archievedQuests.Clear();
                // Each element must be a CommandData, or the cast in the foreach throws.
                foreach (CommandData archieved in data.GetArray("archievedQuests"))
                {
                    int claimed = archieved.GetInt("claimed", 0);
                    int failed = archieved.GetInt("failed", 0);
                    // An entry claimed at least once counts as claimed: claimed 1 and failed 3
                    // gives Claimed, while claimed 0 and failed 2 gives Failed.
                    QuestStatus status = claimed > 0 ? QuestStatus.Claimed : QuestStatus.Failed;
                    _archievedQuests.Add(new QuestModel(archieved.GetString("name"), claimed, failed, status));
                }
            }
            if (data.ContainsKey("quests"))
            {
                _activeQuests.Clear();
                foreach (CommandData questData in data.GetArray("quests"))
                {
                    QuestModel quest = new QuestModel(questData);
                    if (ShouldQuestBeArchieved(quest.Status))
                    {
                        AddToArchive(quest);
                    }
                    else
                    {
                        _activeQuests.Add(quest);
                    }
                }
            }
            // A snapshot only notifies observers; OnQuestStateChanged is not raised for it.
            NotifyObservers();
        }

        void IQuestsModelControllable.ChangeQuestState(long questId, QuestStatus status)
        {
            QuestModel quest = GetQuestById(questId);
            // An unknown id, or a status equal to the current one, changes nothing and raises
            // nothing.
            if (quest == null || quest.Status == status)
            {
                return;
            }
            ((IQuestModelControllable)quest).ChangeStatus(status);
            OnStatusChanged(quest, questId);
        }

        void IQuestsModelControllable.SetQuestViewed(long questId)
        {
            QuestModel quest = GetQuestById(questId);
            if (quest == null)
            {
                return;
            }
            ((IQuestModelControllable)quest).SetViewed();
            NotifyObservers();
        }

        void IQuestsModelControllable.AddQuest(QuestModel quest)
        {
            if (quest == null)
            {
                return;
            }
            // The id is read before the quest is filed, and the event is raised even when the
            // quest went straight to the archive, where GetQuestById cannot find it.
            long id = quest.Id;
            if (ShouldQuestBeArchieved(quest.Status))
            {
                AddToArchive(quest);
            }
            else
            {
                // Ids are not checked for duplicates; a second quest with a taken id is still
                // added, and GetQuestById returns the first one.
                _activeQuests.Add(quest);
            }
            RaiseStateChanged(id, quest.Name);
            NotifyObservers();
        }

        void IQuestsModelControllable.UpdateQuest(long questId, CommandData data)
        {
            QuestModel quest = GetQuestById(questId);
            if (quest == null)
            {
                return;
            }
            QuestStatus prevStatus = quest.Status;
            ((IQuestModelControllable)quest).ApplyCommandData(data);
            // Only a status change made by the applied data leads to archiving and the event;
            // other field changes notify nothing here.
            if (prevStatus != quest.Status)
            {
                OnStatusChanged(quest, questId);
            }
        }

        private void OnStatusChanged(QuestModel quest, long questId)
        {
            if (ShouldQuestBeArchieved(quest.Status))
            {
                // The quest is removed from the active list before archiving, so it can no longer
                // be found by id by the time handlers run.
                _activeQuests.Remove(quest);
                AddToArchive(quest);
            }
            RaiseStateChanged(questId, quest.Name);
            NotifyObservers();
        }

        /// <summary>
        /// A quest claimed or failed again adds its counts to the archived entry of its name.
        /// </summary>
        private void AddToArchive(QuestModel quest)
        {
            quest.Archieve();
            QuestModel archieved = GetArchievedQuest(quest.Name);
            if (archieved == null)
            {
                // The quest object itself becomes the archived entry only when its name is new;
                // otherwise only its counts are kept, so an entry at claimed 2 that receives a
                // quest claimed once ends at 3.
                _archievedQuests.Add(quest);
            }
            else
            {
                archieved.IncCounts(quest.ClaimedCount, quest.FailedCount);
            }
        }

        private void RaiseStateChanged(long questId, string name)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave it null.
            Action<long, string> handler = OnQuestStateChanged;
            if (handler != null)
            {
                handler(questId, name);
            }
        }
    }
}
