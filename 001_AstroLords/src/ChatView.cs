/*
 * The main chat window lists chat channels as tabs, sends typed messages and passes Enter presses
 * to the desktop panel. Each enabled ChatView is pushed on a static stack and popped on disable,
 * so the top of the stack is treated as the visible chat, and only that one reacts to Enter. It
 * observes ChatModel's channel list and selection and rebuilds the tabs on either change. When
 * there is exactly one channel and a single-channel view is assigned, it shows that view instead.
 * With mobile UI, opening shows the popup chat instead of the desktop panel.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class ChatView : MonoBehaviour, IObserver
{
	[SerializeField]
	private ChatDesktopView _desktopView;
	[SerializeField]
	private GameObject _moderatorParent;
	[SerializeField]
	private UIInput _input;
	[SerializeField]
	private ChatChannelView _theOnlyChannelView;
	[SerializeField]
	private GameObject _notTheOnlyChannelsParent;
	[SerializeField]
	private ChatChannelView _selectedChannelView;
	[SerializeField]
	private UITable _channelsTable;
	[SerializeField]
	private ChatChannelView _channelPrefab;

	private List<ChatChannelView> _shownChannels = new List<ChatChannelView>();
	private List<ChatChanel> channelsViewModel = new List<ChatChanel>();

	[SerializeField]
	private bool _selectedTabFirst = true;


	/// <summary>
	/// OnDisable pops the top entry rather than this instance, so the stack stays correct only
	/// while views are disabled in reverse order of enabling.
	/// </summary>
	private static Stack<ChatView> _chats = new Stack<ChatView>();

	public static ChatView VisibleChat
	{
		get
		{
			return _chats.Peek();
		}
	}

	public static void Show()
	{
		PopUpController.Instance.showPopUp("Chat/ChatPopup");
	}

	public void UpdateData(IObservable data)
	{
		UpdateView();
	}

	void OnEnable()
	{
		_chats.Push(this);

		if (_channelPrefab != null)
		{
			_channelPrefab.gameObject.SetActive(false);
		}

		ChatModel.ChannelObservable.AddObserver(this);
		ChatModel.OnChatChanelSelected += OnSelectedChannelChanged;

		_moderatorParent.SetActive(AppGlobalVariables.ClientRole >= EUserRoles.Moderator);

		// The first rebuild is deferred to the next frame.
		MonoBehaviourInstance.ExecuteAtNextFrame(() => UpdateView());
	}

	void OnDisable()
	{
		_chats.Pop();

		ChatModel.ChannelObservable.RemoveObserver(this);
		ChatModel.OnChatChanelSelected -= OnSelectedChannelChanged;
	}

	void OnSelectedChannelChanged(ChatChanel channel)
	{
		UpdateView();
	}

	void Update()
	{
		// Reacts on release of either Enter key.
		if (!AstroInput.GetKeyUp(KeyCode.Return) && !AstroInput.GetKeyUp(KeyCode.KeypadEnter))
		{
			return;
		}

		if (this != VisibleChat)
		{
			return;
		}

		if (_desktopView != null)
		{
			_desktopView.OnEnterPressed();
		}
	}

	public void OnClosePresseed()
	{
		PopUpController.Instance.closePopup();
	}

	public void OnOpenPresseed()
	{
		if (!AppGlobalVariables.MobileUI)
		{
			// Visible tabs mean the panel is open far enough, so the button closes it; otherwise
			// it opens.
			if (!_desktopView.IsTabsEnabled)
			{
				OpenChat();
			}
			else
			{
				_desktopView.CloseChat();
			}
		}
		else
		{
			Show();
		}
	}

	public void OnSettingsPressed()
	{
		ChatSettingsView.Show();
	}

	public void OnSendPressed()
	{
		if (string.IsNullOrEmpty(_input.text))
		{
			return;
		}

		ChatController.SendMessage(_input.text);

		_input.text = string.Empty;
	}

	public void AddNameFromClipboard()
	{
		// With text "hi" and clipboard "Bob", the input becomes "hi Bob, ".
		_input.text = _input.text + " " + Clipboard.Value + ", ";

		InputActivated = true;
		_input.selected = true;
	}

	public bool InputActivated
	{
		get
		{
			return _input.selected;
		}
		set
		{
			// На конкретной платформе это не имеет смысла.
			if (!AppGlobalVariables.MobileUI && _input != null)
			{
				_input.selected = value;
			}
		}
	}

	public void ClearDoubleCarat()
	{
		// Equal first and last positions mean zero or one caret. Only with two or more are all
		// carets stripped and the input text resynced from the label.
		if (_input.label.text.IndexOf(_input.caratChar) == _input.label.text.LastIndexOf(_input.caratChar))
		{
			return;
		}

		_input.label.text = _input.label.text.Replace(_input.caratChar, string.Empty);
		_input.text = _input.label.text;
	}

	private void UpdateView()
	{
		if (_theOnlyChannelView != null && (ChatModel.AllChanelList.Count == 1))
		{
			_notTheOnlyChannelsParent.SetActive(false);
			_theOnlyChannelView.gameObject.SetActive(true);
			_theOnlyChannelView.Show(ChatModel.SelectedChatChanel);
		}
		else
		{
			if (_input != null)
			{
 				// The length limit is set only on the multi-channel path.
 				_input.maxChars = ConfigChat.MaxMessagePrivateWithoutUnlimChat.Size;
			}
			
			if (_notTheOnlyChannelsParent != null)
			{
				_notTheOnlyChannelsParent.SetActive(true);
			}
			if (_theOnlyChannelView != null)
			{
				_theOnlyChannelView.gameObject.SetActive(false);
			}
			_selectedChannelView.Show(ChatModel.SelectedChatChanel);

			AppUtils.AdjustViewsCount(_shownChannels, _channelsTable.gameObject, _channelPrefab, ChatModel.AllChanelList.Count, true);

			channelsViewModel.Clear();

			foreach (var channel in ChatModel.AllChanelList)
			{
				channelsViewModel.Add(channel);
			}

			// Sorts ascending by priority, then by LastMessageTime, so the selected tab (1) comes
			// first, then private channels (2), then the rest (3). Ties put the smaller time
			// first.
			channelsViewModel.Sort((channel1, channel2) =>
			{
				var p1 = GetPriority(channel1);
				var p2 = GetPriority(channel2);

				if (p1 == p2)
				{
					p1 = channel1.LastMessageTime;
					p2 = channel2.LastMessageTime;
				}

				return p1.CompareTo(p2);
			});

			// Relies on AdjustViewsCount leaving at least as many views as there are channels.
			for ( var i = 0; i < channelsViewModel.Count; i++)
			{
				_shownChannels[i].Show(channelsViewModel[i], channelsViewModel.Count);
			}

			MonoBehaviourInstance.RepositionAfterSmallDelay(_channelsTable);
			AppUtils.StartFixingNGUIAnchors(_channelsTable.transform);
		}
	}

	private long GetPriority(ChatChanel channel)
	{
		// The selected channel gets top rank only when _selectedTabFirst is set; otherwise it
		// ranks by its type.
		if (ChatModel.SelectedChatChanel == channel && _selectedTabFirst)
		{
			return 1;
		}

		if (channel.TypeChat == ChatChanel.Type.Privat)
		{
			return 2;
		}

		return 3;
	}

	public void OpenChat()
	{
		if (!AppGlobalVariables.MobileUI)
		{
			_desktopView.OpenChat();
		}
		else
		{
			Show();
		}

		InputActivated = true;
	}

	public void ScrollToStart()
	{
		_selectedChannelView.ScrollToStart();
	}
}
