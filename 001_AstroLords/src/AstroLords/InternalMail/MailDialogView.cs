/*
 * Shows one mail conversation, or the saved letters when opened through ShowSaved, as a summary
 * row with the final letter and an optional scrolling table of every letter. Show records which
 * source to read, registers the view with MailModel so every model notification re-runs
 * UpdateView, and resets edit mode. OnDisable undoes the registration and clears the name.
 * GetDialog and GetDialogLength both branch on _isShowingSaved, so counts and letters always come
 * from the same source. Button handlers pass the shown player name to MailController and hide
 * their waiting indicator when the callback arrives.
 */
using System;
using System.Collections.Generic;
using AstroLords.Decoration;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailDialogView : MonoBehaviour, IObserver
	{
		[SerializeField]
		AvatarView _interactingPlayer;
		[SerializeField]
		UILabel _interactingPlayerLocalizedName;

		[SerializeField]
		MailLetterView _lastLetterView;
		[SerializeField]
		MailLetterView _letterPrefab;
		[SerializeField]
		UITable _lettersTable;
		[SerializeField]
		UIDraggablePanel _lettersDraggable;

		[SerializeField]
		GameObject _addToContactsParent;
		[SerializeField]
		WaitingArrowWithBlackout _addToContactsWaiting;
		[SerializeField]
		GameObject _addToIgnoreParent;
		[SerializeField]
		WaitingArrowWithBlackout _addToIgnoreWaiting;
		[SerializeField]
		WaitingArrowWithBlackout _deleteWaiting;
		[SerializeField]
		GameObject _notReadParent;

		/// <summary>
		/// Name of the other party. It is empty for the saved view and reset to empty on disable.
		/// </summary>
		private string _playerName;
		/// <summary>
		/// When true, letters come from the saved messages instead of the dialog with _playerName.
		/// </summary>
		private bool _isShowingSaved;
		private string _shownPlayerName;
		
		/// <summary>
		/// Letter rows under _lettersTable, resized to the dialog length on each UpdateView.
		/// </summary>
		List<MailLetterView> _shownLetters = new List<MailLetterView>();

		[SerializeField]
		private GameObject _editModeParent;
		[SerializeField]
		private GameObject _normalModeParent;
		[SerializeField]
		private UICheckbox _selection;
		private bool _editMode;

		void IObserver.UpdateData(IObservable data)
		{
			this.UpdateView();
		}

		public string PlayerName { get { return _playerName; } }

		public void Show(string playerName)
		{
			Show(playerName, false);
		}

		public void ShowSaved()
		{
			Show(string.Empty, true);
		}

		private void Show(string playerName, bool isShowingSaved)
		{
			_isShowingSaved = isShowingSaved;
			_playerName = playerName;
			// Names without a LOCALIZED_EMAIL_SENDERS_ key come back unchanged.
			_shownPlayerName = MailLetterView.LocalizeSenderIfNeeded(_playerName);
			if (_interactingPlayerLocalizedName != null)
			{
				_interactingPlayerLocalizedName.text = _shownPlayerName;
			}

			// The saved view passes an empty name, so the avatar is left untouched.
			if (_interactingPlayer != null && !string.IsNullOrEmpty(_playerName))
			{
				_interactingPlayer.SetUser(_playerName);
			}

			// This registration is undone only in OnDisable.
			MailModel.Instance.AddObserver(this);
			if (_letterPrefab != null)
			{
				_letterPrefab.gameObject.SetActive(false);
			}

			this.UpdateView();
			// force=true applies normal mode and unchecks the selection even when _editMode is
			// already false.
			EnableEditMode(false, true);
		}
		
		void OnDisable()
		{
			MailModel.Instance.RemoveObserver(this);
			_playerName = string.Empty;
		}

		void UpdateView()
		{
			// The count is read separately from the enumeration, and the reverse fill below
			// indexes by it, so the two must agree.
			int dialogLength = GetDialogLength();
			var dialog = GetDialog();
			LetterModel lastLetter = null;
			// Stays true for a null or empty dialog, so the not-read marker is hidden.
			bool allReaded = true;

			if (dialog != null)
			{
				foreach (var letter in dialog)
				{
					// After the loop this holds the final enumerated letter, which the summary row
					// shows.
					lastLetter = letter;
					if (!letter.Viewed)
					{
						allReaded = false;
					}
				}
			}
			

			// set last letter
			if (_lastLetterView != null)
			{
				_lastLetterView.gameObject.SetActive(lastLetter != null);
				if (lastLetter != null)
				{
					_lastLetterView.Show(lastLetter);
				}
			}

			// fill dialog messages
			if (_lettersTable != null)
			{
				AppUtils.AdjustViewsCount(_shownLetters, _lettersTable.gameObject, _letterPrefab, dialogLength, true);
				if (dialog != null)
				{
					int currInd = 0;
					foreach (var letter in dialog)
					{
						// Fills rows in reverse. With 3 letters, the first enumerated goes to
						// index 2 and the last to index 0, so the table lists the final letter
						// first.
						_shownLetters[dialogLength - currInd - 1].Show(letter);
						currInd++;
					}
				}
				MonoBehaviourInstance.RepositionAfterSmallDelay(_lettersTable);
				// Table layout and scroll reset are both deferred. The null check runs when the
				// delayed action fires.
				MonoBehaviourInstance.ExecuteAfterDelay(0.06f, () =>
				{
					if (_lettersDraggable != null)
					{
						_lettersDraggable.ResetPosition();
					}
				});
			}

			// These buttons show only while the player is not yet in the contacts or ignore list.
			if (_addToContactsParent != null)
				_addToContactsParent.SetActive(!MailModel.Instance.Contacts.Contains(_playerName));

			if (_addToIgnoreParent != null)
				_addToIgnoreParent.SetActive(!MailModel.Instance.IgnoreList.Contains(_playerName));

			if (_notReadParent != null)
				_notReadParent.SetActive(!allReaded);
		}

		public void OnDetailsPressed()
		{
			// Marks the letters before the popup opens the full dialog for this name.
			MakeDialogViewed();
			MailPopupView.Instance.OnShowDialogPressed(_playerName);
		}

		private void MakeDialogViewed()
		{
			var dialog = GetDialog();
			if (dialog != null)
			{
				foreach (var letter in dialog)
				{
					if (!letter.Viewed)
					{
						// Issues one controller call per unviewed letter and skips letters already
						// viewed.
						MailController.SetViewed(letter.Id);
					}
				}
			}
		}

		public void OnReplyPressed()
		{
			MailPopupView.Instance.ShowWriteMessage(_playerName, false);
		}

		public void OnAddToContactsPressed()
		{
			// The indicator is hidden in the callback whether or not the request succeeded.
			_addToContactsWaiting.ShowWaiting();
			MailController.AddToContacts(_playerName, (success) =>
			{
				_addToContactsWaiting.Hide();
			});
		}

		public void OnAddToIgnorePressed()
		{
			_addToIgnoreWaiting.ShowWaiting();
			MailController.AddToIgnore(_playerName, (success) =>
			{
				_addToIgnoreWaiting.Hide();
			});
		}

		public void OnDeletePressed()
		{
			_deleteWaiting.ShowWaiting();
			MailController.RemoveDialog(_playerName, (success) =>
			{
				_deleteWaiting.Hide();
			});
		}

		public bool Selected
		{
			get
			{
				return _selection.isChecked;
			}
		}

		public void EnableEditMode(bool enable, bool force)
		{
			// force lets Show reapply the state even when the flag already matches.
			if (_editMode == enable && !force)
			{
				return;
			}
			_editMode = enable;

			if (_selection != null)
			{
				// Every mode switch clears the checkbox, so a selection does not carry over into
				// the next edit session.
				_selection.isChecked = false;
			}
			// _normalModeParent is switched only when _editModeParent is assigned.
			if (_editModeParent != null)
			{
				_editModeParent.SetActive(enable);
				_normalModeParent.SetActive(!enable);
			}
		}

		public void OnComplainPressed()
		{
			var dialog = GetDialog();

			LetterModel lastIncomingLetter = null;
			// Keeps the last incoming letter in enumeration order. If no letter is incoming,
			// Complain receives null.
			foreach (var letter in dialog)
			{
				if (letter.Incoming)
				{
					lastIncomingLetter = letter;
				}
			}
			MailController.Complain(lastIncomingLetter, null);
		}

		private IEnumerable<LetterModel> GetDialog()
		{
			if (_isShowingSaved)
			{
				return MailModel.Instance.GetSavedMessages();
			}
			return MailModel.Instance.GetDialog(_playerName);
		}
		private int GetDialogLength()
		{
			if (_isShowingSaved)
			{
				return MailModel.Instance.GetSavedMessagesCount();
			}
			return MailModel.Instance.GetDialogLength(_playerName);
		}
	}
}
