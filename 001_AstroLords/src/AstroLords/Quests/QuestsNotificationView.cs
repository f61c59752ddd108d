/*
 * Keeps a scrolling grid of QuestNotificationView rows in step with
 * QuestNotificationsManager.Quests. It registers with the manager while enabled and rebuilds every
 * row on each notification.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Quests
{
	public class QuestsNotificationView : MonoBehaviour, IObserver
	{
		[SerializeField]
		private QuestNotificationView _questPrefab;

		[SerializeField]
		private UIDraggablePanel _questsDraggablePanel;

		[SerializeField]
		private UIGrid _questsGrid;

		private List<QuestNotificationView> _shownQuests = new List<QuestNotificationView>();

		void IObserver.UpdateData(IObservable data)
		{
			this.UpdateView();
		}

		private void OnEnable()
		{
			// The prefab stays hidden because it is only the template for the row copies.
			this._questPrefab.gameObject.SetActive(false);
			QuestNotificationsManager.AddObserver(this);
			this.UpdateView();
		}

		private void OnDisable()
		{
			QuestNotificationsManager.RemoveObserver(this);
		}

		private void UpdateView()
		{
			this._questsDraggablePanel.ResetPosition();
			// The loop below indexes _shownQuests by position in Quests, so it depends on this
			// call leaving at least that many views.
			AppUtils.AdjustViewsCount<QuestNotificationView>(this._shownQuests, this._questsGrid.gameObject, this._questPrefab, QuestNotificationsManager.Quests.Count, true, 0);
			for (int i = 0; i < QuestNotificationsManager.Quests.Count; i++)
			{
				this._shownQuests[i].Show(QuestNotificationsManager.Quests[i]);
			}
			MonoBehaviourInstance.RepositionAfterSmallDelay(this._questsGrid);
		}
	}
}
