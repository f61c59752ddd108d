/*
 * Shows a popup with the cards of the currently shown player, filtered by card type, buff type and
 * owner. On enable it builds a fresh filter and card list and subscribes to the player's card
 * changes, and every change notification rebuilds the whole view through InitView. Type and buff
 * selections only re-apply the shared CardFilter to the view. An owner change rebuilds the card
 * list, because the owner decides which collections are gathered.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Shop;
using AstroLords.Player;

/// <summary>
/// Popup with full inventory.
/// </summary>
public class InventoryPopup : MonoBehaviour, AstroLords.Observers.IObserver 
{
    [SerializeField] private CardHolderView _inventoryView;
    [SerializeField] private PopupListWithIcons _cardTypeSelection;
    [SerializeField] private PopupListWithIcons _buffTypeSelection;
    [SerializeField] private PopupListWithIcons _ownerSelection;
    
    private CardFilter _filter;

    private CardsHolder _cards;

    /// <summary>
    /// Player subscribed to in OnEnable, kept so OnDisable removes the observer from that same
    /// player even if BaseView2.ShownPlayer has changed since.
    /// </summary>
    private PlayerModel _observedPlayer;
   
    public static void Show()
    {
        PopUpController.Instance.showPopUp("Profile/ProfileInventoryPopUp");
    }

    private void OnEnable()
    {
        InitView();

        _observedPlayer = BaseView2.ShownPlayer;
        if (_observedPlayer != null)
        {
            _observedPlayer.AddCardsObserver(this);
        }
    }

    private void OnDisable()
    {
        if (_observedPlayer != null)
        {
            _observedPlayer.RemoveCardsObserver(this);
        }
        _observedPlayer = null;
    }

    private void InitView()
    {
        // Every InitView starts from a new filter, so earlier type, buff and owner choices are
        // dropped on each rebuild, including rebuilds from UpdateData.
        _filter = new CardFilter(null, null);

        CardHolderView.InitSelection(BaseView2.ShownPlayer, _cardTypeSelection, _buffTypeSelection, _ownerSelection, null);

        InitCardHolder();

        UpdateCardHolderFilters();
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        InitView();
    }

    private void InitCardHolder()
    {
        _cards = new CardsHolder();
        InitCardHolderFromPlayer(_cards, BaseView2.ShownPlayer, _filter.OwnerId);
        // Passes the same filter instance the selection handlers later change, and opens the item
        // info popup for a clicked lot.
        _inventoryView.SetCardsHolder(_cards, _filter, false, null, true, delegate (ShopCardLot clickedLot)
            {
                ShopItemInfoPopup.ShowInfoPopup(clickedLot);                
            });
    }

    /// <summary>
    /// Clears and refills cards by owner id: 0 takes the player's own cards, one placeholder per
    /// surprise, and all lords' and bases' cards; -1 takes only the player's cards and surprises;
    /// -2 only the lords' and bases' cards; any other id only the lord or base with that Id.
    /// Example: id 0, 3 player cards, 2 surprises and one lord with 4 cards gives 9 entries.
    /// </summary>
    public static void InitCardHolderFromPlayer(CardsHolder cards, PlayerModel player, long ownerCapOrBaseId)
    {
        cards.Clear();
        if (ownerCapOrBaseId == 0 || ownerCapOrBaseId == -1)
        {
            foreach (CardModel card in player.Cards)
            {
                cards.Add(card);
            }

            // Surprises are entities rather than cards, so each one is listed as a new
            // SurprizeCardModel.
            int surprizesCount = player.EntitiesCount(EntityType.Surprise);
            for (int plus = 0; plus < surprizesCount; ++plus)
            {
                cards.Add(new SurprizeCardModel());
            }
        }

        foreach (LordInfo ownLord in player.OwnLords)
        {
            if (ownLord.Id == ownerCapOrBaseId || ownerCapOrBaseId == 0 || ownerCapOrBaseId == -2)
            {
                foreach (CardModel card in ownLord.CardsHolder)
                {
                    cards.Add(card);
                }
            }
        }

        foreach (AstroLords.Base.IReadonlyBaseModel bm in player.Bases)
        {
            if (bm.Id == ownerCapOrBaseId || ownerCapOrBaseId == 0 || ownerCapOrBaseId == -2)
            {
                foreach (CardModel card in bm.Starbase.CardsHolder)
                {
                    cards.Add(card);
                }
            }
        }
        // Capacity is passed as a delegate, so it is read from the player when used rather than
        // fixed at fill time.
        cards.SetCapatities(null, null, null, () => player.CurrCardsCapacity);
    }

    private void UpdateCardHolderFilters()
    {
        _inventoryView.SetFilter(_filter);
    }

    public void OnBuffsTypeSelectionChanged()
    {
        _filter.SetBuffTypeFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
        UpdateCardHolderFilters();
    }

    public void OnCardTypeSelectionChanged()
    {
        _filter.SetCardTypeFilter(CardHolderView.GetCardTypeFilter(_cardTypeSelection));

        // Choosing the contract type resets the buff list to its first item and clears the buff
        // filter.
        if (_filter.ContainsByCardType(EntityType.Contract))
        {
            _buffTypeSelection.SelectedInd = 0;
            _filter.SetBuffTypeFilter(null);
        }
        
        UpdateCardHolderFilters();
    }
    
    public void OnOwnerTypeSelectionChanged()
    {
        long ownerId = (long)_ownerSelection.SelectedItem;

        // Selecting the same owner again skips the rebuild.
        if (ownerId == _filter.OwnerId)
        {
            return;
        }

        _filter.SetOwnerIdFilter(ownerId);

        // The card list must be refilled, not just re-filtered, since InitCardHolderFromPlayer
        // gathers cards by _filter.OwnerId.
        InitCardHolder();
    }
    
    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }            
}
