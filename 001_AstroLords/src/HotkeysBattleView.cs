/*
 * Labels each battle weapon slot with its shooting hotkey and hides the labels of slots that have
 * no weapon.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Tutorial;
using UnityEngine;
using System;
using AstroLords.Battle;


[ExecuteInEditMode]
public class HotkeysBattleView : MonoBehaviour
{
	[SerializeField]
	private List<UILabel> _slotsKeysView;

	public void Init(Dictionary<int, Battle.Weapons.Weapon> weapons)
	{
		for (int i = 0; i < _slotsKeysView.Count; ++i)
		{
			// The label index doubles as the weapon dictionary key, so label i is shown only when
			// slot i holds a weapon.
			_slotsKeysView[i].gameObject.SetActive(weapons.ContainsKey(i));
			KeyCode hotkeyCode = ShootingHotkeys.GetHotkeysBySlot(i);
			string hotkeyString = hotkeyCode.ToString();
			// Stripping "Alpha" turns Alpha4 into "4"; other keys keep their enum name, and None
			// is blanked below.
			hotkeyString = hotkeyString.Replace("Alpha", string.Empty);

			if (hotkeyCode == KeyCode.None)
				hotkeyString = string.Empty;

			_slotsKeysView[i].text = hotkeyString;
		}
	}
}
