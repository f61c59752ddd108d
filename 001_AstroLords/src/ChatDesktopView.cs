/*
 * Drives the desktop chat panel through three modes: closed, a one-line fast input, and fully
 * opened. Every frame it compares the draggable panel's local y with two thresholds to decide
 * whether the input and the tabs are visible. It re-lays out the parts only when that set changes
 * and switches between Closed and Opened to follow it. It also clamps the panel between the opened
 * position and the top position. Enter and thumb presses change the mode, guarded by one shared
 * cooldown that Update counts down. Init supplies the top position and the optional fast-input
 * anchor.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

[ExecuteInEditMode]
public class ChatDesktopView : MonoBehaviour
{
	private enum VisualMode
	{
		Closed, OpenFastInput, Opened
	}

	/// <summary>
	/// Seconds after a mode change during which further Enter or thumb presses are ignored, through
	/// _delay.
	/// </summary>
	private const float ControllingDelay = 0.3f;

	[SerializeField]
	private UIAnchor _backAnchor;
	[SerializeField]
	private UIStretch _backStretch;

	private UIAnchor _overridenFastInputAnchor;
	private float _topDraggablePos;

	private VisualMode _mode;

	[SerializeField]
	private GameObject _enabledOnClosedChat;
	[SerializeField]
	private float _inputEnablingThreshhold;
	[SerializeField]
	private float _tabsEnablingThreshhold;
	[SerializeField]
	private Transform _draggableParent;
	[SerializeField]
	private Transform _inputParent;
	[SerializeField]
	private Transform _tabsParent;
	[SerializeField]
	private Transform _messagesParent;
	[SerializeField]
	private UITable _partsParent;
	[SerializeField]
	private ChatView _view;
	[SerializeField]
	private Transform _openedDraggingPos;
	[SerializeField]
	private UIDragObject _dragger;
	[SerializeField]
	private GameObject _draggerParent;
	[SerializeField]
	private UIDraggablePanel _selectedChatChannelDraggable;


	private void Awake()
	{
		_dragger.OnDragging += OnDragging;		
	}

	public void Init(UISprite stretchBack, UIAnchor overridenFastInputAnchor, float topDraggablePos)
	{
		if (stretchBack != null)
		{
			_backAnchor.widgetContainer = stretchBack;
			_backStretch.widgetContainer = stretchBack;

			_backAnchor.enabled = true;
			_backStretch.enabled = true;
		}

		_topDraggablePos = topDraggablePos;

		_overridenFastInputAnchor = overridenFastInputAnchor;		

		InitEnablingParts();
	}

	private void SetMode(VisualMode mode)
	{
		_mode = mode;
		// The drag handle is hidden only in fast input, so that mode can't be dragged.
		_draggerParent.SetActive(_mode != VisualMode.OpenFastInput);
		if (_enabledOnClosedChat != null)
		{
			_enabledOnClosedChat.SetActive(_mode == VisualMode.Closed);
		}
	}

	private void Update()
	{
		UpdateEnablingParts();
		UpdateDragging();
		// _delay keeps decreasing below zero; only its being above zero matters.
		_delay -= Time.deltaTime;
	}

	public bool IsTabsEnabled
	{
		get { return _tabsEnabled; }
	}

	#region Enabling

	private bool _inputEnabled;
	private bool _tabsEnabled;
	private bool _messagesEnabled;

	private void InitEnablingParts()
	{
		_inputEnabled = false;
		_tabsEnabled = false;
		_messagesEnabled = false;
	}

	private void UpdateEnablingParts()
	{
		bool inputEnabled;
		bool tabsEnabled;
		bool messagesEnabled;

		if (_mode == VisualMode.OpenFastInput)
		{
			inputEnabled = true;
			tabsEnabled = false;
			messagesEnabled = false;
		}
		else
		{
			// Lower y means the panel is pulled further open, since the opened position is the
			// clamp's minimum and the top position its maximum. For example, with thresholds of
			// -100 for input and -200 for tabs, y = -150 shows the input but not the tabs.
			inputEnabled = _draggableParent.localPosition.y < _inputEnablingThreshhold;
			tabsEnabled = _draggableParent.localPosition.y < _tabsEnablingThreshhold;
			messagesEnabled = true;
		}

		// Visibility and layout are touched only when a flag changes, not every frame.
		if (inputEnabled != _inputEnabled || tabsEnabled != _tabsEnabled || messagesEnabled != _messagesEnabled)
		{
			_inputEnabled = inputEnabled;
			_tabsEnabled = tabsEnabled;
			_messagesEnabled = messagesEnabled;

			_inputParent.gameObject.SetActive(_inputEnabled);
			_tabsParent.gameObject.SetActive(_tabsEnabled);
			_messagesParent.gameObject.SetActive(_messagesEnabled);

			_partsParent.RepositionNow();
			_partsParent.repositionNow = true;
		}

		// The mode follows the drag: Opened falls back to Closed when the input hides, and Closed
		// becomes Opened when it shows. Fast input is left alone.
		if (_mode == VisualMode.Opened && !inputEnabled)
		{
			SetMode(VisualMode.Closed);
		}
		if (_mode == VisualMode.Closed && inputEnabled)
		{
			SetMode(VisualMode.Opened);
		}
	}

	#endregion

	public void OnEnterPressed()
	{
		// While popups are open, Enter is ignored unless this chat is the visible one and the
		// topmost popup holds a BattleLobbyView.
		if (PopUpController.Instance.CountOpenedPopUps > 0)
		{
			//battle registration screen does not allow input focus.
			if (!(ChatView.VisibleChat == _view && PopUpController.Instance.getLastActivePopUp().GetComponent<BattleLobbyView>() != null))
			{
				return;
			}
		}

		if (_delay > 0)
		{
			return;
		}

		_delay = ControllingDelay;

		// From Closed, Enter opens fast input. From fast input, it sends and closes. From Opened,
		// it only sends.
		switch (_mode)
		{
			case VisualMode.Closed:
				OpenFastInput();
				break;
			case VisualMode.OpenFastInput:
				_view.OnSendPressed();
				CloseChat();
				break;
			case VisualMode.Opened:
				_view.OnSendPressed();
				break;
		}
	}

	public void OnThumbPressed()
	{
		// The thumb action runs 0.1 s later and shares the same cooldown as Enter.
		MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () =>
		{
			if (_delay > 0)
			{
				return;
			}

			_delay = ControllingDelay;

			switch (_mode)
			{
				case VisualMode.Closed:
					OpenChat();
					break;
				case VisualMode.OpenFastInput:
				case VisualMode.Opened:
					CloseChat();
					break;
			}
		});
	}

	public void OpenChat()
	{
		SetMode(VisualMode.Opened);

		GameObjectUtils.setLocalYPosition(_draggableParent.gameObject, _openedDraggingPos.localPosition.y);

		ClearCurrentTouch();
	}

	private float _delay;

	public void CloseChat()
	{
		SetMode(VisualMode.Closed);

		GameObjectUtils.setLocalYPosition(_draggableParent.gameObject, _topDraggablePos);

		ClearCurrentTouch();

		_view.ScrollToStart();
	}

	private void ClearCurrentTouch()
	{
		// Чтобы убрать двойную каретку в полях ввода.
		if (_view != null)
		{
			_view.ClearDoubleCarat();
		}

		// Чтобы не кликались кнопки, расположенные под чатом.
		if (UICamera.currentTouch != null)
		{
			UICamera.currentTouch.pressed = null;
		}
	}

	public void OpenFastInput()
	{
		SetMode(VisualMode.OpenFastInput);

		float position;

		if (_overridenFastInputAnchor != null)
		{
			// The anchor's world position is converted into the space of the panel's parent, so it
			// can be applied as a local y.
			position = _draggableParent.parent.InverseTransformPoint(_overridenFastInputAnchor.transform.position).y;
		}
		else
		{
			position = _topDraggablePos;
		}
		
		GameObjectUtils.setLocalYPosition(_draggableParent.gameObject, position);

		ClearCurrentTouch();

		// Input focus is granted 0.2 s after the move rather than at once.
		MonoBehaviourInstance.ExecuteAfterDelay(0.2f, () =>
		{
			if (_view != null)
			{
				_view.InputActivated = true;
			}
		});
	}

	private void UpdateDragging()
	{
		switch (_mode)
		{
			// Fast input is not clamped, so an anchor position outside the drag range stays in
			// place.
			case VisualMode.OpenFastInput:

				break;
			case VisualMode.Closed:
			case VisualMode.Opened:
				if ((_draggableParent.localPosition.y > _topDraggablePos) || (_draggableParent.localPosition.y < _openedDraggingPos.localPosition.y))
				{
					GameObjectUtils.setLocalYPosition(_draggableParent.gameObject,
						Mathf.Clamp(_draggableParent.localPosition.y,
						_openedDraggingPos.localPosition.y,
						_topDraggablePos));
				}
				break;
		}
	}

	private void OnDragging()
	{		
		_partsParent.repositionNow = true;
		_view.ScrollToStart();
	}
}
