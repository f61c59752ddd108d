/*
 * Shows one slot's shooting hotkey in a hotkey settings list and tracks whether the slot is
 * highlighted. Init stores the slot index and the owning HotkeysSettingView, applies the selection
 * and fills the label. A click only reports this slot's index back to that view through
 * SetSelectedSlot.
 */
using Assets.Scripts.AstroLords.Controllers;
using UnityEngine;
using AstroLords.Battle;

namespace AstroLords.Hangar
{
	public class HotkeysSettingSlotView : MonoBehaviour
	{
		[SerializeField]
		private UISprite _selection;

		[SerializeField]
		private UILabel _hotkey;

		private bool _selected;
		private int _slotInd;
		private HotkeysSettingView _allHotkeys;

		/// <summary>
		/// Setting the flag also shows or hides the selection sprite, so the two never disagree.
		/// </summary>
		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				_selected = value;
				_selection.gameObject.SetActive(value);
			}
		}

		public void Init(bool selected, int slotInd, HotkeysSettingView allHotkeys)
		{
			// The index has to be stored before UpdateHotkey, which looks the key up by it.
			this._slotInd = slotInd;
			this._allHotkeys = allHotkeys;
			this.Selected = selected;
			UpdateHotkey();
		}

		public void UpdateHotkey()
		{
			string displayHotkeyText;
			// Digit keys show as the bare digit, None shows nothing, and any other key shows its
			// enum name; for example Alpha3 shows "3" and KeyCode.Q shows "Q".
			switch (ShootingHotkeys.GetHotkeysBySlot(_slotInd))
			{
				case KeyCode.Alpha0:
					displayHotkeyText = "0";
					break;
				case KeyCode.Alpha1:
					displayHotkeyText = "1";
					break;
				case KeyCode.Alpha2:
					displayHotkeyText = "2";
					break;
				case KeyCode.Alpha3:
					displayHotkeyText = "3";
					break;
				case KeyCode.Alpha4:
					displayHotkeyText = "4";
					break;
				case KeyCode.Alpha5:
					displayHotkeyText = "5";
					break;
				case KeyCode.Alpha6:
					displayHotkeyText = "6";
					break;
				case KeyCode.Alpha7:
					displayHotkeyText = "7";
					break;
				case KeyCode.Alpha8:
					displayHotkeyText = "8";
					break;
				case KeyCode.Alpha9:
					displayHotkeyText = "9";
					break;
				case KeyCode.None:
					displayHotkeyText = string.Empty;
					break;
				default:
					displayHotkeyText = ShootingHotkeys.GetHotkeysBySlot(_slotInd).ToString();
					break;
			}

			_hotkey.text = displayHotkeyText;
		}

		public void OnClick()
		{
			_allHotkeys.SetSelectedSlot(_slotInd);
		}
	}
}
