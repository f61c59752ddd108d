/*
 * Fills one letter row: the incoming or outgoing parent and text labels, the dates, the author
 * name and avatar, an optional link label, and a complain button that is hidden for the
 * administration sender. Static helpers map sender names and bodies through localization keys and
 * split URLs out of text. Other views also call LocalizeSenderIfNeeded for titles. Button handlers
 * act on the letter stored by the last Show, so Show must run before any of them.
 */
using System;
using System.Collections.Generic;
using AstroLords.GameLogic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailLetterView : MonoBehaviour
	{
		[SerializeField]
		UILabel _text;
		[SerializeField]
		UILabel _textIncoming;
		[SerializeField]
		UILabel _textOutcoming;
		
		[SerializeField]
		UILabel _link;

		[SerializeField]
		UILabel _date;
		[SerializeField]
		UILabel _date2;
		[SerializeField]
		GameObject _incomingParent;
		[SerializeField]
		GameObject _outcomingParent;

		[SerializeField]
		UILabel _author;
		[SerializeField]
		AvatarView _authorAvatar;

		[SerializeField]
		GameObject _complainButton;

		[SerializeField]
		GameObject _gameMasterParent;

		private string _linkURL;

		private LetterModel _letter;

		[SerializeField]
		WaitingArrowWithBlackout _saveWaiting;
		[SerializeField]
		WaitingArrowWithBlackout _deleteWaiting;

		/// <summary>
		/// Markers of a name-change notice. LocalizeIfNeeded takes the user name from between them.
		/// </summary>
		private static string _changeNamePart1 = "USER NAMED '";
		private static string _changeNamePart2 = "' CHANGED HIS NAME";

		public void Show(LetterModel letter)
		{
			if (_gameMasterParent != null)
			{
				// Game-master content shows when the client role is GameMaster or higher.
				_gameMasterParent.SetActive(AppGlobalVariables.ClientRole >= ProfileView2.PlayerStatus.GameMaster);
			}

			_letter = letter;
			if (_incomingParent != null)
				_incomingParent.gameObject.SetActive(letter.Incoming);
			if (_outcomingParent != null)
				_outcomingParent.gameObject.SetActive(!letter.Incoming);


			string localized = letter.LocalizedText;
			if (_link != null)
			{
				// Links are extracted only when a link label exists. Otherwise any URL stays in
				// the body text.
				_linkURL = GetLinks(localized);
				if (!string.IsNullOrEmpty(_linkURL))
				{
					// clear URL from main text
					localized = RemoveLinks(localized);

					_link.text = _linkURL;
					_link.gameObject.SetActive(true);
				}
				else
				{
					_link.gameObject.SetActive(false);
				}
			}

			if (_text != null)
				_text.text = localized;

			if (_textIncoming != null)
				_textIncoming.text = localized;

			if (_textOutcoming != null)
				_textOutcoming.text = localized;

			string date = letter.TimeStamp.ToDateTimeString();

			if (_date != null)
				_date.text = date;

			if (_date2 != null)
				_date2.text = date;

			if (_author != null)
				_author.text = LocalizeSenderIfNeeded(letter.Username);

			if (_authorAvatar != null)
				_authorAvatar.SetUser(letter.Username);

			if (_complainButton != null)
				_complainButton.SetActive(letter.Username != "ADMINISTRATION");
		}

		public static bool MessageShouldBeLocalized(string sender)
		{
			// A sender counts as localized when the key LOCALIZED_EMAIL_SENDERS_ plus its name
			// exists.
			return AstroLordsLocalization.KeyExists("LOCALIZED_EMAIL_SENDERS_" + sender);
		}
		public static string LocalizeSenderIfNeeded(string sender)
		{
			if (MessageShouldBeLocalized(sender))
			{
				return AstroLordsLocalization.getValue("LOCALIZED_EMAIL_SENDERS_" + sender);
			}
			return sender;
		}
		public static string LocalizeIfNeeded(string sender, string key)
		{
			if (!MessageShouldBeLocalized(sender))
			{
				// For other senders the key is the text itself and is returned unchanged.
				return key;
			}

			int indOfChangeNamePart1 = key.IndexOf(_changeNamePart1);
			int indOfChangeNamePart2 = key.IndexOf(_changeNamePart2);
			// Part 1 must start the text, and part 2 may appear anywhere after it. For "USER NAMED
			// 'Bob' CHANGED HIS NAME", part 1 has length 12 and part 2 is at 15, so Substring(12,
			// 3) gives "Bob".
			if (indOfChangeNamePart1 == 0 && indOfChangeNamePart2 != -1)
			{
				// Special format, for localized variant we need to localize parts of message text and separately specify user name  
				return AstroLordsLocalization.getValue("LOCALIZED_EMAIL_BODY_CHANGENAME_PART1") + 
					key.Substring(_changeNamePart1.Length, indOfChangeNamePart2-_changeNamePart1.Length) + 
					AstroLordsLocalization.getValue("LOCALIZED_EMAIL_BODY_CHANGENAME_PART2");
			}

			// Any other text is treated as a localization key.
			return AstroLordsLocalization.getValue(key);
		}

		public void OnSavePressed()
		{
			ConfirmationPopup.Show((confirmed) =>
			{
				if (!confirmed)
					return;

				_saveWaiting.ShowWaiting();
				MailController.SaveLetter(_letter.Id, (success) =>
				{
					_saveWaiting.Hide();
				});
			}, AstroLordsLocalization.getValue("SAVE_LETTER_CONFIRMATION_QUESTION"));
		}

		public void OnComplainPressed()
		{
			MailController.Complain(_letter, null);
		}

		public void OnLinkPressed()
		{
			URLTools.OpenURL(_linkURL);
		}

		public void OnDeleteLetterPressed()
		{
			_deleteWaiting.ShowWaiting();
			// Deletion targets the ARCHIVED box.
			MailController.RemoveLetters(new List<string>() { _letter.Id }, MailBoxType.ARCHIVED, (success) =>
			{
				_deleteWaiting.Hide();
			});
		}


		public static string RemoveLinks(string str)
		{
			// Quick case-insensitive check for "http", which also matches "https". Without it, the
			// text is returned without splitting.
			if (!str.ToLower().Contains(Uri.UriSchemeHttp.ToLower()))
			{
				return str;
			}

			string[] args = str.Split(' ');
			for (int i = 0; i < args.Length; i++)
			{
				if (AppUtils.IsValidUrl(args[i]))
				{
					args[i] = string.Empty;
				}
			}
			return string.Join(" ", args);
		}
		public static string GetLinks(string str)
		{
			if (!str.ToLower().Contains(Uri.UriSchemeHttp.ToLower()))
			{
				return string.Empty;
			}

			string[] args = str.Split(' ');
			for (int i = 0; i < args.Length; i++)
			{
				if (!AppUtils.IsValidUrl(args[i]))
				{
					args[i] = string.Empty;
				}
			}
			// Non-URL words are blanked and the rest joined with no separator. With one URL, the
			// result is that URL alone.
			return string.Join(string.Empty, args);
		}
		
		public void OnCopyPressed()
		{
			// Copies the full localized text, including any link.
			Clipboard.Value = _letter.LocalizedText;
		}
	}
}
