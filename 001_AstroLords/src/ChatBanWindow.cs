/*
 * Runs a ban dialog for a chat user. When a ChatUser arrives, it fills a duration popup with the
 * localized names of the lock entries and a cause popup with the localized causes, then hooks up
 * the close and confirm buttons. On confirm, the selected duration's position is mapped back to a
 * lock key and the cause text back to its config key. The lock request is then sent for the stored
 * user name. A failed reply shows the server error, and the dialog closes right after sending.
 */
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.UI.SocialMediaWindows;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class ChatBanWindow : BaseDataTypeObserverBehaviour<ChatUser>
{
	[SerializeField]
	private UIEventListener _closeBan;
	[SerializeField]
	private UIEventListener _okBan;
	[SerializeField]
	private UIPopupList _causeList;
	[SerializeField]
	private UIPopupList _durationList;

	private List<string> itemList;
	/// <summary>
	/// Maps each config cause key to its localized text, so the selected display text can be turned
	/// back into its key.
	/// </summary>
	private Dictionary<string, string> _causeArray;
	private string nameUser;
	protected override void DataHasChanged(string key, ChatUser data)
	{
		nameUser = data.Name;
		itemList  =new List<string>();
		foreach (var e in ConfigChat.LockChatDictionary)
		{
			itemList.Add(AstroLordsLocalization.getValue(e.Key));
		}
		_durationList.items.Clear();
		_durationList.items = itemList;
		// Selection starts at the first entry, so at least one lock entry is expected.
		_durationList.selection = itemList[0];
		
		_causeArray = new Dictionary<string, string>();
		foreach (var e in ConfigChat.CauseList)
		{
			_causeArray.Add(e, AstroLordsLocalization.getValue(e));
		}
		_causeList.items.Clear();
		_causeList.items = _causeArray.Values.ToList();
		_causeList.selection = _causeArray.Values.ToList().First();

		// Handlers are re-attached on each data change; removing them first keeps a single one of each.
		_closeBan.onClick -= CloseClick;
		_closeBan.onClick += CloseClick;
		_okBan.onClick -= SendBan;
		_okBan.onClick += SendBan;
	}

	private void CloseClick(GameObject go)
	{
		PopUpController.Instance.closePopup();
	}

	private void SendBan(GameObject go)
	{
		// The popup items were built in the same enumeration order as LockChatDictionary, so the
		// position of the selected text is also its position in the dictionary. A selection that
		// isn't found gives -1, no key matches, and nothing is sent.
		var index = _durationList.items.IndexOf(_durationList.selection);
		var keyLock = GetKeyForIndex(index);
		if(keyLock != null)
		NetworkCommandsProcessor.Instance.SendLockChat(nameUser,ConfigChat.LockChatDictionary[keyLock].Name , _causeArray.FirstOrDefault(x => x.Value == _causeList.selection).Key, OnSendBanResponce);
		CloseClick(null);
	}

	/// <summary>
	/// Walks the dictionary to the given position, so index 2 returns the third key. A negative or
	/// too large index returns null.
	/// </summary>
	private string GetKeyForIndex(int index)
	{
		var counter = 0;
		
		foreach (var e in ConfigChat.LockChatDictionary)
		{
			if (index == counter)
			{
				return e.Key;
			}
			counter++;
		}
		return null;
	}

	private void OnSendBanResponce(CommandData responseData, CommandData requestData)
	{
		if (!responseData.GetBool("success"))
		{
			PopUpController.Instance.showAlertWithServerErrorMessage(responseData.GetString("error"));
			return;
		}
		CloseClick(null);
	}
}
