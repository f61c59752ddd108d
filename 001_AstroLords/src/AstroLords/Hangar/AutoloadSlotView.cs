using System;
using Astrolords.Hangar;
using AstroLords.ShortInfo;

namespace AstroLords.Hangar
{
	/// <summary>
	/// One autoload weapon slot: current quantity, amounts to be added, shell icon and drag and
	/// drop.
	/// </summary>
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
		/// Added-amount badges start hidden until Show sets them.
		/// </summary>
		private void Awake()
		{
			bool flag = this._quantityToAddAvailableBackground != null;
			if (flag)
			{
				this._quantityToAddAvailableBackground.gameObject.SetActive(false);
			}
			bool flag2 = this._quantityToAddNotAvailable != null;
			if (flag2)
			{
				this._quantityToAddNotAvailable.gameObject.SetActive(false);
			}
			bool flag3 = this._quantityToAddNotAvailableBackground != null;
			if (flag3)
			{
				this._quantityToAddNotAvailableBackground.gameObject.SetActive(false);
			}
		}
		public void Show(EntityType shellType, int quantity, int quantityAvailable, int quantityNotAvailable, int slotIndex, bool invisible, Action<DragDropContainer, int> OnSlotItemDropped)
		{
			bool flag = this._parent != null;
			if (flag)
			{
				// Invisible slots show the locked variant in place of the normal one.
				this._parent.SetActive(!invisible);
			}
			bool flag2 = this._parentLocked != null;
			if (flag2)
			{
				this._parentLocked.SetActive(invisible);
			}
			// An empty slot shows no shell type and no pending additions, whatever was passed in.
			bool flag3 = quantity == 0;
			if (flag3)
			{
				shellType = EntityType.None;
				quantityNotAvailable = 0;
				quantityAvailable = 0;
			}
			this._onSlotItemDropped = OnSlotItemDropped;
			// Negative pending amounts are clamped to zero before display.
			quantityAvailable = UnityEngine.Mathf.Max(0, quantityAvailable);
			quantityNotAvailable = UnityEngine.Mathf.Max(0, quantityNotAvailable);
			this.Quantity = quantity;
			this.ShellType = shellType;
			this.SlotIndex = slotIndex;
			bool flag4 = quantityAvailable + quantityNotAvailable > 0;
			bool flag5 = this._quantity != null;
			if (flag5)
			{
				// The count is hidden only when the slot is empty and nothing is waiting to be
				// added; with additions pending, a zero count still shows.
				bool flag6 = quantity <= 0 && !flag4;
				if (flag6)
				{
					this._quantity.text = string.Empty;
					bool flag7 = this._quantityBackground != null;
					if (flag7)
					{
						this._quantityBackground.gameObject.SetActive(false);
					}
					this._quantity.gameObject.SetActive(false);
				}
				else
				{
					this._quantity.text = quantity.ToString();
					bool flag8 = this._quantityBackground != null;
					if (flag8)
					{
						this._quantityBackground.gameObject.SetActive(true);
					}
					this._quantity.gameObject.SetActive(true);
				}
			}
			bool flag9 = this._quantityToAddAvailable != null;
			if (flag9)
			{
				bool flag10 = quantityAvailable == 0;
				if (flag10)
				{
					this._quantityToAddAvailable.text = string.Empty;
					// When this label exists its background must be assigned too, or this line
					// throws.
					this._quantityToAddAvailableBackground.gameObject.SetActive(false);
					this._quantityToAddAvailable.gameObject.SetActive(false);
				}
				else
				{
					// Format "+0;-0;0" shows 5 as "+5".
					this._quantityToAddAvailable.text = quantityAvailable.ToString("+0;-0;0");
					this._quantityToAddAvailableBackground.gameObject.SetActive(true);
					this._quantityToAddAvailable.gameObject.SetActive(true);
				}
			}
			bool flag11 = this._quantityToAddNotAvailable != null;
			if (flag11)
			{
				bool flag12 = quantityNotAvailable == 0;
				if (flag12)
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
			bool flag13 = this._weaponIcon != null;
			if (flag13)
			{
				bool flag14 = shellType != EntityType.None;
				if (flag14)
				{
					this._weaponIcon.spriteName = AtlasManager.GetShellIcon(shellType);
					this._weaponIcon.gameObject.SetActive(true);
				}
				else
				{
					this._weaponIcon.gameObject.SetActive(false);
				}
			}
			bool flag15 = this._weaponBubble != null;
			if (flag15)
			{
				this._weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(slotIndex);
			}
			// The drop handler is subscribed only once, so repeated Show calls don't fire the
			// callback more than once.
			bool flag16 = this._draggingItem != null && !this._draggingInited;
			if (flag16)
			{
				this._draggingItem.OnDrop += new Action<DragDropContainer>(this.OnDropped);
				this._draggingInited = true;
			}
		}
		private void OnDropped(DragDropContainer target)
		{
			bool flag = this._onSlotItemDropped != null;
			if (flag)
			{
				// Reports the slot index current at drop time, so a slot reused with a new index
				// reports the new one.
				this._onSlotItemDropped(target, this.SlotIndex);
			}
		}
		public void EnableDragging(bool enable)
		{
			bool flag = this._draggingItem != null;
			if (flag)
			{
				this._draggingItem.enabled = enable;
			}
		}
	}
}
