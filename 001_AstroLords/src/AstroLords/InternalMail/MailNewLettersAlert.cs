/*
 * Shows an unread-mail badge with the count and keeps it current by observing MailModel while
 * enabled. OnEnable skips registration when no model exists. OnDisable unregisters only from the
 * instance it registered with.
 */
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailNewLettersAlert : MonoBehaviour, IObserver
	{
		[SerializeField]
		GameObject _alertsParent;
		[SerializeField]
		UILabel _count;
		[SerializeField]
		UITable _table;

		private MailModel _observedModel;

		void OnEnable()
		{
			if (MailModel.Instance == null)
			{
				return;
			}
			this._observedModel = MailModel.Instance;
			this._observedModel.AddObserver(this);
			this.UpdateView();
		}
		void OnDisable()
		{
			if (_observedModel == null)
			{
				return;
			}
			this._observedModel.RemoveObserver(this);
		}

		public void UpdateData(IObservable data)
		{
			this.UpdateView();
		}

		private void UpdateView()
		{
			int unread = MailModel.Instance.GetUnreadMessagesCount();

			// The badge hides at zero unread, but the label is still set.
			this._alertsParent.SetActive(unread > 0);

			this._count.text = unread.ToString();

			if (this._table != null)
				this._table.Reposition();
		}
	}
}
