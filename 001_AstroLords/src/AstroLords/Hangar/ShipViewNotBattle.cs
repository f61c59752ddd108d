/*
 * Drives a Unity popup that shows one captain's ship outside battle: its icon and title, minibot
 * totals split into in-limit and over-limit bars, the 13 shell slots with reload counts, and the
 * auto-equip, presets and unload controls. SetObservedCaptain has to run first; Show does this
 * right after spawning the popup. It subscribes this view to the captain and to the captain's own
 * base, redraws, and stores the drop and click callbacks. Observer notifications only set a dirty
 * flag, and Update redraws at most once per frame while stepping the animated minibot total. Drags
 * and clicks from the slot views and the minibot draggable go through SlotItemDropped and
 * OnWeaponSlotClicked to the stored callbacks, or to info popups when no click callback was given.
 */
using System.Linq;
using AstroLords.Domain;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using static AstroLords.Domain.ShipsConfig;
using AstroLords.Shop;
using UnityEngine;
using System;
using AstroLords.Base;
using AstroLords.Generals;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI;

namespace AstroLords.Hangar
{
	public class ShipViewNotBattle :  MonoBehaviour,IObserver
	{
		private const float ChangeSpeed = 2.0f;
		private LordInfo _observedLord;
		private IReadonlyBaseModel _observedBase;
		/// <summary>
		/// Set when a different captain is bound and cleared on the next UpdateIndissolables call.
		/// Until then it is passed to SetTargetValue along with the new minibot target.
		/// </summary>
		private bool _observedLordChangedCurrLoop = false;
		/// <summary>
		/// Dirty flag set by UpdateData and consumed in Update, so several notifications in one
		/// frame cause a single redraw.
		/// </summary>
		private bool _somethingChanged = false;

		/// <summary>
		/// Minibot total as currently displayed. ShowMainShipInfo sets the ship's real count as its
		/// target, and UpdateIndissolables steps it toward that target frame by frame.
		/// </summary>
		private IndissolubleNumber _shownTotalMinibotsInShip = new IndissolubleNumber(2, 0);

		/// <summary>
		/// While the shown total is animating, UpdateIndissolables picks which of these four
		/// indicators is active from the direction of the change and the minibot limit.
		/// </summary>
		[SerializeField] private GameObject _minibotsIncrementingReserve;
		[SerializeField] private GameObject _minibotsDecrementingReserve;
		[SerializeField] private GameObject _minibotsIncrementingInShip;
		[SerializeField] private GameObject _minibotsDecrementingInShip;
		/// <summary>
		/// Full Y scale of the over-limit bar, read in Awake and multiplied by the over-limit
		/// progress on each redraw.
		/// </summary>
		private float _minibotsProgressbarHeight;

		[SerializeField] private UISprite _equipBlackout;
		[SerializeField] private UISprite _repairBlackout;
		[SerializeField] private WaitingArrowWithBlackout _equipWaiting;
		[SerializeField] private WaitingArrowWithBlackout _repairWaiting;
		[SerializeField] private AutoEquipShellsButtonView _autoequipShells;
		[SerializeField] private AutoEquipMinibotsButtonView _autoequipMinibots;
	    [SerializeField] private GameObject _notRepairedParent;

		[SerializeField] private UISprite _shipIcon;
		[SerializeField] private UISprite _shipIconBig;
		[SerializeField] private UILabel _shipTitle;
		[SerializeField] private UILabel _minibotFullLabel;
		[SerializeField] private UILabel _minibotsUnderLimit;
		[SerializeField] private UISlider _minibotsUnderLimitProgressbar;
		[SerializeField] private UILabel _minibotsOverLimit;
		[SerializeField] private UILabel _minibotsOverLimitPrecent;
		[SerializeField] private AutoloadSlotView _minibotsToAddView;
		[SerializeField] private UISprite _minibotsProgressbar;
		[SerializeField] private UISlider _minibotsOverLimitProgressbar;
		[SerializeField] private UILabel _shellsCountAndLimit;
		[SerializeField] private UISlider _shellsProgressabar;
		[SerializeField] private EnableForCurrPlayer _currOrOtherPlayer;
		[SerializeField] private GameObject _shipIsPremiumParent;
		[SerializeField] private GameObject _shipIsCommonParent;
		[SerializeField] private GameObject _hotKeysObj;

		[SerializeField] private StorageSlotView _minibotsDraggablePrefab;
		private StorageSlotView _minibotsDraggable;
		[SerializeField] private GameObject _minibotsDraggableParent;
		[SerializeField] private PresetsView _presetsView;
		[SerializeField] private GameObject _equipButtonsParent;
		[SerializeField] private UIToggle _presetsOrEquip;
		[SerializeField] private GameObject _equipButtonsDisabledParent;
		/// <summary>
		/// True only while InitEquipOrPresetsToggle sets the toggle from code, so
		/// OnPresetsEquipToggleChanged does not save that change as a user choice.
		/// </summary>
		private bool _programmaticalChangesEnabled = false;

		/// <summary>
		/// Filled lazily up to 13 entries by ShowWeaponShipInfo. The list position equals the slot
		/// index, and EnableDragging relies on that.
		/// </summary>
		[SerializeField] private List<AutoloadSlotView> _slotViews;
		[SerializeField] private List<GameObject> _slotViewParents;
		[SerializeField] private AutoloadSlotView _slotViewPrefab;
		[SerializeField] private List<GameObject> _slot13Parents;

		/// <summary>
		/// Drop handler that is currently active; null means dragging is off (see DraggingEnabled).
		/// </summary>
		private Action<DragDropContainer, int> _onSlotItemDropped;
		/// <summary>
		/// Drop handler as given to SetObservedCaptain. UpdateView re-applies it on each redraw, or
		/// withholds it when the captain may not equip.
		/// </summary>
		private Action<DragDropContainer, int> _requestedSlotItemDropped;
		/// <summary>
		/// When set, slot clicks are forwarded here instead of opening info popups.
		/// </summary>
		private Action<int> _onShipShellsItemClicked;
		[SerializeField] private bool _shipIconPixelPerfect = true;
        [SerializeField] private GameObject _unloadAllShellsParent;
        [SerializeField] private WaitingArrowWithBlackout _unloadAllShellsWaiting;

        public ShipViewNotBattle()
        {
        }

		public void SetObservedCaptain(LordInfo shownLord)
		{
			SetObservedCaptain(shownLord, null, null);
		}

		/// <summary>
		/// Subscriptions are swapped only when the captain actually changes, and the old captain is
		/// unsubscribed first. If there was no previous captain, the auto-equip buttons are
		/// destroyed instead. EnableDragging runs after UpdateView, so the callbacks given here are
		/// the ones stored when this returns.
		/// </summary>
		public void SetObservedCaptain(LordInfo shownLord, Action<DragDropContainer, int> onDragItemDrop, Action<int> onShipShellsItemClicked)
		{
			if (_observedLord != shownLord)
			{
				if (_observedLord != null)
				{
					_observedLord.RemoveObserver(this);
				}
				else
				{
					DestroyAutoEquipButtons();
				}

				_observedLord = shownLord;
				_observedLordChangedCurrLoop = true;

				if (_observedLord != null)
					_observedLord.AddObserver(this);
			}

			// The base subscription is rebuilt on every call, even for the same captain. It stays
			// null when the captain is null or has no base.
			if (_observedBase != null)
				_observedBase.RemoveObserver(this);
			_observedBase = null;
			if (LordsBaseModel != null)
			{
				LordsBaseModel.AddObserver(this);
				_observedBase = LordsBaseModel;
			}



			if (_observedLord != null)
			{
				_requestedSlotItemDropped = onDragItemDrop;
				UpdateView();
				InitAutoEquipButtons(shownLord.Id);
				EnableDragging(onDragItemDrop, onShipShellsItemClicked);
			}
		}

		public void Hide()
		{
			PopUpController.Instance.closePopup();
		}

		/// <summary>
		/// Null without a captain; otherwise the observed captain's OwnBase.
		/// </summary>
		private IReadonlyBaseModel LordsBaseModel
		{
			get
			{
				if (_observedLord == null)
					return null;
				else
					return _observedLord.OwnBase;
			}
		}

		/// <summary>
		/// Drops the subscriptions but keeps the references, so OnEnable can restore them.
		/// </summary>
		private void OnDisable()
		{
			if (_observedLord != null)
				_observedLord.RemoveObserver(this);
			if (_observedBase != null)
				_observedBase.RemoveObserver(this);
		}

		/// <summary>
		/// Re-subscribes and redraws right away, so changes made while the view was disabled show
		/// up. UpdateView does nothing without a captain.
		/// </summary>
		private void OnEnable()
		{
			if (_observedLord != null)
				_observedLord.AddObserver(this);
			if (_observedBase != null)
				_observedBase.AddObserver(this);

			UpdateView();
		}

		/// <summary>
		/// Plays the ship-switch animation on the big icon with a fixed ship type.
		/// </summary>
		private void Test()
		{
			ChangeShip(_shipIconBig, ShipType.SCOUT);
		}

		public void OnClosePressed()
		{
			Hide();
		}

		/// <summary>
		/// Observer callback from either the captain or the base. It only marks the view dirty, and
		/// the redraw happens in the next Update.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			UpdateViewDelayed();
		}

		private void UpdateViewDelayed()
		{
			_somethingChanged = true;
		}

		/// <summary>
		/// Drags are withheld while equipping is not allowed. For example, with a drop handler
		/// stored but EquippingAllowed false, the slots are redrawn with a null drop handler and
		/// none of them becomes draggable.
		/// </summary>
		private void UpdateView()
		{
			Action<DragDropContainer, int> onDragItemDrop = _requestedSlotItemDropped;
			if (_observedLord == null || !_observedLord.EquippingAllowed)
				onDragItemDrop = null;
			if (_observedLord != null)
				ShowAllShipInfo(_observedLord.ship, onDragItemDrop, _onShipShellsItemClicked);
		}

		/// <summary>
		/// Skips all work until both a captain and a current player exist, because ShowMainShipInfo
		/// reads PlayerModel.CurrPlayer.
		/// </summary>
		private void Update()
		{
			if (_observedLord == null || PlayerModel.CurrPlayer == null)
				return;
			if (_somethingChanged)
			{
				_somethingChanged = false;
				UpdateView();
			}
			UpdateMinibotsDraggable();
			UpdateIndissolables();
		}

		/// <summary>
		/// Clears the captain-changed flag after this frame's redraw. It then advances the animated
		/// minibot total and redraws the whole view for every step.
		/// </summary>
		private void UpdateIndissolables()
		{
			if (_observedLordChangedCurrLoop)
			{
				_observedLordChangedCurrLoop = false;
			}

			if (_shownTotalMinibotsInShip.IsChanging)
			{
				_shownTotalMinibotsInShip.Update();
				UpdateView();

				if (_minibotsIncrementingReserve != null)
				{
					// Example with limit 10: going from 8 toward 12, both conditions hold and the
					// in-ship incrementing indicator shows. Going from 11 toward 14, 11 is above
					// the limit, so the reserve incrementing indicator shows instead.
					var incrementingTarget = _shownTotalMinibotsInShip.IntValue < _shownTotalMinibotsInShip.IntTargetValue;
					var inLimit = incrementingTarget && _shownTotalMinibotsInShip.IntValue <= _observedLord.ship.getMinibotLimit;
					
					_minibotsIncrementingReserve.SetActive(incrementingTarget && !inLimit);
					_minibotsDecrementingReserve.SetActive(!incrementingTarget && !inLimit);
					_minibotsIncrementingInShip.SetActive(incrementingTarget && inLimit);
					_minibotsDecrementingInShip.SetActive(!incrementingTarget && inLimit);
				}
			}
			else
			{
				if (_minibotsIncrementingReserve != null)
				{
					_minibotsIncrementingReserve.SetActive(false);
					_minibotsDecrementingReserve.SetActive(false);
					_minibotsIncrementingInShip.SetActive(false);
					_minibotsDecrementingInShip.SetActive(false);
				}
			}
		}


		/// <summary>
		/// Spawns the popup from its resource path and binds the captain without callbacks. Slot
		/// clicks then open info popups, and drops reach no handler.
		/// </summary>
		public static void Show(LordInfo captain)
		{
			var popup = PopUpController.Instance.showPopUp("Arena/auto_equip_popup").GetComponent<ShipViewNotBattle>();
			popup.SetObservedCaptain(captain);
		}

		/// <summary>
		/// Caches the bar's unscaled height before any redraw scales it.
		/// </summary>
		public void Awake()
		{
			if (_minibotsProgressbar != null)
				_minibotsProgressbarHeight = _minibotsProgressbar.transform.localScale.y;
		}

		/// <summary>
		/// Shows the waiting overlay until the server callback arrives. The callback ignores the
		/// response and only hides the overlay.
		/// </summary>
		public void OnEquipShellsPressed()
		{
			SoundController.Instance.PlayGameSound(transform.position, SoundModel.SoundTypes.button_outfit);

			if (_equipWaiting != null)
				_equipWaiting.ShowWaiting();

			AutoloadController.LoadShells(_observedLord.Id, (responseData, requestData) =>
			{
				if (_equipWaiting != null)
					_equipWaiting.Hide();
			});
		}

		/// <summary>
		/// Uses the repair waiting overlay, because loading minibots is what the repair button
		/// does.
		/// </summary>
		public void OnEquipMinibotsPressed()
		{
			SoundController.Instance.PlayGameSound(transform.position, SoundModel.SoundTypes.button_outfit);

			if (_repairWaiting != null)
				_repairWaiting.ShowWaiting();

			AutoloadController.LoadMinibots(_observedLord.Id, (responseData, requestData) =>
			{
				if (_repairWaiting != null)
					_repairWaiting.Hide();
			});
		}

		private void UpdateRepairPossibility(bool canLoadMinibots)
		{
			if (_repairBlackout != null)
				_repairBlackout.gameObject.SetActive(!canLoadMinibots);
		}

		/// <summary>
		/// Also shows the not-repaired marker while the captain is low on minibots, whatever the
		/// shell state is.
		/// </summary>
		private void UpdateEquipPossibility(bool canLoadShells)
		{
			if (_equipBlackout != null)
				_equipBlackout.gameObject.SetActive(!canLoadShells);

			if (_notRepairedParent != null)
				_notRepairedParent.SetActive(_observedLord.IsLowOnMinibots);
		}

		private void InitAutoEquipButtons(long captainId)
		{
			if (_autoequipMinibots != null)
				_autoequipMinibots.Init(captainId, false);
			if (_autoequipShells != null)
				_autoequipShells.Init(captainId, false);
		}

		private void DestroyAutoEquipButtons()
		{
			if (_autoequipMinibots != null)
				_autoequipMinibots.Destroy();
			if (_autoequipShells != null)
				_autoequipShells.Destroy();
		}

		/// <summary>
		/// Runs on every redraw, so the toggle is re-synced from the saved setting each time. For
		/// another player's captain, or one not at a base, the toggle, presets and equip buttons
		/// are hidden and the disabled placeholder is shown.
		/// </summary>
		private void InitEquipOrPresetsToggle()
		{
			if (_presetsOrEquip == null)
				return;

			if (_observedLord.PlayerId != PlayerModel.CurrPlayer.Id || _observedLord.position.Type != BaseLordLocation.LordsPositionType.BASE)
			{
				_presetsOrEquip.gameObject.SetActive(false);
				_presetsView.gameObject.SetActive(false);
				_equipButtonsParent.gameObject.SetActive(false);
				_equipButtonsDisabledParent.SetActive(true);
				return;
			}

			bool showPresets = SettingsController.GetSetting(SettingsController.SettingsEnum.PresetsShown);
			
			_presetsOrEquip.gameObject.SetActive(true);
			_presetsView.gameObject.SetActive(showPresets);
			_equipButtonsParent.gameObject.SetActive(!showPresets);
			_equipButtonsDisabledParent.SetActive(false);

			_programmaticalChangesEnabled = true;
			_presetsOrEquip.isChecked = showPresets;
			_programmaticalChangesEnabled = false;
		}


		/// <summary>
		/// Ignores changes made from code and changes for captains the current player does not own.
		/// Otherwise it saves the choice and swaps the presets and equip panels.
		/// </summary>
		public void OnPresetsEquipToggleChanged()
		{
			if (_presetsOrEquip == null ||  _programmaticalChangesEnabled)
				return;
			if (_observedLord == null || _observedLord.PlayerId != PlayerModel.CurrPlayer.Id)
			    return;
            SettingsController.SetSetting(SettingsController.SettingsEnum.PresetsShown, _presetsOrEquip.isChecked);
			_presetsView.gameObject.SetActive(_presetsOrEquip.isChecked);
			_equipButtonsParent.gameObject.SetActive(!_presetsOrEquip.isChecked);
		}
		

		/// <summary>
		/// Worked example: limit 100 and minibotOverlimit 150 give an over-limit band of 50. A
		/// shown total of 120 splits into 100 in limit and 20 over, so the over-limit progress is
		/// 0.4 and the label reads 40%.
		/// </summary>
		private void ShowMainShipInfo(ShipInfo ship)
		{
			if (_shipIcon != null)
			{
				_shipIcon.spriteName = AtlasManager.GetShipIcon(ship.shipType);
				if (_shipIconPixelPerfect)
					_shipIcon.MakePixelPerfect();
				_shipIcon.gameObject.SetActive(true);
			}

			if (_shipIconBig != null)
				AtlasManager.SetBigImageForShip(ship.shipType, _shipIconBig);

			if (_shipTitle != null)
				_shipTitle.text = ship.LocalizedShipTitle;

			if (_shipIsPremiumParent != null)
				_shipIsPremiumParent.SetActive(ShipConfig.IsShipPremium(ship.shipType));
			if (_shipIsCommonParent != null)
				_shipIsCommonParent.SetActive(!ShipConfig.IsShipPremium(ship.shipType));

			// The target comes from the captain's ship, while every figure below uses the animated
			// value, so the bars and labels move gradually toward the real count.
			_shownTotalMinibotsInShip.SetTargetValue(_observedLord.ship.minibotCurrent, _observedLordChangedCurrLoop);
			int minibotValue = _shownTotalMinibotsInShip.IntValue;
			
			int minibotLimit = ship.getMinibotLimit; 
			int minibotInLimit = Mathf.Min(minibotValue, minibotLimit);
			int minibotOverlimit = ship.minibotOverlimit - minibotLimit; 
			int minibotOverlimitValue = minibotValue - minibotInLimit;
			float overLimitProgress = (float)minibotOverlimitValue / minibotOverlimit;

			// Reads damaged while the in-limit part is below the limit. Otherwise it reads few
			// shells when the weapon warning is set, and fixed when it is not.
			if (_minibotFullLabel != null)
				_minibotFullLabel.text = AstroLordsLocalization.getValue("HANGAR_SHIP_STATUS") + " " + (minibotInLimit < minibotLimit
					                         ? AstroLordsLocalization.getValue("HANGAR_SHIP_HEALTH_STATE_DAMAGED")
					                         : (ship.WeaponNotLoadedWarning ? AstroLordsLocalization.getValue("HANGAR_SHIP_FEW_SHELLS") :AstroLordsLocalization.getValue("HANGAR_SHIP_HEALTH_STATE_FIXED")));
			if (_minibotsUnderLimit != null)
				_minibotsUnderLimit.text = string.Format("{0}/{1}", minibotInLimit, minibotLimit);
			if (_minibotsUnderLimitProgressbar != null)
				_minibotsUnderLimitProgressbar.sliderValue = (float)minibotInLimit / minibotLimit;

			if (_minibotsProgressbar != null)
				_minibotsProgressbar.transform.localScale = new Vector3(_minibotsProgressbar.transform.localScale.x,
				                                                        _minibotsProgressbarHeight * overLimitProgress,
				                                                        1);
			if (_minibotsOverLimitProgressbar != null)
				_minibotsOverLimitProgressbar.sliderValue = overLimitProgress;
			if (_minibotsOverLimit != null)
				_minibotsOverLimit.text = minibotOverlimitValue.ToString();
			if (_minibotsOverLimitPrecent != null)
				_minibotsOverLimitPrecent.text = Mathf.RoundToInt(100 * overLimitProgress)+"%";

			var baseMinibots = LordsBaseModel == null ? 0: LordsBaseModel.EntitiesCountOnBase(EntityType.Minibot);

			// Free capacity up to limit plus band. In the example it is 100 + 50 - 100 - 20 = 30;
			// with 12 minibots on the base, 12 can be added from the base and the other 18 are
			// passed as the part the base cannot cover.
			var minibotsCountCanAdd = minibotLimit+minibotOverlimit - minibotInLimit - minibotOverlimitValue;

			// Max with 0 keeps the count from going negative when the shown total is above limit
			// plus band.
			var minibotsCountCanAddFromBase = Mathf.Max(0, Mathf.Min(minibotsCountCanAdd,baseMinibots));



			if (_minibotsToAddView != null)
				_minibotsToAddView.Show(EntityType.None, minibotInLimit + minibotOverlimitValue, minibotsCountCanAddFromBase,
				                         minibotsCountCanAdd - minibotsCountCanAddFromBase, -1, false, SlotItemDropped);


			if (_shellsCountAndLimit != null ||_shellsProgressabar != null)
			{
				var weaponsCount = _observedLord.ship.getCurrentWeaponsCount;
				if (_shellsCountAndLimit != null)
					_shellsCountAndLimit.text = string.Format("{0}/{1}", weaponsCount, _observedLord.ship.weaponLimit);
				if (_shellsProgressabar != null)
					_shellsProgressabar.sliderValue = (float)weaponsCount / _observedLord.ship.weaponLimit;
			}

			if (_currOrOtherPlayer != null)
				_currOrOtherPlayer.UpdateView(ship.PlayerId);

			if (_hotKeysObj != null)
				_hotKeysObj.SetActive(PlayerModel.CurrPlayer.Id == ship.PlayerId);


			// Repair is possible only when the base can supply minibots, the ship belongs to the
			// current player, and that player's own copy of the captain allows equipping.
			LordInfo ownerCaptain = PlayerModel.CurrPlayer.GetGeneralById(ship.CaptainId, false);
			var repairPossibility = (minibotsCountCanAddFromBase > 0) && (PlayerModel.CurrPlayer.Id == ship.PlayerId) && (ownerCaptain != null && ownerCaptain.EquippingAllowed);
			UpdateRepairPossibility(repairPossibility);

			if (_presetsView != null)
				_presetsView.Show(ship.CaptainId);
			InitEquipOrPresetsToggle();
		}

		private void ShowAllShipInfo(ShipInfo ship, Action<DragDropContainer, int> onSlotItemDropped, Action<int> onSlotItemClicked)
		{
			ShowMainShipInfo(ship);
			ShowWeaponShipInfo(ship, onSlotItemDropped, onSlotItemClicked);
		}


		/// <summary>
		/// For each of the 13 slots it creates a missing view, finds the preset entry and the
		/// on-ship entry by slotIndex, and shows how many shells the base can reload. Example:
		/// preset 20, on ship 5, base holds 8 gives a reload of 15, of which 8 are reloadable and 7
		/// are shown as not covered.
		/// </summary>
		private void ShowWeaponShipInfo(ShipInfo ship, Action<DragDropContainer, int> onSlotItemDropped, Action<int> onSlotItemClicked)
		{
			if (_slotViewPrefab != null)
				_slotViewPrefab.gameObject.SetActive(false);

			bool hasWeaponsForRepair = false;

			for (int i = 0; i < 13; i++)
			{
				// New views are placed under _slotViewParents[i], so that list needs an entry for
				// every slot that still lacks a view.
				if (_slotViewPrefab != null)
					if (i >= _slotViews.Count || _slotViews[i] == null)
					{
						var newItem = NGUITools.AddChild(
							_slotViewParents[i],
							_slotViewPrefab.gameObject).GetComponent<AutoloadSlotView>();

						newItem.gameObject.SetActive(true);
						if (i >= _slotViews.Count)
							_slotViews.Add(newItem);
						else
							_slotViews[i] = newItem;
					}

				ShipWeaponInfo presetWeaponInfo = null;
				foreach (var weaponInfo in ship.WeaponPreset)
				{
					if (weaponInfo.slotIndex == i)
					{
						presetWeaponInfo = weaponInfo;
						break;
					}
				}

				int currOnShipCount = 0;
				ShipWeaponInfo onShipWeaponInfo = null;
				foreach (var weaponInfo in ship.weapons)
				{
					if (weaponInfo.slotIndex == i)
					{
						onShipWeaponInfo = weaponInfo;
						break;
					}
				}
				if (onShipWeaponInfo != null)
					currOnShipCount = onShipWeaponInfo.quantity;

				// The on-ship entry decides the type whenever its quantity is nonzero, including
				// -1. The preset type is used only for slots that are empty on the ship and have a
				// positive preset.
				var type = EntityType.None;
				if (onShipWeaponInfo != null && onShipWeaponInfo.quantity !=0)
					type = onShipWeaponInfo.type;
				else if (presetWeaponInfo != null && presetWeaponInfo.quantity > 0)
					type = presetWeaponInfo.type;

				var reloadValue = 0;

				if (presetWeaponInfo != null)
					reloadValue = presetWeaponInfo.quantity;

				if (onShipWeaponInfo != null)
				reloadValue = reloadValue - onShipWeaponInfo.quantity;

				// A quantity of -1 on the ship sets the reload to zero, whatever the preset says.
				if(onShipWeaponInfo != null && onShipWeaponInfo.quantity == -1)
					reloadValue = 0;




				int baseCount;
				if (type == EntityType.None || LordsBaseModel == null)
					baseCount = 0;
				else
					baseCount = LordsBaseModel.EntitiesCountOnBase(type);

				var reloadableNum = Mathf.Min(reloadValue, baseCount);

				if (_slotViews != null && _slotViews.Count > i)
				{
					// The 13th slot is hidden when the ship lacks that slot and nothing is in it.
					var isHiddenEmpty = i == 12 && !ship.HasSlot13 &&
					                    type == EntityType.None;

					_slotViews[i].Show(type, currOnShipCount,
					                   reloadableNum, reloadValue - reloadableNum, i, isHiddenEmpty,
					                   SlotItemDropped);
				}
				// Only a positive reloadable count enables the equip button. When the ship holds
				// more than the preset, the count is negative and does not enable it.
				if (reloadableNum > 0)
					hasWeaponsForRepair = true;
			}

			// Inside a battle the equip blackout is always shown.
			if (BattleClient.BattleEntered)
				hasWeaponsForRepair = false;
			UpdateEquipPossibility(hasWeaponsForRepair);

			EnableDragging(onSlotItemDropped, onSlotItemClicked);

		    if (_unloadAllShellsParent != null)
                _unloadAllShellsParent.SetActive(_observedLord != null && _observedLord.EquippingAllowed);
            foreach (var slotParent in _slot13Parents)
				slotParent.SetActive(_observedLord.ship.HasSlot13);
		}

		/// <summary>
		/// The draggable is created once, the first time this runs. After that, Update's unforced
		/// calls do nothing, and only forced calls from EnableDragging re-init it. Only minibots
		/// above the limit can be dragged: 120 current with a limit of 100 gives 20.
		/// </summary>
		private void UpdateMinibotsDraggable(bool forceUpdate = false)
		{
			if (_minibotsDraggablePrefab == null)
				return;
			if (_minibotsDraggable == null || forceUpdate)
			{
				_minibotsDraggablePrefab.gameObject.SetActive(false);
				if (_minibotsDraggable == null)
					_minibotsDraggable = NGUITools.AddChild(
						_minibotsDraggableParent,
						_minibotsDraggablePrefab.gameObject).GetComponent<StorageSlotView>();
				_minibotsDraggable.gameObject.SetActive(true);
				
				var countCanBeDragged = Mathf.Max(0, _observedLord.ship.minibotCurrent - _observedLord.ship.minibotLimit);

				var minibotLot = new ShopCountableLot(EntityType.Minibot, countCanBeDragged, false);
				
				_minibotsDraggable.Init(minibotLot, _observedLord.EquippingAllowed, OnMinibotsDragged, OnMinibotsPressed);
			}
		}

		/// <summary>
		/// Minibot drags and presses use slot index -1 so handlers can tell them from shell slots.
		/// </summary>
		private void OnMinibotsDragged(DragDropContainer target, ShopLot minibotsOnShip)
		{
			SlotItemDropped(target, -1);
		}

		private void OnMinibotsPressed(ShopLot minibotsOnShip)
		{
			OnWeaponSlotClicked(-1);
		}


		public void OnWeaponSlotClicked(GameObject sender)
		{
			var slotView = sender.GetComponent<AutoloadSlotView>();
			OnWeaponSlotClicked(slotView.SlotIndex);
		}

		/// <summary>
		/// A stored click callback also receives -1 for the minibot item. Without one, -1 is
		/// ignored, an empty slot opens its description popup, and a filled slot opens the weapon
		/// info popup.
		/// </summary>
		public void OnWeaponSlotClicked(int slotInd)
		{
			if (_onShipShellsItemClicked != null)
				_onShipShellsItemClicked(slotInd);
			else
			{
				if (slotInd == -1)
					return;
				var weapon = _observedLord.ship.GetWeapon(slotInd);
				
				long ownerId = _observedLord.Owner.Id;

				if (weapon.type == EntityType.None)
					ShowEmptySlotPopup(slotInd);
				else
					WeaponInfoPopup.Show(weapon.type, weapon.quantity, _observedLord.position.BaseId, _observedLord.Id, false,
					                     ownerId,
					                     _observedLord.ship.CustomBuffs);
			}
		}

		/// <summary>
		/// Title and description localization keys are built from the slot index, and the bubble
		/// picture is chosen by that same index.
		/// </summary>
		public static void ShowEmptySlotPopup(int slotInd)
		{
			GeneralInfoPopup.Show(AstroLordsLocalization.getFormat("SHIP_SLOT_{0}_TITLE",
			                                                     slotInd),
			                       AstroLordsLocalization.getFormat("SHIP_SLOT_{0}_DESCRIPTION",
			                                                     slotInd),
					AtlasManager.GetWeaponBubblePicName(slotInd));
		}

		public bool DraggingEnabled
		{
			get { return _onSlotItemDropped != null; }
		}

		/// <summary>
		/// A slot becomes draggable only when a drop handler is stored, a captain is bound and the
		/// ship holds a positive quantity in that slot. The forced minibot refresh then picks up
		/// the current count and EquippingAllowed.
		/// </summary>
		private void EnableDragging(Action<DragDropContainer, int> onDragItemDrop, Action<int> onShipShellsItemClicked)
		{
			_onSlotItemDropped = onDragItemDrop;
			_onShipShellsItemClicked = onShipShellsItemClicked;

			int i = 0;
			foreach (var slotView in _slotViews)
			{
				slotView.EnableDragging(DraggingEnabled && _observedLord != null && _observedLord.ship.GetWeaponQuantity(i) > 0);
				i++;
			}

			UpdateMinibotsDraggable(true);
		}

		/// <summary>
		/// Slot views keep this one delegate, so the handler behind it can change without
		/// re-showing them.
		/// </summary>
		private void SlotItemDropped(DragDropContainer dropTarget, int slotInd)
		{
			if (_onSlotItemDropped != null)
				_onSlotItemDropped(dropTarget, slotInd);
		}

		/// <summary>
		/// Returns zero when there is no current UI camera or the index is past the end of the
		/// parent list. The screen point's depth is dropped by the Vector2 conversion.
		/// </summary>
		public Vector2 GetSlotScreenPos(int slotInd)
		{
			if (UICamera.current == null ||
			    UICamera.current.camera == null ||
			    _slotViewParents == null ||
			    slotInd >= _slotViewParents.Count ||
			    _slotViewParents[slotInd].transform == null)
				return Vector2.zero;

			return UICamera.current.camera.WorldToScreenPoint(_slotViewParents[slotInd].transform.position);
		}

		/// <summary>
		/// A clone keeps the old image, slides 800 units left over 1 s and fades out in 0.2 s.
		/// Meanwhile the original takes the new ship image and scales up from 0.2 over 0.5 s.
		/// </summary>
		private void ChangeShip(UISprite ship, ShipType shipType)
		{
			GameObject fakeShip =
				NGUITools.AddChild(ship.transform.parent.gameObject, ship.gameObject);
			fakeShip.GetComponent<UISprite>().MakePixelPerfect();
			AtlasManager.SetBigImageForShip(shipType, ship);
			iTween.ScaleFrom(ship.gameObject, Vector3.one * 0.2f, 0.5f);
			iTween.MoveTo(fakeShip, iTween.Hash("position", Vector3.right * -800, "time", 1.0f, "islocal", true));

			var fadeTween = fakeShip.AddComponent<TweenAlpha>();
			fadeTween.to = 0;
			fadeTween.duration = 0.2f;

			StartCoroutine(DestroyPrevShip(fakeShip));
		}

		/// <summary>
		/// Waits 1.5 s, longer than the 1 s slide, before destroying the clone.
		/// </summary>
		private IEnumerator DestroyPrevShip(GameObject ship)
		{
			yield return new WaitForSeconds(1.5f);
			Destroy(ship);
		}

        /// <summary>
        /// Shows the waiting overlay until the server answers. The success flag is not checked, so
        /// the overlay is hidden either way.
        /// </summary>
        public void OnUnloadAllShellsPressed()
        {
            if (_unloadAllShellsWaiting != null)
                _unloadAllShellsWaiting.ShowWaiting();
            ShipController.RemoveAllShellsFromShip(_observedLord.Id, success =>
            {
                if (_unloadAllShellsWaiting != null)
                    _unloadAllShellsWaiting.Hide();
            });
		}
	}
}
