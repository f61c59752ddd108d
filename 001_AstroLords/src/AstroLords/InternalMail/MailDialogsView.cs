/*
 * Lists every dialog in an endless scroll, newest last update first, showing a page of
 * MailDialogView rows at a time. While enabled it observes MailModel: each notification rebuilds
 * the shared ordered name list and rebinds the rows, and Update keeps paging as the panel scrolls.
 * Edit mode applies to the list and is pushed to each row. Deletion removes the selected dialogs,
 * or all of them, through one controller request at a time.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailDialogsView : MonoBehaviour, IObserver
	{
		[SerializeField]
		UIGrid _dialogsGrid;
		[SerializeField]
		MailDialogView _dialogPrefab;

		[SerializeField]
		GameObject _noDialogsParent;

		[SerializeField]
		UIDraggablePanel _dialogsPanel;
		/// <summary>
		/// Number of rows per scroll page.
		/// </summary>
		[SerializeField]
		int _pageSize = 8;
		/// <summary>
		/// Scroll offset into _orderedDialogs. It is passed by reference to the AppUtils scroll
		/// helpers, which may change it.
		/// </summary>
		int _currOffset = 0;

		[SerializeField]
		UISprite _startScrollHlp;
		[SerializeField]
		UISprite _endScrollHlp;

		[SerializeField]
		GameObject _editModeParent;
		[SerializeField]
		GameObject _normalModeParent;
		[SerializeField]
		WaitingArrowWithBlackout _removeWaiting;
		[SerializeField]
		WaitingArrowWithBlackout _removeAllWaiting;
		private bool _editMode;

		List<MailDialogView> _shownDialogs = new List<MailDialogView>();

		/// <summary>
		/// Static, so it is shared by every instance. UpdateView clears and refills it.
		/// </summary>
		static List<string> _orderedDialogs = new List<string>();

		void IObserver.UpdateData(IObservable data)
		{
			this.UpdateView();
		}

		void OnEnable()
		{
			_dialogPrefab.gameObject.SetActive(false);
			MailModel.Instance.AddObserver(this);
			// Forcing edit mode on lets UpdateView's non-forced switch to off take effect, so
			// parents and rows always receive the normal-mode state.
			EnableEditMode(true, true);
			UpdateView();
		}
		void OnDisable()
		{
			MailModel.Instance.RemoveObserver(this);
		}

		void UpdateView()
		{
			// Every model update leaves edit mode.
			EnableEditMode(false, false);
			_orderedDialogs.Clear();
			foreach (var dialogName in MailModel.Instance.DialogPlayerNames)
			{
				long dialogTime = MailModel.Instance.GetDialogLastUpdateTime(dialogName);
				// Insertion sort, newest first. Each name goes before the first entry with a
				// strictly older time. Times 5, 9, 7 give [5], then [9,5], then [9,7,5]. Equal
				// times keep arrival order.
				for (int i = 0; i <= _orderedDialogs.Count; i++)
				{
					long compTime;
					if (i < _orderedDialogs.Count)
					{
						compTime = MailModel.Instance.GetDialogLastUpdateTime(_orderedDialogs[i]);
					}
					else
					{
						// The extra pass at i == Count compares against long.MinValue, which
						// appends the name when no earlier slot fits.
						compTime = long.MinValue;
					}

					if (dialogTime > compTime)
					{
						_orderedDialogs.Insert(i, dialogName);
						break;
					}
				}
			}

			AppUtils.UpdateEndlessScrollItems(
				_orderedDialogs, 
				_shownDialogs, 
				(model, view) => 
				{
					view.Show(model);	
				}, 
				_dialogPrefab, 
				_dialogsPanel, 
				_dialogsGrid, 
				ref _currOffset, 
				_pageSize, 
				true, 
				_startScrollHlp,
				_endScrollHlp);

			// The empty-state object shows only when no dialogs exist.
			_noDialogsParent.SetActive(_orderedDialogs.Count == 0);
		}

		void Update()
		{
			// Runs every frame so the scroll can load further pages as the panel moves.
			this.UpdateEndlessScroll();
		}

		void UpdateEndlessScroll()
		{
			AppUtils.UpdateEndlessScroll(
				_orderedDialogs, 
				_shownDialogs, 
				(model, view) => 
				{
					view.Show(model);	
				}, 
				_dialogPrefab, 
				_dialogsPanel, 
				_dialogsGrid, 
				ref _currOffset, 
				_pageSize, 
				true, 
				false);
		}

		private void EnableEditMode(bool enable, bool force)
		{
			// Without an edit-mode parent, edit mode is never applied and rows are not touched.
			if (_editModeParent == null)
			{
				return;
			}

			if (_editMode == enable && !force)
			{
				return;
			}
			_editMode = enable;

			_editModeParent.SetActive(enable);
			_normalModeParent.SetActive(!enable);

			foreach (var view in _shownDialogs)
			{
				// Rows get force=false, so rows already in the requested mode keep their checkbox
				// state.
				view.EnableEditMode(enable, false);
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
			List<string> namesToDelete = new List<string>();
			// Only rows currently instantiated in the scroll are inspected.
			foreach (var view in this._shownDialogs)
			{
				if (view.Selected)
				{
					namesToDelete.Add(view.PlayerName);
				}
			}

			_removeWaiting.ShowWaiting();
			RemoveDialogs(namesToDelete, () =>
			{
				_removeWaiting.Hide();
				EnableEditMode(false, false);
			});
		}
		public void OnDeleteAllPressed()
		{
			ConfirmationPopup.Show((confirmed) =>
			{
				if (!confirmed)
					return;

				List<string> namesToDelete = new List<string>();
				// Works on a copy because RemoveDialogs empties the list it receives, and
				// UpdateView clears and refills _orderedDialogs.
				foreach (var dialogName in _orderedDialogs)
				{
					namesToDelete.Add(dialogName);
				}

				_removeAllWaiting.ShowWaiting();
				RemoveDialogs(namesToDelete, () =>
				{
					_removeAllWaiting.Hide();
					EnableEditMode(false, false);
				});

			}, string.Format(AstroLordsLocalization.getValue("MAIL_DELETE_DIALOGS_CONFIRMATION"), _orderedDialogs.Count));
		}

		private void RemoveDialogs(List<string> namesToDelete, System.Action onComplete)
		{
			// The end of the chain. onComplete runs once the list is empty, and also runs right
			// away when nothing was selected.
			if (namesToDelete.Count == 0)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			// Takes names from the end, so [a,b,c] is removed as c, b, a. Each request starts in
			// the previous request's callback, and a failure does not stop the chain.
			string name = namesToDelete[namesToDelete.Count - 1];
			namesToDelete.RemoveAt(namesToDelete.Count - 1);
			MailController.RemoveDialog(name, (success) =>
			{
				RemoveDialogs(namesToDelete, onComplete);
			});
		}
	}
}
