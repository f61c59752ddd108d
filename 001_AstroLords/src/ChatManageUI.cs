using AstroLords.Player;
using UnityEngine;

/// <summary>
/// The menu that a click on a chat line opens for its author: talk in private, put the name into
/// the chat input and, for moderators, ban the author from the chat.
/// </summary>
public class ChatManageUI : MonoBehaviour
{
	private const string PopupName = "Chat/ChatManageUI";
	private const string BanPopupName = "Chat/ChatBanWindow";

	[SerializeField]
	private GameObject _banButton;

	private ChatMessage _message;

	//------------------------------------------------------------------
	/// <summary>
	/// Opens the menu beside the clicked line. Notices and the player's own lines have no menu.
	/// </summary>
	public static void Show(ChatMessage message, GameObject messageView)
	{
		if (message == null || message.IsNotification || message.Autor.Name.ToUpper() == PlayerModel.CurrPlayerName.ToUpper())
		{
			return;
		}

		GameObject popup = PopUpController.Instance.showPopUp(PopupName);
		if (popup == null)
		{
			return;
		}
		ChatManageUI view = popup.GetComponent<ChatManageUI>();
		view._message = message;
		if (view._banButton != null)
		{
			view._banButton.SetActive(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ClientRole >= EUserRoles.Moderator);
		}
		if (messageView != null)
		{
			Vector3 position = view.transform.position;
			position.y = messageView.transform.position.y;
			view.transform.position = position;
		}
	}
	//------------------------------------------------------------------
	public void OnPrivateChatPressed()
	{
		PopUpController.Instance.closePopup();
		ChatController.CreatePrivateChat(_message.Autor.Name);
	}
	//------------------------------------------------------------------
	public void OnCopyNamePressed()
	{
		PopUpController.Instance.closePopup();
		Clipboard.Value = _message.Autor.Name;
		ChatView.VisibleChat.AddNameFromClipboard();
	}
	//------------------------------------------------------------------
	public void OnBanPressed()
	{
		PopUpController.Instance.closePopup();
		PopUpController.Instance.showPopUpWithData(BanPopupName, _message.Autor);
	}
}
