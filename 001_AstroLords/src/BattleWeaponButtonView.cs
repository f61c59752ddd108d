/*
 * A Unity UI view for one weapon-slot button in battle. Show binds a weapon (or null for an empty
 * slot) and a slot index: it rotates the button, sets the icon and bubble sprites, and names
 * tutorial hooks. While a weapon is bound, Update runs each frame to blink timed alerts, refresh
 * the ammo counter and redraw the cooldown fill from server ticks. Other code triggers alerts
 * through the Show...Alert methods, which only reset a countdown that UpdateAlert drains.
 * ContainsCollider lets input code map a hit collider back to this slot.
 */
using Battle;
using Battle.Weapons;
using UnityEngine;
using System.Collections.Generic;

using AstroLords.Tutorial;

    public class BattleWeaponButtonView : MonoBehaviour
    {
        /// <summary>
        /// Seconds an alert stays visible once triggered; UpdateAlert subtracts Time.deltaTime from
        /// it every frame.
        /// </summary>
        public const float AlertBlinkDuration = 0.1f;

        [SerializeField] private GameObject _weaponExistsParent;
        [SerializeField] private UISprite _weaponIco;
        [SerializeField] private UISprite _weaponBubble;
        [SerializeField] private UISprite _weaponBubble2;
        [SerializeField] private UILabel _weaponsCount;
        [SerializeField] private GameObject _weaponsCountParent;
        [SerializeField] private GameObject _selectionParent;
        [SerializeField] private GameObject _cooldownAlertParent;
        [SerializeField] private GameObject _cooldownParent;
        [SerializeField] private Transform _cooldownScalableParent;
        [SerializeField] private GameObject _otherRestrictions;
        [SerializeField] private GameObject _otherRestrictionsAlert;
        [SerializeField] private GameObject _shotSuccessAlert;
        [SerializeField] private Transform _rotatableParent;
        [SerializeField] private Collider _moveCollider;
        [SerializeField] private List<Collider> _colliders;
        [SerializeField] private TutorialShowableControl _showable;
        [SerializeField] private TutorialShowableControl _blinkerShowable;

        /// <summary>
        /// Cached once in Awake from the same GameObject and exposed read-only below.
        /// </summary>
        private DraggableInterface _draggableInterface;
        private Weapon _weapon;
        private int _slotInd;
        /// <summary>
        /// Remaining visible time of each alert in seconds; zero or below means the alert is
        /// hidden.
        /// </summary>
        private float _cooldownAlertRemainingTime;
        private float _otherRestrictionsAlertRemainingTime;
        private float _shotSuccessAlertRemainingTime;

        public DraggableInterface DraggableInterface { get { return _draggableInterface; } }

		private void Awake()
		{
            _draggableInterface = GetComponent<DraggableInterface>();
		}
        
		/// <summary>
		/// Can be called again to rebind the slot; slotInd drives the rotation, the bubble sprite
		/// and the tutorial names for empty slots.
		/// </summary>
		public void Show(Weapon weapon, int slotInd)
        {
            _slotInd = slotInd;
            _weapon = weapon;

            if (_rotatableParent != null)
            {
                float startAngle = -15f;
                float diffAngle = -30f;
                // Example: slot 0 gives -15 degrees and slot 2 gives -15 + (-30 * 2) = -75
                // degrees.
                float angle = startAngle + diffAngle * slotInd;

                // Slot 12 reuses slot 7's angle, -15 + (-30 * 7) = -225 degrees, instead of -375.
                if( slotInd == 12 )
                {
                    angle = startAngle + diffAngle * 7;
                }

                _rotatableParent.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            }
            
            // An empty slot only hides the weapon content; the bubble sprite and tutorial names
            // below are still set.
            if (_weapon == null)
            { 
                _weaponExistsParent.SetActive(false);                
            }
            else
            {
                _weaponExistsParent.SetActive(true);
                _weaponIco.spriteName = AtlasManager.GetShellIcon(_weapon.Type);

                UpdateSelected();
                UpdateCooldown();
                if(_moveCollider != null)
                {
                    // The move collider is active only for Move weapons, matching the extra check
                    // in ContainsCollider.
                    _moveCollider.gameObject.SetActive(_weapon.Type == EntityType.Move);
                 }
            }

            _weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(slotInd);
            if (_weaponBubble2 != null)
            {
                _weaponBubble2.spriteName = _weaponBubble.spriteName;
            }

            InitTutorialShowables();
        }

        /// <summary>
        /// Names come from the weapon type, or from the slot index when the slot is empty, so empty
        /// slots stay distinguishable.
        /// </summary>
        private void InitTutorialShowables()
        {
            if(_showable != null)
            {
                if (_weapon != null)
                {
                    string typeName = Entity.EntityTypeToName(_weapon.Type);
                    _showable.SetShowableName("WEAPON_SLOT_" + typeName);
                }
                else
                {
                    _showable.SetShowableName("WEAPON_SLOT_NONE_" + _slotInd);
                }
            }

            if(_blinkerShowable != null)
            {
                if (_weapon != null)
                {
                    string typeName = Entity.EntityTypeToName(_weapon.Type);
                    _blinkerShowable.SetShowableName("BLINKER_SLOT_" + typeName);
                }
                else
                {
                    _blinkerShowable.SetShowableName("BLINKER_SLOT_NONE_" + _slotInd);
                }
            }

            EntityType type;
            if(_weapon != null)
            {
                type = _weapon.Type;
            }
            else
            {
                type = EntityType.None;
            }
            
            // Empty slots register under the name for EntityType.None.
            TutorialControl.SetTutorialControlName(Entity.EntityTypeToName(type), transform);
        }
        
        public void OnClick()
        {
            // Clicks are forwarded only on non-mobile builds and only when a GUI instance with
            // weapon slots exists.
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.IsMobile && ShipControllingGUI.InstanceWithWeaponSlots != null)
            {
                ShipControllingGUI.InstanceWithWeaponSlots.OnSlotClick(_slotInd);
            }
        }

        private void Update()
        {
            // Empty slots skip all per-frame work, so their view stays as Show left it.
            if (_weapon == null)
            {
                return;
            }

            UpdateAlerts();
            UpdateCount();
            UpdateCooldown();
        }

        private void UpdateCount()
        {
            // Ammo of -1 hides only the counter, while 0 hides all weapon content until Show runs
            // again.
            if (_weapon.Ammo == -1)
            {
                _weaponsCountParent.SetActive(false);
            }
            else if (_weapon.Ammo == 0)
            {
                _weaponExistsParent.SetActive(false);
            }
            else
            {
                _weaponsCountParent.SetActive(true);
                _weaponsCount.text = _weapon.Ammo.ToString();
            }
        }

        public void ShowNotFinishedCooldownAlert()
        {
            // Each call restarts the countdown at the full duration, so repeated triggers do not
            // stack.
            _cooldownAlertRemainingTime = AlertBlinkDuration;
        }

        public void ShowOtherRestrictionsAlert()
        {
            _otherRestrictionsAlertRemainingTime = AlertBlinkDuration;
        }

        public void ShowShotSuccessAlert()
        {
            _shotSuccessAlertRemainingTime = AlertBlinkDuration;
        }

        private void UpdateAlerts()
        {
            // Without a current ship, timers are not drained, so a triggered alert waits until a
            // ship exists.
            if (BattleInstance.CurrentShip == null)
            {
                return;
            }

            _cooldownAlertRemainingTime = UpdateAlert(_cooldownAlertParent, _cooldownAlertRemainingTime);
            _otherRestrictionsAlertRemainingTime = UpdateAlert(_otherRestrictionsAlert, _otherRestrictionsAlertRemainingTime);
            _shotSuccessAlertRemainingTime = UpdateAlert(_shotSuccessAlert, _shotSuccessAlertRemainingTime);
            // The restriction marker shows if either the special-condition check or the
            // rounds-per-shot check fails.
            _otherRestrictions.SetActive(!BattleInstance.CurrentShip.CanUseWeaponBySpecialConditions(_weapon.SlotIndex)
                || !BattleInstance.CurrentShip.CanUseWeaponByRoundsPerShot(_weapon.SlotIndex));
        }

        /// <summary>
        /// The alert stays visible on the frame its time runs out, even if the decrement takes it
        /// below zero, and is hidden on the next call.
        /// </summary>
        public static float UpdateAlert(GameObject alert, float remainingTime)
        {
            if (remainingTime > 0)
            {
                remainingTime -= Time.deltaTime;
                alert.SetActive(true);
            }
            else
            {
                alert.SetActive(false);
            }

            return remainingTime;
        }

        public void UpdateSelected()
        {
            // Not refreshed by Update, so this must be called whenever the selected slot changes.
            _selectionParent.SetActive(_slotInd == ShipControllingGUI.SelectedSlotIndex);
        }

        private void UpdateCooldown()
        {
            if (_weapon == null || !BattleClient.Awaken)
            {
                return;
            }

            // Ticks left until the cooldown ends: positive while cooling, negative once it has
            // passed.
            long ticksToCooldownEnd = _weapon.CooldownEnd - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
            // Example: with a cooldown of 100 ticks and 25 left, scale is 1 - 0.25 = 0.75; once
            // the end has passed, the value exceeds 1 and is clamped to 1.
            float scale = Mathf.Clamp01(1 - ticksToCooldownEnd / (float)_weapon.Cooldown);
            _cooldownScalableParent.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, scale);

            // Bubbles reappear only after the cooldown end has strictly passed; at exactly 0 ticks
            // left the weapon still counts as not ready.
            _weaponBubble.gameObject.SetActive(ticksToCooldownEnd < 0);
            if (_weaponBubble2 != null)
            {
                _weaponBubble2.gameObject.SetActive(ticksToCooldownEnd < 0);
            }
            
			bool isNotReady = ticksToCooldownEnd >= 0;
            // The cooldown overlay also covers an energy shortage or the absence of a current
            // ship.
            bool isNotActive = BattleInstance.CurrentShip == null || !BattleInstance.CurrentShip.CanUseWeaponByEnergy(_weapon.SlotIndex);
            _cooldownParent.SetActive(isNotReady || isNotActive);
        }

        public bool ContainsCollider(Collider collider)
        {
            // Listed colliders always match; the move collider matches only for Move weapons.
            foreach (Collider col in _colliders)
            {
                if (col == collider)
                {
                    return true;
                }
            }

            if(_weapon != null && _weapon.Type == EntityType.Move)
            {
                if(_moveCollider == collider)
                {
                    return true;
                }
            }

            return false;
        }
    }
