/*
 * Hosts the mail popup, which switches among the dialog list, a single dialog, contacts, the write
 * form and saved letters. The static Show overloads open the popup through PopUpController and
 * call Init. Init sets Instance and picks the first content: the write form for a given recipient,
 * or else the default content followed by the dialog of a given letter's sender. ShowContent
 * passes the enum's integer value to the optional slider and tabs. Update refreshes the back
 * button each frame.
 */
using System.Collections.Generic;
using AstroLords.Decoration;
using AstroLords.GameLogic;
using AstroLords.News;
using AstroLords.Observers;
using AstroLords.UI.InternalMail;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailPopupView : MonoBehaviour
	{
		/// <summary>
		/// Cast to int as slider and tab indices, DialogsList 0 through Saved 4, so this order must
		/// match their children.
		/// </summary>
		enum SubpopupInd
		{
			DialogsList,
			Dialog,
			Contacts,
			WriteMessage,
			Saved
		}

		/// <summary>
		/// Set in Init and cleared in OnDestroy. Static callers reach the open popup through it.
		/// </summary>
		public static MailPopupView Instance { get; private set; }

		public const string Administration = "ADMINISTRATION";


		[SerializeField]
		MailDialogsView _dialogsListView;
		[SerializeField]
		MailDialogView _dialogView;
		[SerializeField]
		MailDialogView _savedView;
		[SerializeField]
		MailContactsView _contactsView;
		[SerializeField]
		MailWriteMessageView _writeMessageView;

		[SerializeField]
		GameObject _backButtonParent;
		
		/// <summary>
		/// Recipient of the last opened dialog or write form. OnBackPressed uses it to choose where
		/// to return.
		/// </summary>
		string _shownDialogOwner;

		[SerializeField]
		ContentSlider _contentSlider;
		[SerializeField]
		TabButtonsView _tabsView;

		SubpopupInd _shownContent;


		public static void Show()
		{
			Show(null, null);
		}
		public static void Show(string letterId)
		{
			Show(letterId, null);
		}
		public static void ShowMessageTo(string name)
		{
			Show(null, name);
		}
		public static void ShowMessageToAdmins(string theme)
		{
			Show();
			// Works only because Show has already run Init, which assigns Instance.
			Instance.ShowWriteMessage(Administration, true, theme, string.Empty);
		}

		private static void Show(string letterId, string showMailToName)
		{
			var view = PopUpController.Instance.showPopUp("Mail/InternalMailPopup").GetComponent<MailPopupView>();
			if (view != null)
				view.Init(letterId, showMailToName);
		}

		private void Init(string letterId, string showMailToName)
		{
			Instance = this;

			if (_backButtonParent != null)
			{
				_backButtonParent.SetActive(false);
			}

			if (!string.IsNullOrEmpty(showMailToName))
			{
				this.ShowWriteMessage(showMailToName, true);
			}
			else
			{
				ShowContent(DefaultContent, true);

				if (!string.IsNullOrEmpty(letterId))
				{
					// The letter's sender decides which dialog opens.
					LetterModel letter = MailModel.Instance.GetLetter(letterId, false);
					OnShowDialogPressed(letter.Username);
				}
			}
				
		}
		void OnDestroy()
		{
			Instance = null;
		}



		void Update()
		{
			UpdateBackButton();
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}

		public void OnShowDialogPressed(string playerName)
		{
			this._shownDialogOwner = playerName;
			this._dialogView.Show(playerName);
			ShowContent(SubpopupInd.Dialog);
		}
		public void OnShowSavedPressed()
		{
			this._savedView.ShowSaved();
			ShowContent(SubpopupInd.Saved);
		}
		public void OnShowContactsPressed()
		{
			ShowContent(SubpopupInd.Contacts);
		}

		public void ShowWriteMessage(string playerName, bool instantly)
		{
			ShowWriteMessage(playerName, instantly, string.Empty, string.Empty);
		}
		public void ShowWriteMessage(string playerName, bool instantly, string theme, string startText)
		{
			this._shownDialogOwner = playerName;
			this._writeMessageView.Show(this._shownDialogOwner, theme, startText);
			ShowContent(SubpopupInd.WriteMessage, instantly);
		}

		public void OnWriteMessagePressed()
		{
			SearchView.ShowSearch(AstroLordsLocalization.getValue("IMAIL_MAIL_TO_USER"), (receiver) =>
			{
				if (!string.IsNullOrEmpty(receiver))
				{
					Instance.ShowWriteMessage(receiver, false);
				}
			});
		}
		public void OnWriteToSupportPressed()
		{
			List<string> supportThemes = new List<string>()
			{
				AstroLordsLocalization.getValue("IMAIL_ADMIN_LETTER_GAME"),
				AstroLordsLocalization.getValue("IMAIL_ADMIN_LETTER_BUY"),
				AstroLordsLocalization.getValue("IMAIL_ADMIN_LETTER_BUG"),
				AstroLordsLocalization.getValue("IMAIL_ADMIN_LETTER_OTHER")
			};
			System.Action<int> onSelected = (selectedInd) =>
			{
				// -1 means nothing was chosen.
				if (selectedInd == -1)
					return;

				string selectedTheme = supportThemes[selectedInd];
				ShowWriteMessage(Administration, true, selectedTheme, string.Empty);
			};

			if (AppGlobalVariables.MobileUI)
			{
				ElementSelectionPopup.Show(null, null, supportThemes, null, null, 0, onSelected, true, string.Empty);
			}
			else
			{
				TextOptionSelectionPopup.Show(supportThemes, onSelected);
			}
		}

		/// <summary>
		/// With a slider, contacts is the default content. Without one, the dialog list is.
		/// </summary>
		private SubpopupInd DefaultContent { get { return _contentSlider != null ? SubpopupInd.Contacts : SubpopupInd.DialogsList; } }

		private void ShowContent(SubpopupInd item)
		{
			ShowContent(item, false);
		}
		private void ShowContent(SubpopupInd item, bool initial)
		{
			if (this._contentSlider != null)
			{
				if (initial){
					_contentSlider.ShowContentInstantly((int)item);
				}else{
					// The second argument is true when moving to a higher index, so going from 0
					// to 3 passes true.
					_contentSlider.ShowContent((int)item, _contentSlider.ShownInd < (int)item);
				}
			}
				
			if (this._tabsView != null)
				this._tabsView.SetSelected((int)item);

			this._shownContent = item;
		}

		void UpdateBackButton()
		{
			if (this._backButtonParent == null)
				return;

			// Hidden on the default content and while the slider is moving.
			bool display = this._shownContent != this.DefaultContent && (this._contentSlider == null || !this._contentSlider.InTransition);
			this._backButtonParent.SetActive(display);
		}

		public void OnBackPressed()
		{
			if (this._shownContent == SubpopupInd.DialogsList)
				return;

			// From any content other than DialogsList, including Contacts and Saved, back leads to
			// DialogsList unless the write-form case below applies.
			int backIndex = (int)SubpopupInd.DialogsList;

			// if we came from write letter, go back to the dialog
			if (this._shownContent == SubpopupInd.WriteMessage)
			{
				if (MailModel.Instance.GetDialogLength(_shownDialogOwner) > 0)
				{
					backIndex = (int)SubpopupInd.Dialog;
				}
				else
				{
					backIndex = (int)SubpopupInd.DialogsList;
				}
				// The dialog view is shown again for _shownDialogOwner whichever target is chosen.
				_dialogView.Show(_shownDialogOwner);
			}
			this.ShowContent((SubpopupInd)backIndex);
		}

		public void OnShowNewsClick()
		{
			AstroLords.News.NewsView.Show();
		}
	}
}
