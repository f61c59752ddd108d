/*
 * Displays one contact row: an avatar, a localized name, an optional click callback, a tweened
 * strip of action buttons and a checkbox for bulk editing. Show must be called before the row is
 * used, because it sets the avatar user that PlayerName, OnClick and every button handler read
 * back. Each button handler first closes the button strip and then hands the name to the mail,
 * profile or chat code. The edit-mode region swaps between two child groups and clears the
 * selection checkbox whenever a mode is applied.
 */
using AstroLords.Configs;
using AstroLords.Observers;
using AstroLords.Presentation;
using UnityEngine;
using ProfileData = System.Object;


namespace AstroLords.InternalMail
{
    public class MailContactView : MonoBehaviour
    {
        [SerializeField]
        private AvatarView _playerView;

        [SerializeField]
        private UILabel _playerLocalizedName;

        [SerializeField]
        private UITweener _buttonsTweaner;

        private System.Action<string> _onPressed;

        public string PlayerName { get { return this._playerView.Username; } }
        public void Show(string playerName)
        {
            Show(playerName, null);
        }

        public void Show(string playerName, System.Action<string> onPressed)
        {
            this._playerView.SetUser(playerName);
			this._playerLocalizedName.text = MailLetterView.LocalizeSenderIfNeeded(playerName);
			this._onPressed = onPressed;
			// Forcing normal mode resets a reused row: its checkbox is cleared and it leaves edit
			// mode even if the flag already reads false.
			EnableEditMode(false, true);
			HideTweaner();
        }

		/// <summary>
		/// Only rows given a callback react to a click, such as the rows a SearchView shows. Rows
		/// shown with the one-argument Show do nothing here.
		/// </summary>
		public void OnClick()
		{
			if (this._onPressed != null)
				this._onPressed(_playerView.Username);
		}

		public void OnWriteMessagePressed()
		{
			HideTweaner();
			MailPopupView.Instance.ShowWriteMessage(_playerView.Username, false);
		}

		public void OnProfilePressed() {
			HideTweaner();
			ProfileView2.Show(this.PlayerName);
		}

		public void OnChatPressed() {
			HideTweaner();
			PopUpController.Instance.closePopup();
			ChatController.CreatePrivateChat(this.PlayerName);
			ChatView.VisibleChat.OpenChat();
		}

		public void OnDeletePressed()
		{
			HideTweaner();
			MailController.RemoveFromContacts(this.PlayerName, null);
		}
		
		void HideTweaner()
		{
			// Play(false) runs the buttons tween in reverse, which closes the strip. Rows without
			// a tweener skip this step.
			if (this._buttonsTweaner != null) _buttonsTweaner.Play(false);
		}


		#region Edit mode
		
		[SerializeField]
		private GameObject _editModeParent;

		[SerializeField]
		private GameObject _normalModeParent;
		
		[SerializeField]
		private UICheckbox _selection;

		private bool _editMode = false;

		public bool Selected { get { return _selection.isChecked; } }

		public void EnableEditMode(bool enable, bool force)
		{
			// Without force, a request for the mode the row is already in returns early, so its
			// checkbox keeps its state.
			if (_editMode == enable && !force)
				return;
			_editMode = enable;
			if (_selection != null)
				_selection.isChecked = false;
			if (_editModeParent != null)
			{
				// The two groups are toggled as a pair, so after the call exactly one of them is
				// active.
				_editModeParent.SetActive(enable);
				_normalModeParent.SetActive(!enable);
			}
		}
		#endregion
    }
}
