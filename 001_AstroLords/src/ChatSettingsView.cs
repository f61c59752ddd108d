/*
 * A popup for chat settings. Clicks toggle the mute flags for the channel, join messages, system
 * messages and other-language messages through ChatController. Each flag's state is shown by
 * activating a "not muted" indicator object. Indicators refresh on enable and on each
 * SettingsController change while enabled, and the channel toggle also refreshes them directly.
 * The popup also builds, once per instance, one flag sprite for each configured chat language
 * except the client's own, and hides the group when none remain.
 */
using System.Collections.Generic;

using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public class ChatSettingsView : MonoBehaviour
{
	[SerializeField]
	private GameObject _notMuteChanel;

	[SerializeField]
	private GameObject _notMuteJoinMessages;

	[SerializeField]
	private GameObject _notMuteSystemMessages;

	[SerializeField]
	private GameObject _notMuteOtherLanguages;

	[SerializeField]
	private UITable _shownLangsTable;

	[SerializeField]
	private UISprite _shownLangsPrefab;

	[SerializeField]
	private GameObject _shownLangsParent;

	private List<UISprite> _shownLangs;

	public static void Show()
	{
		PopUpController.Instance.showPopUp("Chat/ChatSettings").GetComponent<ChatSettingsView>();
	}

	void OnEnable()
	{
		// Refreshes the indicators before subscribing; the setting argument is not used by
		// UpdateSettings.
		UpdateSettings(SettingsController.SettingsEnum.None);
		SettingsController.OnSettingChanged += UpdateSettings;

		InitShownLangs();
	}

	void OnDisable()
	{
		// Unsubscribes so the static event stops calling a disabled view.
		SettingsController.OnSettingChanged -= UpdateSettings;
	}

	public void OnMuteToggleClick()
	{
		ChatController.SetChatMessagesMuted(!ChatModel.IsChatMuted);

		// Channel mute is read from ChatModel rather than SettingsController, so it is refreshed
		// here explicitly.
		UpdateSettings(SettingsController.SettingsEnum.None);
	}

	public void OnMuteJoinMessagesToggleClick()
	{
		ChatController.SetJoinMessagesMuted(!ChatModel.IsJoinMessagesMuted);
	}

	public void OnMuteSystemMessagesToggleClick()
	{
		ChatController.SetSystemMessagesMuted(!ChatModel.IsSystemMessagesMuted);
	}

	public void OnMuteOtherLanguagesToggleClick()
	{
		ChatController.SetOtherLangsMuted(!ChatModel.IsOtherLangsMessagesMuted);
	}

	private void UpdateSettings(SettingsController.SettingsEnum setting)
	{
		_notMuteChanel.SetActive(!ChatModel.IsChatMuted);

		_notMuteJoinMessages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted));

		_notMuteSystemMessages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted));

		_notMuteOtherLanguages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted));
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	private void InitShownLangs()
	{
		if (_shownLangsPrefab == null)
		{
			return;
		}

		// The sprites are built only on the first enable; later enables keep them.
		if (_shownLangs != null)
		{
			return;
		}

		_shownLangsPrefab.gameObject.SetActive(false);

		_shownLangs = new List<UISprite>();

		// One sprite per configured language other than the client language, which is skipped.
		var shownCount = 0;
		foreach (var lang in ConfigGeneralVisualization.Instance.ChatShownLanguages)
		{
			if (lang != AppGlobalVariables.ClientLanguage)
			{
				shownCount++;
			}
		}
		// The loop below fills _shownLangs by index from 0 to shownCount - 1, so it relies on this
		// call leaving exactly that many sprites.
		AppUtils.AdjustViewsCount(_shownLangs, _shownLangsTable.gameObject, _shownLangsPrefab, shownCount, false);

		var index = 0;

		foreach (var lang in ConfigGeneralVisualization.Instance.ChatShownLanguages)
		{
			if (lang == AppGlobalVariables.ClientLanguage)
			{
				continue;
			}
			_shownLangs[index].spriteName = AtlasManager.LanguageSprite(lang);
			index++;
		}
		
		_shownLangsTable.repositionNow = true;

		// For example, configured languages en, de and fr with client language en give two
		// sprites. If en is the only configured language, index stays 0 and the group is hidden.
		_shownLangsParent.SetActive(index > 0);
	}
}
