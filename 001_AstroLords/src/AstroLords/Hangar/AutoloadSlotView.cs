/*
 * Draws one hangar weapon slot: the shell icon, the loaded count, and two "+N" badges for
 * additions that can and cannot be made. Show must be called to fill the slot; it stores the
 * slot's type, count and index in the properties. It then switches each label and background on or
 * off and hooks the drag item's drop event. A drop is forwarded to the callback from the latest
 * Show together with the current SlotIndex. EnableDragging turns the drag component on or off
 * without touching the slot's contents.
 */
using System;
using Astrolords.Hangar;
using AstroLords.ShortInfo;

namespace AstroLords.Hangar
{
	public class AutoloadSlotView : UnityEngine.MonoBehaviour
	{
		public int SlotIndex
		{
			get;
			private set;
		}
		public int Quantity
		{
			get;
			private set;
		}
		public EntityType ShellType
		{
			get;
			private set;
		}
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _parent;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _parentLocked;
		[UnityEngine.SerializeField]
		private UnityEngine.Collider _parentCollider;
		[UnityEngine.SerializeField]
		private UILabel _quantity;
		[UnityEngine.SerializeField]
		private UISprite _quantityBackground;
		[UnityEngine.SerializeField]
		private UILabel _quantityToAddAvailable;
		[UnityEngine.SerializeField]
		private UISprite _quantityToAddAvailableBackground;
		[UnityEngine.SerializeField]
		private UILabel _quantityToAddNotAvailable;
		[UnityEngine.SerializeField]
		private UISprite _quantityToAddNotAvailableBackground;
		[UnityEngine.SerializeField]
		private UISprite _weaponIcon;
		[UnityEngine.SerializeField]
		private UISprite _weaponBubble;
		[UnityEngine.SerializeField]
		private DragDropItem _draggingItem;
		private Action<DragDropContainer, int> _onSlotItemDropped;
		private bool _draggingInited;
		/// <summary>
		/// Hides the pending-addition badges before the first Show; the available-count label
		/// itself is left for Show to set.
		/// </summary>
		private void Awake()
		{
			if (this._quantityToAddAvailableBackground != null)
			{
				this._quantityToAddAvailableBackground.gameObject.SetActive(false);
			}
			if (this._quantityToAddNotAvailable != null)
			{
				this._quantityToAddNotAvailable.gameObject.SetActive(false);
			}
			if (this._quantityToAddNotAvailableBackground != null)
			{
				this._quantityToAddNotAvailableBackground.gameObject.SetActive(false);
			}
		}
		public void Show(EntityType shellType, int quantity, int quantityAvailable, int quantityNotAvailable, int slotIndex, bool invisible, Action<DragDropContainer, int> OnSlotItemDropped)
		{
			if (this._parent != null)
			{
				// A locked (invisible) slot swaps the normal view for the locked one.
				this._parent.SetActive(!invisible);
			}
			if (this._parentLocked != null)
			{
				this._parentLocked.SetActive(invisible);
			}
			// A slot with quantity 0 is treated as empty: no shell and no pending additions, so
			// the icon and both badges are hidden below.
			if (quantity == 0)
			{
				shellType = EntityType.None;
				quantityNotAvailable = 0;
				quantityAvailable = 0;
			}
			this._onSlotItemDropped = OnSlotItemDropped;
			// Negative pending counts are clamped, so -3 behaves like 0 and shows no badge.
			quantityAvailable = UnityEngine.Mathf.Max(0, quantityAvailable);
			quantityNotAvailable = UnityEngine.Mathf.Max(0, quantityNotAvailable);
			this.Quantity = quantity;
			this.ShellType = shellType;
			this.SlotIndex = slotIndex;
			bool hasPendingAdditions = quantityAvailable + quantityNotAvailable > 0;
			if (this._quantity != null)
			{
				// The count hides only when the slot is non-positive and nothing is pending;
				// quantity 0 always lands here, while quantity 5 shows "5".
				if (quantity <= 0 && !hasPendingAdditions)
				{
					this._quantity.text = string.Empty;
					if (this._quantityBackground != null)
					{
						this._quantityBackground.gameObject.SetActive(false);
					}
					this._quantity.gameObject.SetActive(false);
				}
				else
				{
					this._quantity.text = quantity.ToString();
					if (this._quantityBackground != null)
					{
						this._quantityBackground.gameObject.SetActive(true);
					}
					this._quantity.gameObject.SetActive(true);
				}
			}
			if (this._quantityToAddAvailable != null)
			{
				if (quantityAvailable == 0)
				{
					this._quantityToAddAvailable.text = string.Empty;
					this._quantityToAddAvailableBackground.gameObject.SetActive(false);
					this._quantityToAddAvailable.gameObject.SetActive(false);
				}
				else
				{
					// The "+0;-0;0" format puts a plus sign on positive numbers, so 3 is shown as
					// "+3"; after clamping, only positive values reach this line.
					this._quantityToAddAvailable.text = quantityAvailable.ToString("+0;-0;0");
					this._quantityToAddAvailableBackground.gameObject.SetActive(true);
					this._quantityToAddAvailable.gameObject.SetActive(true);
				}
			}
			if (this._quantityToAddNotAvailable != null)
			{
				if (quantityNotAvailable == 0)
				{
					this._quantityToAddNotAvailable.text = string.Empty;
					this._quantityToAddNotAvailableBackground.gameObject.SetActive(false);
					this._quantityToAddNotAvailable.gameObject.SetActive(false);
				}
				else
				{
					this._quantityToAddNotAvailable.text = quantityNotAvailable.ToString("+0;-0;0");
					this._quantityToAddNotAvailableBackground.gameObject.SetActive(true);
					this._quantityToAddNotAvailable.gameObject.SetActive(true);
				}
			}
			if (this._weaponIcon != null)
			{
				if (shellType != EntityType.None)
				{
					this._weaponIcon.spriteName = AtlasManager.GetShellIcon(shellType);
					this._weaponIcon.gameObject.SetActive(true);
				}
				else
				{
					this._weaponIcon.gameObject.SetActive(false);
				}
			}
			if (this._weaponBubble != null)
			{
				// The bubble depends on the slot index alone, so it is set even for an empty or
				// locked slot.
				this._weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(slotIndex);
			}
			// The flag keeps the drop handler from being added again on every Show; without it, a
			// single drop would call the callback once per Show.
			if (this._draggingItem != null && !this._draggingInited)
			{
				this._draggingItem.OnDrop += new Action<DragDropContainer>(this.OnDropped);
				this._draggingInited = true;
			}
		}
		private void OnDropped(DragDropContainer target)
		{
			if (this._onSlotItemDropped != null)
			{
				// Uses SlotIndex as it is now, so a slot re-shown with a new index reports the new
				// one.
				this._onSlotItemDropped(target, this.SlotIndex);
			}
		}
		public void EnableDragging(bool enable)
		{
			if (this._draggingItem != null)
			{
				this._draggingItem.enabled = enable;
			}
		}
	}
}
