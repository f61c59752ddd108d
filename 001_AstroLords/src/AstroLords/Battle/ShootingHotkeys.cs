/*
 * Holds the key bound to each of 13 shooting slots. Bindings start from fixed defaults and are
 * overridden by per-player PlayerPrefs strings. Init must run before GetHotkeysBySlot.
 * SetHotkeysForSlot keeps a key in at most one slot by clearing the slot it held before, and saves
 * both changes.
 */
using System;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Battle
{
    public static class ShootingHotkeys
    {
        private static KeyCode[] _keyCodes;

        private static string GetPrefsKey(int slotInd)
        {
            // For slot 4 the key is the current player name followed by "_HotKey_Slot_4", so each
            // player keeps separate bindings.
            return PlayerModel.CurrPlayerName + "_HotKey_Slot_" + slotInd.ToString();
        }

        public static void Init()
        {
            _keyCodes = new KeyCode[]{ KeyCode.Alpha1,
                                            KeyCode.Alpha2,
                                            KeyCode.Alpha3,
                                            KeyCode.Q,
                                            KeyCode.W,
                                            KeyCode.E,
                                            KeyCode.A,
                                            KeyCode.S,
                                            KeyCode.D,
                                            KeyCode.Z,
                                            KeyCode.X,
                                            KeyCode.C,
                                            KeyCode.V};
   
            for (int i = 0; i < 13; i++)
            {
                string key = GetPrefsKey(i);
                if (PlayerPrefs.HasKey(key))
                {
                    // Enum.Parse throws ArgumentException if the stored string is not a KeyCode
                    // name.
                    _keyCodes[i] = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(key));
                }
            }
        }

        public static KeyCode GetHotkeysBySlot(int slot)
        {
            // Slots run from 0 to 12, and any other index throws.
            return _keyCodes[slot];
        }

        public static bool SetHotkeysForSlot(KeyCode key, int slot)
        {
            // Unset previous assigment
            int prevSlot = -1;
            for (int i = 0; i < 13; i++)
            {
                if (_keyCodes[i] == key)
                {
                    prevSlot = i;
                    break;
                }
            }

            // Example: Q sits in slot 3 and is set for slot 0, so slot 3 becomes None and slot 0
            // becomes Q. If the key already sits in the target slot, it is cleared and then set
            // again, leaving it unchanged.
            if(prevSlot != -1)
            {
                _keyCodes[prevSlot] = KeyCode.None;
                PlayerPrefs.SetString(GetPrefsKey(prevSlot), KeyCode.None.ToString());
            }

            _keyCodes[slot] = key;
            PlayerPrefs.SetString(GetPrefsKey(slot), key.ToString());

            return true;
        }
    }
}
