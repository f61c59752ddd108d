/*
 * Renders one chat message as NGUI color-tagged text. It shows an HH:mm timestamp, the author name
 * colored by role, and the body in white with the current player's name highlighted red. It fills
 * whichever separate time, name and text labels or combined label are assigned. A click passes the
 * stored message to ChatManageUI.
 */
using UnityEngine;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

public class ChatMessageView : MonoBehaviour
{
	private const string TimestampColor = "888888";
	private const string OwnNameColor = "FF0000";
	private const string MessageColor = "FFFFFF";
	[SerializeField]
	private UILabel _time;
	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private UILabel _text;
	[SerializeField]
	private UILabel _timeNameText;
	[SerializeField]
	private UIButtonColor _buttonColor;

	private ChatMessage _message;

	public void Show(ChatMessage message)
	{
		_message = message;

		var messageTime = AppGlobalVariables.DateByTimestamp(message.InTime);

		var timeString = "[" + messageTime.ToString("HH:mm") + "] ";
		var nameString = message.Autor.Name + ":  ";
		Color nameColor;

		// Any role other than player gets the admin color.
		switch (message.Autor.AutorsRole)
		{
			case ChatAutor.Role.player:
				nameColor = AppGlobalConstants.PlayerColorInChat;
				break;
			default:
				nameColor = AppGlobalConstants.AdminColorInChat;
				break;

		}

		if (_time != null)
		{
			_time.text = timeString;
		}

		// _name is checked here as well as below.
		if (_buttonColor == null && _name != null)
		{
			_buttonColor = _name.GetComponent<UIButtonColor>();
		}

		if (_name != null)
		{
			_name.color = nameColor;
			if (_buttonColor != null)
			{
				_buttonColor.defaultColor = nameColor;
			}
			_name.text = nameString;
		}

		// With player Bob, "hi Bob" becomes "[FFFFFF]hi [-][FF0000]Bob[-][FFFFFF][-]". Closing
		// white before red and reopening it afterwards keeps the outer closing tag balanced.
		var textString = string.Format("[{1}]{0}[-]", message.TextMessage, MessageColor);
		if (textString.IndexOf(PlayerModel.CurrPlayerName) != -1)
		{
			textString = textString.Replace(PlayerModel.CurrPlayerName, string.Format("[-][{1}]{0}[-][{2}]", PlayerModel.CurrPlayerName, OwnNameColor, MessageColor));
		}

		if (_text != null)
		{
			_text.text = textString;
		}

		if (_timeNameText != null)
		{
			// The timestamp is wrapped in grey, while the label color set below applies to the
			// untagged name.
			_timeNameText.text = string.Format("[{0}]{1}[-] {2} {3}", TimestampColor, timeString, nameString, textString);
			_timeNameText.color = nameColor;
			if (_buttonColor != null)
			{
				_buttonColor.defaultColor = nameColor;
			}
		}
	}

	public void OnClick()
	{
		ChatManageUI.Show(_message, gameObject);
	}
}
