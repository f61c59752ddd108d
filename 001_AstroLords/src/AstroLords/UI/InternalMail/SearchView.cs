/*
 * A popup that searches players by name and shows the matches as MailContactView rows; clicking a
 * row closes the popup and passes the name to the callback given to ShowSearch. ShowSearch opens
 * the popup prefab and calls Init. Init publishes the instance in Instance and pre-fills the list
 * with the last non-empty battle team, followed by the player's other mail contacts. A search
 * upper-cases the text, may anchor it with ^ and $ depending on the checkboxes, and sends it to
 * MailController. The reply replaces the list and redraws it.
 */
namespace AstroLords.UI.InternalMail
{
	using System;
	using System.Collections.Generic;
	using AstroLords.Configs;
	using AstroLords.InternalMail;
	using UnityEngine;
	using AstroLords.Observers;


	public class SearchView : MonoBehaviour
	{
		[SerializeField] private UILabel _title;
		public UIInput userName;
		public UILabel contactNotFoundLabel;
		private SearchType _type;
		[SerializeField] private InputValidator contactNameInputValidator;
		[SerializeField] private UITable _itemsTable;
		[SerializeField] AstroLords.InternalMail.MailContactView _itemPrefab;
		[SerializeField] private UICheckbox _regularSearchCheckbox;
		[SerializeField] private UICheckbox _startsWithSearchCheckbox;

		[SerializeField] private UICheckbox _strictSearchCheckbox;

		/// <summary>
		/// Pool of result rows, grown or shrunk to the list size by each UpdateView.
		/// </summary>
		List<AstroLords.InternalMail.MailContactView> _shownItems = new List<AstroLords.InternalMail.MailContactView>();
		private Action<List<string>> _onPlayersFound;
		private Action<List<string>> _onContactsSelected;
		private Action<string> _onRatingItemSelected;
		private List<string> _contacts = new List<string>();
		private ContactListType _searchType;

	    /// <summary>
	    /// Set in Init and cleared in OnDisable, so it is non-null only while an initialised popup
	    /// is enabled.
	    /// </summary>
	    public static SearchView Instance { get; private set; }


		void OnEnable()
		{
			if (this.contactNotFoundLabel != null)
			{
				this.contactNotFoundLabel.gameObject.SetActive(false);
			}

			ProfileConfig configProfile = ConfigController.Instance.getConfig<ProfileConfig>();

			this._itemPrefab.gameObject.SetActive(false);
			
			if (this._regularSearchCheckbox != null)
			{
				// Each enable resets the mode checkboxes to regular search.
				this._regularSearchCheckbox.isChecked = true;
			}
			if (this._startsWithSearchCheckbox != null)
			{
				this._startsWithSearchCheckbox.isChecked = false;
			}
			if (this._strictSearchCheckbox != null)
			{
				this._strictSearchCheckbox.isChecked = false;
			}
		}


		void UpdateView()
		{
			// The not-found label shows whenever the list is empty, including right after Init
			// when there is no team and there are no contacts.
			this.contactNotFoundLabel.gameObject.SetActive(this._contacts.Count == 0);
			AppUtils.AdjustViewsCount(this._shownItems, this._itemsTable.gameObject, this._itemPrefab, this._contacts.Count);
			for (int i = 0; i < this._contacts.Count; i++)
			{
				this._shownItems[i].Show(this._contacts[i], this.OnSearchItemClick);
			}

			this._itemsTable.RepositionAfterSmallDelay();
		}

		public void OnFindContactsClick()
		{
			FindContacts(null);
		}

		public void FindContacts(Action<List<string>> onPlayersFound)
		{
			// Empty input returns an empty result to the caller without sending a request and
			// without touching the shown list.
			string search = userName.text;
			if (string.IsNullOrEmpty(search))
			{
				if (onPlayersFound != null)
					onPlayersFound(new List<string>());
				return;
			}

			if (this.contactNotFoundLabel != null)
			{
				this.contactNotFoundLabel.gameObject.SetActive(false);
			}

			// Names shorter than three characters raise an alert instead of a search: ab is
			// rejected, abc is sent.
			if (search.Length < 3)
			{
				PopUpController.Instance.showAlertWithMessageKey(InternalMailConstants.SEARCH_CONTACT_MIN_LENGTH);
				if (onPlayersFound != null)
					onPlayersFound(new List<string>());
				return;
			}
			
			// With input abc, regular search gives ABC, starts-with gives ^ABC and strict gives
			// ^ABC$.
			string mask = search.ToUpper();
			if (this._startsWithSearchCheckbox != null && this._startsWithSearchCheckbox.isChecked)
			{
				mask = "^" + mask;
			}
			if (this._strictSearchCheckbox != null && this._strictSearchCheckbox.isChecked)
			{
				mask = "^" + mask + "$";
			}


			// Stored so that onContactsFound can forward the reply; the OnFindContactsClick path
			// stores null.
			_onPlayersFound = onPlayersFound;
			MailController.SearchContacts(mask, onContactsFound);
		}


		public static void ShowSearch(string title, Action<string> onItemSelected)
		{
			// The popup is loaded by its resource path, and the SearchView must sit on the same
			// object that showPopUp returns.
			SearchView search = PopUpController.Instance.showPopUp("Rating/RatingSearch").GetComponent<SearchView>();
			// Because the callback is an Action of string, the single-name overload of Init is
			// chosen, and a picked name goes to _onRatingItemSelected.
			search.Init(title, ContactListType.NONE, onItemSelected);
		}

		private void Init(string title, ContactListType searchType, Action<List<string>> onContactsSelected)
		{
			Init(title, searchType);
			this._onContactsSelected = onContactsSelected;
		}

		private void Init(string title, ContactListType searchType, Action<string> onRatingItemSelected)
		{
			Init(title, searchType);
			this._onRatingItemSelected = onRatingItemSelected;
		}

		private void Init(string title, ContactListType searchType)
		{
			if (this.contactNotFoundLabel != null)
			{
				this.contactNotFoundLabel.gameObject.SetActive(false);
			}

			if (this._title != null)
			{
				this._title.text = title;
			}
			this._searchType = searchType;
			Instance = this;
			this._contacts = new List<string>();

			// Team names come first; contacts already in the list are skipped, so team members
			// keep their place at the top.
			List<string> lastTeam = LastBattleParamsManager.LoadLastNonEmptyTeam();
			if (lastTeam != null)
			{
				foreach (string playerName in lastTeam)
				{
					this._contacts.Add(playerName);
				}
			}

			foreach (string playerName in MailModel.Instance.Contacts)
			{
				if (!this._contacts.Contains(playerName))
					this._contacts.Add(playerName);
			}

			this.UpdateView();
		}

		void OnDisable()
		{
			Instance = null;
		}

		private void onContactsFound(List<string> contacts)
		{
			if (this._onPlayersFound != null)
				this._onPlayersFound(contacts);

			// The reply replaces the pre-filled list entirely.
			this._contacts = contacts;
			this.UpdateView();
		}

		public void OnCloseFindContactsPopUp()
		{
			PopUpController.Instance.closePopup();
		}

		public void OnSearchItemClick(string name)
		{
			// The popup closes even when no callback was set.
			PopUpController.Instance.closePopup();

			if (this._onRatingItemSelected != null)
				this._onRatingItemSelected(name);
		}


		#region Settings
		/// <summary>
		/// Optional; each settings handler does nothing when it is not assigned.
		/// </summary>
		[SerializeField] private GameObject _settingsParent;

		void InitSettigns()
		{
			if (this._settingsParent != null)
			{
				this._settingsParent.SetActive(false);
			}
		}

		void OnOpenSettingsPressed()
		{
			if (this._settingsParent != null)
			{
				this._settingsParent.SetActive(true);
			}
		}

		void OnCloseSettingsPressed()
		{
			if (this._settingsParent != null)
			{
				this._settingsParent.SetActive(false);
			}
		}
		#endregion
	}
}
