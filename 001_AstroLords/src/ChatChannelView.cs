using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one chat channel: as a tab (its name, a mark when it is the selected one, a close button
/// for private and battle channels when there are several) and, where the view has a messages
/// table, the messages of the channel that the player's chat settings let through.
/// </summary>
public class ChatChannelView : MonoBehaviour
{
	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private GameObject _selectedMark;
	[SerializeField]
	private GameObject _closeButton;
	[SerializeField]
	private UITable _messagesTable;
	[SerializeField]
	private ChatMessageView _messagePrefab;
	[SerializeField]
	private UIDraggablePanel _draggablePanel;

	private List<ChatMessageView> _shownMessages = new List<ChatMessageView>();
	private ChatChanel _channel;

	//------------------------------------------------------------------
	public void Show(ChatChanel channel)
	{
		Show(channel, 1);
	}
	//------------------------------------------------------------------
	public void Show(ChatChanel channel, int channelsCount)
	{
		_channel = channel;

		if (_name != null)
		{
			_name.text = channel == null ? string.Empty : channel.Name;
		}
		if (_selectedMark != null)
		{
			_selectedMark.SetActive(channel != null && channel == ChatModel.SelectedChatChanel);
		}
		if (_closeButton != null)
		{
			_closeButton.SetActive(channel != null && channelsCount > 1 && channel.TypeChat != ChatController.ChatType.Broadcast);
		}

		ShowMessages();
	}
	//------------------------------------------------------------------
	private void ShowMessages()
	{
		if (_messagesTable == null || _messagePrefab == null)
		{
			return;
		}
		_messagePrefab.gameObject.SetActive(false);

		List<ChatMessage> messages = new List<ChatMessage>();
		if (_channel != null)
		{
			foreach (ChatMessage message in _channel.MessagesList)
			{
				if (ChatController.MessageShouldBeShown(message))
				{
					messages.Add(message);
				}
			}
		}

		AppUtils.AdjustViewsCount(_shownMessages, _messagesTable.gameObject, _messagePrefab, messages.Count, true);
		for (int i = 0; i < messages.Count; i++)
		{
			_shownMessages[i].Show(messages[i]);
		}
		MonoBehaviourInstance.RepositionAfterSmallDelay(_messagesTable);
	}
	//------------------------------------------------------------------
	public void OnClick()
	{
		if (_channel != null)
		{
			ChatModel.SelectedChatChanel = _channel;
		}
	}
	//------------------------------------------------------------------
	public void OnClosePressed()
	{
		ChatModel.RemoveFromAllChanelList(_channel);
	}
	//------------------------------------------------------------------
	public void ScrollToStart()
	{
		if (_draggablePanel != null)
		{
			_draggablePanel.ResetPosition();
		}
	}
}
