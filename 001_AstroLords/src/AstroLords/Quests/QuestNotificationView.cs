/*
 * Shows one quest notification row: Show swaps the row's observer registration to the quest looked
 * up by id and redraws it. Each change on that quest calls UpdateData, which redraws the row
 * again. OnDisable drops the registration, and the close and open buttons pass the quest on to
 * QuestNotificationsManager and EventsQuestsView.
 */
using System;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Quests
{
	public class QuestNotificationView : MonoBehaviour, IObserver
	{
		[SerializeField]
		private UISprite _advisor;

		[SerializeField]
		private UILabel _title;

		[SerializeField]
		private UISprite _status;

		private QuestModel _quest;

		public void UpdateData(IObservable data)
		{
			this.UpdateView();
		}

		public void Show(long questId)
		{
			if (this._quest != null)
			{
				this._quest.RemoveObserver(this);
			}
			// A lookup that finds nothing leaves _quest null, so the row stays unregistered until
			// the next Show.
			this._quest = QuestsModel.Instance.GetQuestById(questId);
			if (this._quest != null)
			{
				this._quest.AddObserver(this);
			}
			this.UpdateView();
		}

		private void OnDisable()
		{
			if (this._quest != null)
			{
				this._quest.RemoveObserver(this);
				// Clearing the field stops a later Show or OnDisable from removing this observer
				// from the same quest twice.
				this._quest = null;
			}
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.DisableOpeningPopupsInCurrFrame();
			// With no quest, it sends -1 and an empty name, and RemoveQuest then drops the first
			// listed id whose quest no longer exists.
			QuestNotificationsManager.RemoveQuest((this._quest == null) ? -1L : this._quest.Id, (this._quest == null) ? string.Empty : this._quest.Name);
		}

		public void OnOpenPressed()
		{
			if (this._quest == null)
			{
				return;
			}
			EventsQuestsView.Show(this._quest);
		}

		private string GetNotificationType(QuestModel quest)
		{
			// An unviewed but viewable quest takes priority over a completed one; anything else
			// gets the default sprite.
			if (quest.Viewable && !quest.Viewed)
			{
				return "1icon";
			}
			if (quest.Status == QuestStatus.Completed)
			{
				return "4icon";
			}
			return "2icon";
		}

		private void UpdateView()
		{
			// Show may not find the quest; a null _quest leaves the row as it is.
			if (this._quest == null)
			{
				return;
			}
			this._advisor.spriteName = AtlasManager.GetAdvisorPicName(this._quest.ViewConfig.Advisor);
			this._title.text = this._quest.LocalizedTitle;
			this._status.spriteName = this.GetNotificationType(this._quest);
		}
	}
}
