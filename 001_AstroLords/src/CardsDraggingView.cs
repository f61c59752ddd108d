/*
 * Wires a card inventory and an "in use" card list together for either a captain or a starbase.
 * InitCaptain or InitStarbase must run first: each sets which of the two targets is active, binds
 * both holder views with drop and click callbacks, resets the filter and updates the access
 * overlays. Dropping a card from one view onto the other view's target equips or unequips it
 * directly, while improvement cards and clicks open a set/unset popup instead. Changes in the
 * filter comboboxes are passed to both views through one shared CardFilter.
 */
using System;
using AstroLords.Base.Buildings;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Generals;
using AstroLords.Shop;
using UnityEngine;

public class CardsDraggingView : MonoBehaviour
{
    [SerializeField]
    private CardHolderView _inventoryView;

    [SerializeField]
    private CardHolderView _cardsInUseView;

    [SerializeField]
    private GameObject _inventoryNotEnoughAccessLevel;

    [SerializeField]
    private GameObject _notOnBaseParent;
    
    [SerializeField]
    private bool _disableDrag;
    
    [SerializeField]
    private DragDropContainer _inventoryDragTarget;

    [SerializeField]
    private DragDropContainer _inUseDragTarget;

    [SerializeField]
    private PopupListWithIcons _cardTypeSelection;

    [SerializeField]
    private PopupListWithIcons _buffTypeSelection;
    
    private LordInfo _captain;
    
    private IReadonlyStarbaseModel _starbase;

    private long _playerId;

    private CardFilter _cardFilter;

    /// <summary>
    /// True means captain mode; InitCaptain and InitStarbase each null the other target, so exactly
    /// one of _captain and _starbase is in use after either call.
    /// </summary>
    private bool CaptainOrStarbase
    {
        get { return _captain != null; }
    }

    private long BaseId
    {
        get
        {
            return CaptainOrStarbase ? _captain.position.BaseId : _starbase.BaseId;
        }
    }

    /// <summary>
    /// Decides whether dragging is enabled. A captain decides through its own flag. A starbase
    /// needs FULL_CONTROLL access on its base, and any missing player or base model gives false.
    /// </summary>
    private bool EquippingEnabled
    {
        get
        {
            if (CaptainOrStarbase)
            {
                return _captain.EquippingAllowed;
            }
            if (_starbase == null)
            {
                return false;
            }
            var player = AstroLords.Player.PlayerModel.GetPlayer(_starbase.PlayerId);
            if (player == null)
            {
                return false;
            }
            var baseModel = player.GetBaseModel(_starbase.BaseId);
            if (baseModel == null)
            {
                return false;
            }
            return baseModel.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL;
        }
    }

    /// <summary>
    /// _starbase and _captain are assigned before the views are bound, because EquippingEnabled
    /// reads them. Drag is on only when equipping is enabled and _disableDrag is off.
    /// </summary>
    public void InitStarbase(long baseId, long playerId)
    {
        _playerId = playerId;
        var baseModel = AstroLords.Player.PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
        _starbase = baseModel.Starbase;
        _captain = null;
        _inventoryView.SetCardsHolder(AstroLords.Player.PlayerModel.GetPlayer(playerId).Cards, null, EquippingEnabled && !_disableDrag, OnItemFromInventoryDropped, true, OnItemFromInventoryClicked);
        _cardsInUseView.SetCardsHolder(_starbase.CardsHolder, null, EquippingEnabled && !_disableDrag, OnItemFromInUseDropped, true, OnItemFromInUseClicked);
        InitSelection();
        ShowNotEnoughAccessLevelForInventory(_starbase.PlayerId);
    }

    public void InitCaptain(LordInfo captain)
    {
        _playerId = captain.PlayerId;
        _captain = captain;
        _starbase = null;
        _inventoryView.SetCardsHolder(AstroLords.Player.PlayerModel.GetPlayer(_playerId).Cards, null, EquippingEnabled && !_disableDrag, OnItemFromInventoryDropped, true, OnItemFromInventoryClicked);
        _cardsInUseView.SetCardsHolder(_captain.CardsHolder, null, EquippingEnabled && !_disableDrag, OnItemFromInUseDropped, true, OnItemFromInUseClicked);
        InitSelection();
        ShowNotEnoughAccessLevelForInventory(_captain.PlayerId);
    }

    /// <summary>
    /// Drives two mutually exclusive overlays: _inventoryNotEnoughAccessLevel when access is
    /// lacking, and _notOnBaseParent when the captain is away from a base or a battle is running.
    /// If a player is found and access is enabled, neither overlay shows. If no player is found,
    /// enabled stays false and one of the two overlays shows.
    /// </summary>
    private void ShowNotEnoughAccessLevelForInventory(long playerId)
    {
        if (_inventoryNotEnoughAccessLevel == null)
        {
            return;
        }
        bool enabled = false;
        bool notOnBase = false;
        var player = AstroLords.Player.PlayerModel.GetPlayer(playerId);
        if (player != null)
        {
            if (_captain != null)
            {
                // A commander on a base unlocks the inventory if any of the player's bases reaches
                // HANGAR_AND_RESOURCES.
                if (_captain.position.Type == BaseLordLocation.LordsPositionType.BASE)
                {
                    foreach (var baseModel in player.Bases)
                    {
                        if (baseModel.AccessLevel >= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.HANGAR_AND_RESOURCES)
                        {
                            enabled = true;
                            break;
                        }
                    }
                }
                else
                {
                    enabled = false;
                    notOnBase = true;
                }
            }
            else
            {
                // In starbase mode, access comes from the highest level in the user's diplomacy
                // relation with the player, not from a single base.
                var diplomacyInfoModel = AstroLords.Services.DiplomacyService.instance.getRelation(AstroLords.Player.PlayerModel.GetPlayer(playerId).Name, PlayerType.USER);
                var accessLevel = diplomacyInfoModel.GetMaxAccessLevel();
                enabled = (accessLevel >= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.HANGAR_AND_RESOURCES);
                notOnBase = false;
            }
        }
        // Entering a battle overrides the earlier choice, so a lacking access level shows the "not
        // on base" overlay instead.
        if (BattleClient.BattleEntered)
        {
            notOnBase = true;
        }
        _inventoryNotEnoughAccessLevel.SetActive(!enabled && !notOnBase);
        if (_notOnBaseParent != null)
        {
            _notOnBaseParent.SetActive(!enabled && notOnBase);
        }
    }

    /// <summary>
    /// The inventory view is refreshed before the target check, so a card dropped anywhere else
    /// just snaps back. Cards that cannot be equipped are silently ignored.
    /// </summary>
    private void OnItemFromInventoryDropped(DragDropContainer target, ShopCardLot lot)
    {
        _inventoryView.UpdateAfterDragging();
        if (target != _inUseDragTarget)
        {
            return;
        }
        var card = _inventoryView.ShownCards.GetCard(lot.Id);
        if (card.CanBeEquipped)
        {
            // Improvement cards go through the popup instead of being applied directly. Other
            // cards are sent to the starbase, or applied to the captain with true meaning equip.
            if (card is ImproveModel)
            {
                ShowCardSetUnsetPopup(lot);
            }
            else if (_starbase != null)
            {
                StarbaseController.SendSetCard(card.id, _starbase.BaseId, _starbase.PlayerId, null);
            }
            else
            {
                GeneralController.ApplyCardOnCaptain(_captain, card, true, null);
            }
        }
    }

    /// <summary>
    /// Cards that cannot be equipped only show their info popup; the others open the set/unset
    /// popup.
    /// </summary>
    private void OnItemFromInventoryClicked(ShopCardLot lot)
    {
        var card = _inventoryView.ShownCards.GetCard(lot.Id);
        if (!card.CanBeEquipped)
        {
            ShopItemInfoPopup.ShowInfoPopup(new ShopCardLot(card, false));
        }
        else
        {
            ShowCardSetUnsetPopup(lot);
        }
    }
    
    /// <summary>
    /// Mirrors the inventory drop. There is no CanBeEquipped check here, and false passed to
    /// ApplyCardOnCaptain means unequip.
    /// </summary>
    private void OnItemFromInUseDropped(DragDropContainer target, ShopCardLot lot)
    {
        _cardsInUseView.UpdateAfterDragging();
        if (target != _inventoryDragTarget)
        {
            return;
        }
        var card = _cardsInUseView.ShownCards.GetCard(lot.Id);
        if (card is ImproveModel)
        {
            ShowCardSetUnsetPopup(lot);
        }
        else if (_starbase != null)
        {
            StarbaseController.SendUnsetCard(card.id, _starbase.BaseId, _starbase.PlayerId, null);
        }
        else
        {
            GeneralController.ApplyCardOnCaptain(_captain, card, false, null);
        }
    }

    private void OnItemFromInUseClicked(ShopCardLot lot)
    {
        var card = _cardsInUseView.ShownCards.GetCard(lot.Id);
        ShowCardSetUnsetPopup(lot);
    }

    private void ShowCardSetUnsetPopup(ShopCardLot lot)
    {
        // The card is looked up in the in-use list first and falls back to the inventory, so the
        // same popup serves both directions.
        var cardInUse = _cardsInUseView.ShownCards.GetCard(lot.Id);
        var set = true;
        if (cardInUse == null)
        {
            cardInUse = _inventoryView.ShownCards.GetCard(lot.Id);
            set = false;
        }
        // Contracts never open the set/unset popup.
        if (cardInUse is ContractModel)
        {
            return;
        }
        // In captain mode, the set/unset popup opens only when the captain allows equipping,
        // otherwise the info popup shows. Starbase mode opens the popup without an access check.
        if (CaptainOrStarbase)
        {
            if (_captain.EquippingAllowed)
            {
                SetUnsetCardPopup.Show(cardInUse, _captain);
            }
            else
            {
                ShopItemInfoPopup.ShowInfoPopup(lot);
            }
        }
        else
        {
            SetUnsetCardPopup.Show(cardInUse, _starbase);
        }
    }
    
    private void InitSelection()
    {
        // Each Init call starts from an empty filter, so a selection made for a previous captain
        // or base does not carry over.
        _cardFilter = new CardFilter(null, null);
        CardHolderView.InitSelection(AstroLords.Player.PlayerModel.GetPlayer(_playerId).Cards, _cardTypeSelection, _buffTypeSelection, null, null, initial:true);
        UpdateBuffTypesComboboxVisibility();
    }

    private void UpdateBuffTypesComboboxVisibility()
    {
        if (_buffTypeSelection != null)
        {
            // The buff combobox is hidden whenever the card-type filter includes quest cards.
            _buffTypeSelection.gameObject.SetActive(!_cardFilter.ContainsFilterWithCardType(EntityType.QuestCard));
        }
    }

    public void OnBuffsTypeSelectionChanged()
    {
        _cardFilter.SetBuffTypeFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
        UpdateFilters();
    }
    
    public void OnCardTypeSelectionChanged()
    {
        _cardFilter.SetCardTypeFilter(CardHolderView.GetCardTypeFilter(_cardTypeSelection));
        if (_cardFilter.ContainsFilterWithCardType(EntityType.Contract))
        {
            // Choosing contracts resets the buff combobox to its first entry and clears the buff
            // filter, so the buff filter does not stay applied to contracts.
            _buffTypeSelection.SelectedInd = 0;
            _cardFilter.SetBuffTypeFilter(null);
        }
        UpdateFilters();
    }

    private void UpdateFilters()
    {
        // Both views get the same filter instance, so the inventory and the in-use list always
        // show the same categories.
        _inventoryView.SetFilter(_cardFilter);
        _cardsInUseView.SetFilter(_cardFilter);
        UpdateBuffTypesComboboxVisibility();
    }
}
