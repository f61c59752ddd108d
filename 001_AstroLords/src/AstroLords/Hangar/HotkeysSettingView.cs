/*
 * Hangar panel for rebinding the shooting hotkeys. The toggle switches between the hotkey panel
 * and the weapon panel. While hotkeys are on, Update binds any pressed key except the two main
 * mouse buttons to the selected slot through ShootingHotkeys, then refreshes every slot view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Hangar
{
    public class HotkeysSettingView : MonoBehaviour
    {
        [SerializeField] private GameObject _hotkeysParent;
        [SerializeField] private GameObject _weaponsParent;
        [SerializeField] private UIToggle _enableHotkeysToggle;
        [SerializeField] private List<HotkeysSettingSlotView> _slots;

        private int _selectedSlot = 0;
        private bool _hotkeysEnabled = false;

        void OnEnable()
        {
            this._enableHotkeysToggle.isChecked = false;
        }

        void OnDisable()
        {
            // Disable hotkeys on hide
            if(this._hotkeysEnabled)
            {
                // Once the toggle is unchecked, this call hides the hotkey panel and clears
                // _hotkeysEnabled, so Update stops listening.
                this._enableHotkeysToggle.isChecked = false;
                this.HotkeysToggleChanged();
            }
        }  
        
        public void HotkeysToggleChanged()
        {
            this._hotkeysParent.SetActive(this._enableHotkeysToggle.isChecked);
            this._weaponsParent.SetActive(!this._enableHotkeysToggle.isChecked);

            this._selectedSlot = 0;
            this._hotkeysEnabled = this._enableHotkeysToggle.isChecked;

            if(this._enableHotkeysToggle.isChecked)
            {
                this.SetSelectedSlot(0);
            }
        }


        public void SetSelectedSlot(int slotInd)
        {
            this._selectedSlot = slotInd;

            // Expects _slots to hold at least 13 views. Each one is re-initialised so that only
            // the chosen slot shows as selected.
            for(int i = 0; i < 13; i++)
            {
                this._slots[i].Init(i == this._selectedSlot, i, this);
            }
        }

        void Update()
        {
            if(!this._hotkeysEnabled)
            {
                return;
            }

            if(AstroInput.anyKeyDown)
            {
                // Scans every KeyCode value in each frame where a key goes down, since anyKeyDown
                // does not say which key it was.
                KeyCode[] keyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
                for(int i = 0; i < keyCodes.Length; i++)
                {
                    // Left and right mouse buttons are skipped, so clicks never become a binding.
                    if(keyCodes[i] == KeyCode.Mouse0 || keyCodes[i] == KeyCode.Mouse1)
                    {
                        continue;
                    }

                    else if (AstroInput.GetKeyDown(keyCodes[i]))
                    {
                        // If several keys go down in one frame, each is bound to the same slot in
                        // turn and the last one scanned stays. The selection does not advance to
                        // the next slot.
                        Battle.ShootingHotkeys.SetHotkeysForSlot(keyCodes[i], this._selectedSlot);
                        // All views refresh because the new key may have been removed from another
                        // slot.
                        for(int j = 0; j < 13; j++)
                        {
                            this._slots[j].UpdateHotkey();
                        }
                    }

                }
            }
        }

    }
}
