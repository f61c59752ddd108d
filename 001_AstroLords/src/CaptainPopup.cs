using System;
using System.Collections.Generic;
using AstroLords.Domain;
using static AstroLords.Domain.ShipsConfig;
using AstroLords.Generals;
using AstroLords.Hangar;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class CaptainPopup : MonoBehaviour
{
	private LordInfo _captain;

	[SerializeField]
	private GameObject _selectCapParent;

	private List<LordInfo> _captains;
	[SerializeField]
	private CaptainView _mainCaptainView;
	[SerializeField]
	private CaptainTrainingView _trainingView;
	private bool _shownEquippingAllowed;

	[SerializeField]
	private UITabControl _tabButtons;
	[SerializeField]
	private GameObject _shopButton;
	[SerializeField]
	private CaptainView _captainView;
	[SerializeField]
	private ShipViewNotBattle _shipViewArmoryTab;
	[SerializeField]
	private AstroLords.Shop.StorageView _storageViewArmoryTab;
	[SerializeField]
	private DragDropContainer _shipDropSurface;
	[SerializeField]
	private DragDropContainer _storageDropSurface;
	[SerializeField]
	private List<GameObject> _hideOnNotControlledCap;
	[SerializeField]
	private GameObject _banishButtonParent;
	[SerializeField]
	private CardsDraggingView _cardsDragging;
	[SerializeField]
	private CaptainSkillsView _skillsView;
	[SerializeField]
	private StatisticsPanel _statisticsView;

	[SerializeField]
	private GameObject _alienTabBlocker;

	public static CaptainPopup Instance { get; private set; }

	public LordInfo Captain
	{
		get { return _captain; }
	}

	public static void ShowPopup(LordInfo captain)
	{
		ShowPopup(captain, null);
	}

	[SerializeField]
	private WaitingArrowWithBlackout _changingNameWaiting;

	public static void ShowPopup(LordInfo captain, List<LordInfo> captains)
	{
		if (captain == null)
		{
			Debug.Log("Cant show captain window for not existing captain");
			return;
		}

		Instance = PopUpController.Instance.showPopUp("Hangar/CaptainInfoPopup").GetComponent<CaptainPopup>();
		Instance.Init(captain, captains);
	}

	public void NextButtonClicked()
	{
		ShiftCap(-1);
	}

	public void PrevButtonClicked()
	{
		ShiftCap(1);
	}

	/// <summary>
	/// Does nothing when there is no list or only one captain to step through.
	/// </summary>
	private void ShiftCap(int shift)
	{
		if (_captains == null || _captains.Count <= 1)
		{
			return;
		}

		// The selected tab is read before Init, because Init switches to tab 0 or 3 and would lose
		// it.
		var active = _tabButtons.SelectedTabInd;
		var ind = _captains.IndexOf(_captain);
		// Wraps around both ways: with 3 captains, index 0 and shift -1 gives (0 + 3 - 1) % 3 = 2;
		// adding Count keeps the left operand non-negative so % never yields a negative index.
		ind = (ind + _captains.Count + shift) % _captains.Count;
		Instance.Init(_captains[ind], _captains);
		SetActiveTab(active);
	}

	private void Init(LordInfo captain, List<LordInfo> captains)
	{
		if (_selectCapParent != null)
		{
			_selectCapParent.SetActive(captains != null && captains.Count > 1);
		}
		_captain = captain;
		if (_mainCaptainView != null)
		{
			_mainCaptainView.SetObservedCaptain(_captain);
		}
		_captains = captains;
		// Remembered so Update can notice when equipping stops being allowed and rebuild the popup
		// once.
		_shownEquippingAllowed = captain.EquippingAllowed;
		UpdateBlockers();
		InitArmoryTab();

		// Captains that cannot be equipped open on the statistics tab; the armory tab is only
		// useful when equipping is allowed.
		if (captain.EquippingAllowed)
		{
			SetActiveTab(0);
		}
		else
		{
			SetActiveTab(3);
		}
	}

	private void SetActiveTab(int tabInd)
	{
		_tabButtons.SetActiveTab(tabInd);
		switch (tabInd)
		{
			case 0:
				{
					InitArmoryTab();
					break;
				}

			case 1:
				{
					OnCardsTabShown();
					break;
				}

			case 2:
				{
					OnSkillsTabShown();
					break;
				}

			case 3:
				{
					OnStatisticsTabShown();
					break;
				}
		}

		if (_trainingView != null)
		{
			// Training is shown for captains that can be equipped, or for others only while a
			// training is already running.
			var shouldBeShown = _captain.EquippingAllowed || _captain.Training != null;
			_trainingView.gameObject.SetActive(shouldBeShown);
			if (shouldBeShown)
			{
				_trainingView.Init(_captain);
			}
		}
	}

	private void InitArmoryTab()
	{
		if (_captain.EquippingAllowed)
		{
			_captainView.SetObservedCaptain(_captain, OnShipShellsItemDropped, OnShipShellsItemClicked);
		}
		else
		{
			_captainView.SetObservedCaptain(_captain);
		}

		if (_storageViewArmoryTab != null)
		{
			// -1 marks no lord or owner when there is no captain.
			var lordId = -1L;
			var playerId = -1L;
			if (_captain != null)
			{
				lordId = _captain.position.BaseId;
				playerId = _captain.PlayerId;
			}

			// The shop button in storage is shown only while the current player's own captain is
			// the ready lord in the arena lobby.
			var isBattleWaiting = _captain.PlayerId ==
				PlayerModel.CurrPlayer.Id &&
				ArenaModel.GetCurrPlayerInLobby() != null && 
				ArenaModel.GetCurrPlayerInLobby().LordId == _captain.Id &&
				ArenaModel.GetCurrPlayerInLobby().IsReady;

			_storageViewArmoryTab.Show(null, null,
				hideWhenEmpty: false, hideMinibotsTab: false,
				weaponCategoryToView: WeaponCategory.NONE,
				productCategoryToView: AstroLords.Shop.ProductCategory.ALL_SHELLS,
				lordId: lordId, lordOwner: playerId,
				baseToView: null,
				itemsButtonsActive: _captain.EquippingAllowed, 
				shopButtonActive:isBattleWaiting,
				onItemDropped: OnStorageShellsItemDropped, 
				useCounts: true, onItemClicked: OnStorageShellsItemClicked,
				hideMinimizeButton: false
				);
		}

		if (_shopButton != null)
		{
			_shopButton.SetActive(_captain.Owner.Id == PlayerModel.CurrPlayer.Id);
		}
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	public void OnShopClick()
	{
        AstroLords.Shop.ShopView2.Show(AstroLords.Shop.ProductCategory.BASIC, _captain.position.BaseId);
	}

	public void OnBanishAllyClick()
	{
		GeneralController.BanishCaptain(_captain);
		PopUpController.Instance.closePopup();
	}

	private void OnStorageShellsItemDropped(
		DragDropContainer dragTarget, AstroLords.Shop.ShopLot draggedItem)
	{
		// Both views are refreshed before any early return so a cancelled or misplaced drag leaves
		// no stale icon behind.
		_storageViewArmoryTab.UpdateData(null);
		_shipViewArmoryTab.UpdateData(null);
		if (!_captain.EquippingAllowed)
		{
			return;
		}

		// Only a drop onto the ship counts as loading; drops anywhere else are ignored.
		if (dragTarget != _shipDropSurface)
		{
			return;
		}

        ShowLoadPopup(draggedItem as AstroLords.Shop.ShopCountableLot);
	}

	private void OnStorageShellsItemClicked(AstroLords.Shop.ShopLot lot)
	{
		if (!_captain.EquippingAllowed)
		{
            var clot = (lot as AstroLords.Shop.ShopCountableLot);
            WeaponInfoPopup.Show(lot.Type, clot.Count, _captain.position.BaseId, _captain.Id, false, BaseView2.ShownPlayer.Id);
		}
		else
		{
            ShowLoadPopup(lot as AstroLords.Shop.ShopCountableLot);
		}
	}

    private void ShowLoadPopup(AstroLords.Shop.ShopCountableLot lot)
	{

        if (lot.Type == EntityType.Minibot)
		{
			var slot = new ShipSlot(new ShipWeaponInfo(EntityType.Minibot, -1, lot.Count));
			// Loads at most the free room up to the overlimit, e.g. overlimit 10, current 7 and 5
			// in storage gives 3.
			var toMove = Mathf.Min(_captain.ship.minibotOverlimit - _captain.ship.minibotCurrent, slot.quantity);
			// Nothing can move: an empty stack means no minibots, otherwise the ship is full.
			if (toMove <= 0)
			{
				if (lot.Count == 0)
				{
					PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_MINIBOTS");
				}
				else
				{

					PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_MINIBOTS_FULL");
				}

				return;
			}

			var transaction = new WeaponTransactionView.WeaponTransaction(-1, EntityType.Minibot, toMove, slot, _captain);
			WeaponTransactionView.Show(transaction);
		}
		else
		{
            var slotInd = GetSlotToLoadShells(lot.Type);
			if (slotInd == -1)
			{
				PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_NO_EMPTY_SLOTS");
				return;
			}

            var canSetToCount = lot.Count;
			// Capped by the free weapon capacity left on the ship, e.g. limit 40, loaded 35 and 12
			// in storage gives 5.
			canSetToCount = Mathf.Min(canSetToCount, _captain.ship.weaponLimit - _captain.ship.getCurrentWeaponsCount);
			if (canSetToCount <= 0)
			{
				if (ShipConfig.IsShipPremium(_captain.ship.shipType))
				{
					PopUpController.Instance.showAlertWithMessageKey("NO_EMPTY_SHELLS_CAPACITY");
				}
				else
				{
					PopUpController.Instance.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT");
				}

				return;
			}

			var slot = new ShipSlot(new ShipWeaponInfo(lot.Type, slotInd, lot.Count)); 
				
			var transaction = new WeaponTransactionView.WeaponTransaction(slotInd, lot.Type, canSetToCount, slot, _captain);
			WeaponTransactionView.Show(transaction);
		}
	}

	private void OnShipShellsItemDropped(
		DragDropContainer dragTarget, int slotInd)
	{
		_storageViewArmoryTab.UpdateData(null);
		_shipViewArmoryTab.UpdateData(null);
		if (!_captain.EquippingAllowed)
		{
			return;
		}

		// Only a drop onto storage counts as unloading.
		if (dragTarget != _storageDropSurface)
		{
			return;
		}

		ShowUnloadPopup(slotInd);
	}

	private void OnShipShellsItemClicked(int slotInd)
	{
		if (!_captain.EquippingAllowed)
		{
			return;
		}

		// -1 stands for the minibot bay, which has no weapon slot to check for emptiness.
		if (slotInd != -1)
		{
			if (_captain.ship.GetWeapon(slotInd).quantity == 0)
			{
				ShipViewNotBattle.ShowEmptySlotPopup(slotInd);
				return;
			}
		}

		// Clicking a loaded basic-sector slot opens weapon info instead of unloading it.
		if(GetWeaponSector(slotInd) == WeaponSector.Basic && _captain.EquippingAllowed){
			var currentSlot = _captain.ship.GetWeapon(slotInd);
			WeaponInfoPopup.Show(currentSlot.type, currentSlot.quantity, _captain.position.BaseId, _captain.Id, false, BaseView2.ShownPlayer.Id);
		}
		else{
			ShowUnloadPopup(slotInd);
		}
	}

	private WeaponSector GetWeaponSector(int slotInd){
		ShipWeaponInfo itemInfo = _captain.ship.GetWeapon(slotInd);
		EntityCategory cat = Entity.EntityTypeToCategory(itemInfo.type);
		if(itemInfo.config == null)
		{
			return WeaponSector.Undefined;
		}
		else
		{
			return (WeaponSector) itemInfo.config.sector;
		}
	}

	private void ShowUnloadPopup(int slotInd)
	{
		if (slotInd == -1)
		{
			var slot = new ShipSlot(new ShipWeaponInfo(EntityType.Minibot, -1, _captain.ship.minibotCurrent));
			// Only minibots above the normal limit are offered for unloading, e.g. 12 loaded with
			// limit 8 gives 4; nothing happens at or below the limit.
			var toMove = Mathf.Max(_captain.ship.minibotCurrent - _captain.ship.getMinibotLimit, 0);
			if (toMove == 0)
			{
				return;
			}

			var transaction = new WeaponTransactionView.WeaponTransaction(
				-1, EntityType.Minibot, -toMove, slot, _captain);
			WeaponTransactionView.Show(transaction);
		}
		else
		{
			var load = _captain.ship.GetWeapon(slotInd);
			ShipSlot slot = new ShipSlot(new ShipWeaponInfo(load.type, load.slotIndex, load.quantity));
			// Unloads the whole stack of the slot.
			var transaction = new WeaponTransactionView.WeaponTransaction(slotInd, load.type, -load.quantity, slot, _captain);

            WeaponTransactionView.Show(transaction);
		}
	}

	/// <summary>
	/// Returns -1 when no slot in the weapon's sector is empty or already holds this type.
	/// </summary>
	private int GetSlotToLoadShells(EntityType type)
	{
		var emptySlots = new List<int>();
		var slotContainingType = -1;
		var sector = (WeaponSector)WeaponConfigInfo.GetWeaponConfig(type).sector;
		// Ships without slot 13 are scanned only up to index 11.
		int toIterate = 13;
		if(!_captain.ship.HasSlot13)
		{
			toIterate--;
		}
		for (int i = 0; i < toIterate; i++)
		{
			var sec = WeaponConfigInfo.SlotIndToSector(i, false);
			if (sector != sec)
			{
				continue;
			}

			var slot = _captain.ship.GetWeapon(i);

			if (slot.quantity == 0)
			{
				emptySlots.Add(i);
			}

			// A slot already holding this type wins over empty slots so stacks merge; if several
			// do, the last one found is used.
			if (slot.type == type && slot.quantity > 0)
			{
				slotContainingType = i;
			}
		}

		if (slotContainingType != -1)
		{
			return slotContainingType;
		}

		// Among empty slots, the one whose screen position is nearest the pointer is chosen, so a
		// drop lands where the player released it.
		var minInd = -1;
		float minDist = float.PositiveInfinity;
		for (int i = 0; i < emptySlots.Count; i++)
		{
			var scr = (Vector2)_shipViewArmoryTab.GetSlotScreenPos(emptySlots[i]);
			var curDist = Vector2.SqrMagnitude(scr - (Vector2)AstroInput.mousePosition);
			if (curDist < minDist)
			{
				minInd = emptySlots[i];
				minDist = curDist;
			}
		}

		return minInd;
	}

	public void OnArmoryTabShown()
	{
		InitArmoryTab();
	}

	public void OnCardsTabShown()
	{
		if (_cardsDragging != null)
		{
			_cardsDragging.InitCaptain(_captain);
		}
	}
	
	public void OnSkillsTabShown()
    {
		if (_skillsView != null)
		{
			_skillsView.SetObservedCaptain(_captain);
		}
    }

	public void OnStatisticsTabShown()
	{
		_captainView.SetObservedCaptain(_captain);

		if (_statisticsView != null)
		{
			_statisticsView.Show(_captain);
		}
	}

	private void UpdateBlockers()
	{
		if (_alienTabBlocker != null)
		{
			_alienTabBlocker.SetActive(_captain.Owner != null && _captain.Owner.IsAlien);
		}

		foreach (var cap in _hideOnNotControlledCap)
		{
			cap.SetActive(_captain.EquippingAllowed);
		}

		if (_banishButtonParent != null)
		{
			// Banish is offered only on the current player's own base, for a captain supporting
			// that base.
			var active = BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id && 
				_captain.position.SupportingBaseId == BaseView2.ShownBaseId;
			_banishButtonParent.SetActive(active);
		}
	}

	/// <summary>
	/// Polled each frame because losing the right to equip is not reported by an event here.
	/// </summary>
	private void Update()
	{
		if (_shownEquippingAllowed && !_captain.EquippingAllowed)
		{
			Init(_captain, _captains);
		}
	}

	public void OnResetSkillsClicked()
	{
		GeneralController.ResetSkillsPressed(_captain);
	}

	public void OnFireCaptainClicked()
	{
		GeneralController.DismissPressed(_captain, OnDismissResponse);
	}

	private void OnDismissResponse(bool dismissed)
	{
		if (dismissed)
		{
			PopUpController.Instance.closePopup();
		}
	}

	public void OnEditNamePressed()
	{
		_changingNameWaiting.ShowWaiting();
		// The waiting overlay is hidden on every outcome, since onResponse is called on each
		// failing path and by ChangeName.
		ChangeCaptainName(_captain.Id, (success) => _changingNameWaiting.Hide());
	}

	public static void ChangeCaptainName(long capId, Action<bool> onResponse)
	{
		var price = GeneralController.GetChangeGeneralNamePrice();
		// Funds are checked before asking for a name, so the player is not asked for input they
		// cannot pay for.
		if (!price.PlayerHasEnough(BaseView2.ShownBase.Id, PlayerModel.CurrPlayer.Id))
		{
			// A price with any deuterium is reported as missing deuterium, otherwise as missing
			// resources.
			if (price.Deuterium > 0)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
			}
			else
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughResources);
			}

			if (onResponse != null)
			{
				onResponse(false);
			}

			return;
		}

		InputStringPopup.Show(
			(newName) =>
				{
					// An empty or cancelled name ends the flow without charging.
					if (string.IsNullOrEmpty(newName))
					{
						if (onResponse != null)
						{
							onResponse(false);
						}

						return;
					}

					SpendingConfirmationPopup.Show(
									(confirmed) =>
									{
										if (!confirmed)
										{
											if (onResponse != null)
											{
												onResponse(false);
											}

											return;
										}


										GeneralController.ChangeName(capId, newName, onResponse);
									}, 
					AstroLordsLocalization.getValue("GAME_CHANGE_GENERAL_NAME_CONFIRMATION_QUESTION"), price);
				}, 
			AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_TITLE"), PlayerModel.CurrPlayer.GetGeneralById(capId).name);
	}
}
