/*
 * Lists the player's mail contacts for one of three list kinds chosen in a combobox, reusing
 * pooled MailContactView rows. It stays subscribed to MailModel while enabled, so every model
 * notification rebuilds the list. OnEnable fills the combobox, subscribes and draws, and OnDisable
 * unsubscribes. Adding a contact goes through SearchView and then MailController behind a waiting
 * overlay. Bulk removal collects the checked rows and removes their names one at a time through
 * chained callbacks, then leaves edit mode. The clan list is read-only here: its add and edit
 * buttons are disabled and OnAddContactPressed returns early for it.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Observers;
using UnityEngine;

using System;


namespace AstroLords.InternalMail
{
    public class MailContactsView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private MailContactView _contactPrefab;

        [SerializeField]
        private UIDraggablePanel _panel;

        [SerializeField]
        private UIGrid _contactsGrid;

        [SerializeField]
        private PopupListWithIcons _contactsTypeSelection;

		[SerializeField]
		private GameObject _emptyContactsParent;

		[SerializeField]
		private UIButton _addContactsButton;

		[SerializeField]
		private WaitingArrowWithBlackout _addContactWaiting;


		void IObserver.UpdateData(IObservable data)
		{
			UpdateView();
		}

		private List<MailContactView> _shownContacts = new List<MailContactView>();
        /// <summary>
        /// The order matters: the index the player picks in the combobox indexes this list, and the
        /// combobox items are built from it in the same order.
        /// </summary>
        private List<ContactListType> _contactTypes = new List<ContactListType>
            {
                ContactListType.COMMON,
                ContactListType.CLAN,
                ContactListType.IGNORE,
            };

        private int _shownContactTypeInd;
        private ContactListType ShownContactType { get { return _contactTypes[this._shownContactTypeInd]; } }

		[SerializeField] private GameObject _editModeParent;

		[SerializeField] private GameObject _normalModeParent;

		[SerializeField] private UIButton _editButton;
		[SerializeField] private WaitingArrowWithBlackout _removeWaiting;
		
		private bool _editMode = false;

		private void OnEnable()
        {
			this._contactPrefab.gameObject.SetActive(false);

            List<string> comboboxLabels = new List<string>();
            List<Func<string>> comboboxValues = new List<Func<string>>();
            foreach (ContactListType type in this._contactTypes)
            {
                comboboxLabels.Add(AstroLordsLocalization.getFormat("IMAIL_{0}_LABEL", type.ToString()));
                // Copying the loop variable gives each lambda its own type to capture instead of
                // one shared iteration variable.
                var currType = type;
                // The value is stored as a function rather than a fixed string, so each call reads
                // the current count and limit. With 12 contacts and a limit of 50 it returns
                // 12/50.
                comboboxValues.Add(() =>
                {
                    var current = MailModel.Instance.GetContactsByType(currType).Count;
                    var max = MailModel.Instance.GetContactsLimitByType(currType);
                    return string.Format("{0}/{1}", current, max);
                });

            }
            // Every enable starts on the first type, COMMON, whatever was shown before.
            this._shownContactTypeInd = 0;
            this._contactsTypeSelection.SetItems(null, null, comboboxLabels, comboboxValues, this._shownContactTypeInd);

            MailModel.Instance.AddObserver(this);

			EnableEditMode(false, true);
            UpdateView();
		}
		
		void OnDisable()
		{
			MailModel.Instance.RemoveObserver(this);
		}

        public void OnContactTypeComboboxChanged()
        {
            this._shownContactTypeInd = this._contactsTypeSelection.SelectedInd;
            UpdateView();
        }

        private void UpdateView()
        {
            ReadonlyList<string> contactsToShow = MailModel.Instance.GetContactsByType(ShownContactType);

			// Rows are pooled in _shownContacts. The loop below indexes it from 0 to Count-1, so
			// after this call it must hold at least that many rows.
			AppUtils.AdjustViewsCount(this._shownContacts, this._contactsGrid.gameObject, this._contactPrefab, contactsToShow.Count);

            for (int i = 0; i < contactsToShow.Count; i ++)
            {
                this._shownContacts[i].Show(contactsToShow.GetValue(i));
            }

			this._emptyContactsParent.SetActive(contactsToShow.Count == 0);
			this._addContactsButton.isEnabled = !(this.ShownContactType == ContactListType.CLAN);
            
            this._contactsGrid.RepositionAfterSmallDelay();

			// Any redraw, including one caused by a removal, drops back to normal mode. The call
			// does nothing if the view is already in normal mode.
			EnableEditMode(false, false);
			if (_editButton != null)
				_editButton.isEnabled = !(this.ShownContactType == ContactListType.CLAN);
            
			if (this._panel != null)
            {
                // Revert position to start point
                this._panel.ResetPosition();
            }
        }

		public void OnAddContactPressed()
		{
			// This is a second guard besides the disabled button, so the clan list can never open
			// the add search.
			if (this.ShownContactType == ContactListType.CLAN)
			{
				return;
			}
			
			AstroLords.UI.InternalMail.SearchView.ShowSearch(AstroLordsLocalization.getValue("IMAIL_ADD_CONTACTS_WINDOW"), OnContactToAddSelected);
		}

		private void OnContactToAddSelected(string name)
		{
			this._addContactWaiting.ShowWaiting();
			// The clan case is stopped earlier in OnAddContactPressed, so the other branch here
			// means the ignore list.
			if (this.ShownContactType == ContactListType.COMMON)
			{
				MailController.AddToContacts(name, OnAddContactResponse);
			}
			else
			{
				MailController.AddToIgnore(name, OnAddContactResponse);
			}
		}

		void OnAddContactResponse(bool success)
		{
			// Only the waiting overlay depends on the reply; success and failure are handled alike
			// here.
			this._addContactWaiting.Hide();
		}
		
		private void EnableEditMode(bool enable, bool force)
		{
			// If the layout has no edit group, edit mode is never entered and the rows stay in
			// normal mode.
			if (this._editModeParent == null)
				return;
			if (_editMode == enable && !force)
				return;
			_editMode = enable;
			this._editModeParent.SetActive(enable);
			this._normalModeParent.SetActive(!enable);
			// Rows get force false, so a row already in the requested mode keeps its checkbox.
			foreach (var contact in _shownContacts)
			{
				contact.EnableEditMode(enable, false);
			}
		}
		
		public void OnEditPressed()
		{
			EnableEditMode(true, false);
		}

		public void OnDoneEditPressed()
		{
			EnableEditMode(false, false);
		}

		public void OnDeletePressed()
		{
			// The names are copied out first, because the rows can be redrawn with other names
			// once the removals start.
			var namesToDelete = new List<string>();
			foreach (var view in _shownContacts)
			{
				if (view.Selected)
					namesToDelete.Add(view.PlayerName);
			}
			// With nothing checked, the overlay still appears and is hidden at once by the
			// empty-list branch of RemoveContacts.
			this._removeWaiting.ShowWaiting();
			RemoveContacts(namesToDelete, () => {
					this._removeWaiting.Hide();
					EnableEditMode(false, false);
				});
		}
	
		/// <summary>
		/// Removes the names one after another, starting from the end of the list. Each request's
		/// callback starts the next one, and onComplete runs after the last reply whatever its
		/// result. For example, [a, b, c] removes c, then b, then a. The list passed in is consumed
		/// in place.
		/// </summary>
		private void RemoveContacts(List<string> namesToDelete, Action onComplete)
		{
			if (namesToDelete.Count == 0)
			{
				if (onComplete != null)
					onComplete();
				return;
			}
			

			var nameToDelete = namesToDelete[namesToDelete.Count - 1];
			namesToDelete.RemoveAt(namesToDelete.Count - 1);

			// The flag is true only for the COMMON list, so removals from the ignore list pass
			// false.
			MailController.RemoveFromContacts(nameToDelete, this.ShownContactType == ContactListType.COMMON, (bool success) => {
				RemoveContacts(namesToDelete, onComplete);
				});
		}
	}
}
