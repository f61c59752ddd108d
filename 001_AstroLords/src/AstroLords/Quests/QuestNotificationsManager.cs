/*
 * Keeps a static, newest-first list of quest ids to show as notifications and tells observers when
 * the list changes. OnLogin must run first, because it creates the observable, loads the closed
 * ids and subscribes to quest events. After that, new quests, quest state changes, a timed check
 * in Update for quests running out of time, and RemoveQuest each edit the list. Each removal saves
 * the id to PlayerPrefs, under a key built from the current player name, so a closed notification
 * stays hidden in later sessions. OnLogout clears the list and unsubscribes.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Quests
{
	public static class QuestNotificationsManager
	{
		/// <summary>
		/// Seconds between expiry checks, because UpdateAddingExpiringQuests counts it down by
		/// Time.deltaTime.
		/// </summary>
		private const float CheckAddingExpiringQuestsDuration = 2.432f;

		private static Observable _observable;

		public static ReadonlyList<long> Quests { get; private set; }

		/// <summary>
		/// Inserts always go to index 0, so the newest id is first.
		/// </summary>
		private static List<long> _quests = new List<long>();

		/// <summary>
		/// Starts at zero, so the first Update after loading runs a check at once.
		/// </summary>
		private static float _checkAddingQuestsRemainingTime;

		/// <summary>
		/// In-memory copy of the persisted closed ids. SetSavedClosedQuestNotifications keeps it in
		/// step with PlayerPrefs.
		/// </summary>
		private static List<long> _closedQuests;

		public static void AddObserver(IObserver observer)
		{
			_observable.AddObserver(observer);
		}

		public static void RemoveObserver(IObserver observer)
		{
			_observable.RemoveObserver(observer);
		}

		public static void OnLogin()
		{
			// Quests wraps this same list, and the list is filled below, so views read the live
			// list.
			QuestNotificationsManager.Quests = new ReadonlyList<long>(QuestNotificationsManager._quests);
			QuestNotificationsManager._quests.Clear();
			QuestNotificationsManager._observable = new Observable();
			QuestNotificationsManager._closedQuests = QuestNotificationsManager.GetSavedClosedQuestNotifications();
			QuestsController.Instance.OnNewQuestReceived += new Action<long>(QuestNotificationsManager.OnNewQuestAdded);
			QuestsModel.Instance.OnQuestStateChanged += new Action<long, string>(QuestNotificationsManager.OnQuestStateChanged);
			foreach (QuestModel questModel in QuestsModel.Instance.ActiveQuests)
			{
				// Completed quests pass this filter, but QuestShouldBeShown rejects them, so only
				// started quests are added here.
				if (questModel.Visible && (questModel.Status == QuestStatus.Started || questModel.Status == QuestStatus.Completed))
				{
					if (QuestNotificationsManager.QuestShouldBeShown(questModel.Id))
					{
						QuestNotificationsManager._quests.Insert(0, questModel.Id);
					}
				}
			}
			// Walks backwards so that RemoveAt does not shift entries that are still to be
			// checked. It drops closed ids whose quests no longer exist, so the saved list does
			// not grow without bound.
			for (int i = QuestNotificationsManager._closedQuests.Count - 1; i >= 0; i--)
			{
				if (QuestsModel.Instance.GetQuestById(QuestNotificationsManager._closedQuests[i]) == null)
				{
					QuestNotificationsManager._closedQuests.RemoveAt(i);
				}
			}
			QuestNotificationsManager.SetSavedClosedQuestNotifications(QuestNotificationsManager._closedQuests);
		}

		private static bool QuestShouldBeShown(long questId)
		{
			if (QuestNotificationsManager._closedQuests.Contains(questId))
			{
				return false;
			}
			QuestModel questById = QuestsModel.Instance.GetQuestById(questId);
			// A quest is shown when it exists, is not completed, and either has not been viewed or
			// is close to expiring. A viewed quest therefore comes back once its time runs short.
			return questById != null && questById.Status != QuestStatus.Completed && (!questById.Viewed || QuestNotificationsManager.TimeIsRunningOut(questById));
		}

		/// <summary>
		/// Only removes entries, and RemoveQuest ignores ids that are not listed, so a state change
		/// never adds a notification.
		/// </summary>
		private static void OnQuestStateChanged(long questId, string questName)
		{
			if (!QuestNotificationsManager.QuestShouldBeShown(questId))
			{
				QuestNotificationsManager.RemoveQuest(questId, questName);
			}
		}

		public static void OnLogout()
		{
			QuestNotificationsManager._quests.Clear();
			QuestsController.Instance.OnNewQuestReceived -= new Action<long>(QuestNotificationsManager.OnNewQuestAdded);
			QuestsModel.Instance.OnQuestStateChanged -= new Action<long, string>(QuestNotificationsManager.OnQuestStateChanged);
		}

		public static void Update()
		{
			QuestNotificationsManager.UpdateAddingExpiringQuests();
		}

		/// <summary>
		/// Unlike the login and expiry paths, it does not check the closed list or look for
		/// duplicates before inserting.
		/// </summary>
		public static void OnNewQuestAdded(long questId)
		{
			QuestModel questById = QuestsModel.Instance.GetQuestById(questId);
			if (questById == null || !questById.Visible)
			{
				return;
			}
			QuestNotificationsManager._quests.Insert(0, questById.Id);
			QuestNotificationsManager._observable.NotifyObservers();
		}

		/// <summary>
		/// A listed id is removed, saved as closed and announced. The -1 sentinel instead picks the
		/// first listed id whose quest no longer exists. If none is found, nothing changes and
		/// observers are not notified.
		/// </summary>
		public static void RemoveQuest(long id, string name)
		{
			int index = QuestNotificationsManager._quests.IndexOf(id);
			if (index != -1)
			{
				QuestNotificationsManager._quests.RemoveAt(index);
				QuestNotificationsManager.SaveRemovingQuestOnClient(id);
				QuestNotificationsManager._observable.NotifyObservers();
			}
			else if (id == -1L)
			{
				foreach (long key in QuestNotificationsManager._quests)
				{
					if (QuestsModel.Instance.GetQuestById(key) == null)
					{
						id = key;
						break;
					}
				}
				if (id != -1L)
				{
					QuestNotificationsManager._quests.Remove(id);
					QuestNotificationsManager.SaveRemovingQuestOnClient(id);
					QuestNotificationsManager._observable.NotifyObservers();
				}
			}
		}

		/// <summary>
		/// Reloads the timer before scanning, so one scan runs per interval. Observers are notified
		/// once, and only if at least one quest was added.
		/// </summary>
		private static void UpdateAddingExpiringQuests()
		{
			QuestNotificationsManager._checkAddingQuestsRemainingTime -= Time.deltaTime;
			if (QuestNotificationsManager._checkAddingQuestsRemainingTime > 0f)
			{
				return;
			}
			QuestNotificationsManager._checkAddingQuestsRemainingTime = QuestNotificationsManager.CheckAddingExpiringQuestsDuration;
			bool questsAdded = false;
			foreach (QuestModel questModel in QuestsModel.Instance.ActiveQuests)
			{
				if (questModel.Visible && QuestNotificationsManager.TimeIsRunningOut(questModel) && !QuestNotificationsManager._quests.Contains(questModel.Id) && !QuestNotificationsManager.GetSavedClosedQuestNotifications().Contains(questModel.Id))
				{
					QuestNotificationsManager._quests.Insert(0, questModel.Id);
					questsAdded = true;
				}
			}
			if (questsAdded)
			{
				QuestNotificationsManager._observable.NotifyObservers();
			}
		}

		private static bool TimeIsRunningOut(QuestModel quest)
		{
			// For example, ExpirationTime 1000, ServerTick 900 and a configured duration of 300
			// give 100 < 300, so the quest counts as running out. Finished quests and quests with
			// no time cap never do.
			return quest != null && !quest.IsFinished && quest.TimeCapped && quest.ExpirationTime - AppGlobalVariables.ServerTick < QuestsVisualizationConfig.Instance.QuestExpiringNotificationDuration;
		}

		private static List<long> GetSavedClosedQuestNotifications()
		{
			return PlayerPrefsX.GetLongArray(PlayerModel.CurrPlayerName + "_ClosedQuestNotifications");
		}

		private static void SetSavedClosedQuestNotifications(List<long> quests)
		{
			PlayerPrefsX.SetLongArray(PlayerModel.CurrPlayerName + "_ClosedQuestNotifications", quests);
			QuestNotificationsManager._closedQuests = quests;
		}

		private static void SaveRemovingQuestOnClient(long id)
		{
			// Read, append and write back, so the stored array and _closedQuests both end up
			// holding the new id.
			List<long> savedClosedQuestNotifications = QuestNotificationsManager.GetSavedClosedQuestNotifications();
			savedClosedQuestNotifications.Add(id);
			QuestNotificationsManager.SetSavedClosedQuestNotifications(savedClosedQuestNotifications);
		}
	}
}
