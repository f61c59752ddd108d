/*
 * Compose form for a letter to a player or to the administration under a theme. Show stores the
 * recipient and theme and fills the input on the next frame. OnSendPressed routes by recipient,
 * and on success it returns through the popup's OnBackPressed. The static OnDisabled event fires
 * whenever the form is disabled.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.InternalMail
{
	public class MailWriteMessageView : MonoBehaviour
	{
		[SerializeField]
		UILabel _interactingPlayer;
		[SerializeField]
		UILabel _theme;
		[SerializeField]
		UIInput _input;
		[SerializeField]
		WaitingArrowWithBlackout _sendWaiting;
		string _player;
		string theme;

		public static event Action OnDisabled;

		void OnDisable()
		{
			if (OnDisabled != null)
				OnDisabled();
		}

		public void Show(string player, string theme, string startText)
		{
			this._player = player;
			this._interactingPlayer.text = MailLetterView.LocalizeSenderIfNeeded(player);
			this._theme.text = theme;
			this.theme = theme;

			// need to delay text setup, otherwise USS will appear
			MonoBehaviourInstance.ExecuteAtNextFrame(() =>
			{
				_input.text = startText;
				_input.label.text = startText;
				_input.selected = true;
			});
		}

		public void OnSendPressed()
		{
			_sendWaiting.ShowWaiting();
			// Administration mail goes through SendMailToAdmins with the theme. Other recipients
			// ignore the theme.
			if (_player != MailPopupView.Administration)
			{
				MailController.SendMail(_player, _input.text, false, false, OnMailSentResponse);
			}
			else
			{
				MailController.SendMailToAdmins(_input.text, theme, OnMailSentResponse);
			}
		}

		void OnMailSentResponse(bool success)
		{
			_sendWaiting.Hide();
			// On failure the form stays open with the typed text.
			if (success)
			{
				MailPopupView.Instance.OnBackPressed();
			}
		}

		public void OnSmilesPressed()
		{
			ElementSelectionPopup.ShowSmiles(OnSmileSelected);
		}

		void OnSmileSelected(string selectedSmile)
		{
			if (string.IsNullOrEmpty(selectedSmile))
				return;

			// The smile is appended at the end of the input.
			_input.text += selectedSmile;
		}
	}
}
