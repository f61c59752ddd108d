/*
 * Shows a card collection as a grid or table of slot views, either paged through a PaginationView
 * or endless-scrolled, and builds the filter dropdowns used beside it. SetCardsHolder subscribes
 * to the holder as an observer, stores the interaction callbacks and filter, and redraws. Each
 * redraw in UpdateView filters the cards, pads them with empty placeholder slots for free
 * artifact, officer and improve capacity, sorts them with CompareCards and binds them to views.
 * The static InitSelection methods fill the dropdowns with labels and lazily computed per-option
 * counts. The index-to-filter helpers turn a selected index back into filter values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Shop;
using UnityEngine;

public class CardHolderView : MonoBehaviour, IObserver
{
    [SerializeField] private UILabel _title;
    [SerializeField] private UIDraggablePanel _draggablePanel;
    [SerializeField] private StorageSlotView _itemPrefab;
    
    [SerializeField] private UIGrid _itemsParent;
    [SerializeField] private UITable _itemsParentTable;
    [SerializeField] private GameObject _noItemsParent;
    
    [SerializeField] private UILabel _artifactsCountAndLimit;
    [SerializeField] private UILabel _officersCountAndLimit;
    [SerializeField] private UILabel _improvesCountAndLimit;
    [SerializeField] private UILabel _inventoryCountAndLimit;
    [SerializeField] private UILabel _contractsCount;
    
    /// <summary>
    /// Slot views bound to the visible part of _sortedModel; in paged mode view i shows
    /// _sortedModel[startNdx + i].
    /// </summary>
    private List<StorageSlotView> _itemViews = new List<StorageSlotView>();
    /// <summary>
    /// Cards that passed the filter plus placeholder models, in CompareCards order; rebuilt on
    /// every UpdateView and indexed by both paging and endless scroll.
    /// </summary>
    private List<CardModel> _sortedModel = new List<CardModel>();

    /// <summary>
    /// Set by InitView from SetCardsHolder; OnItemDropped and OnItemClicked consult these flags and
    /// forward to these callbacks.
    /// </summary>
    private bool _draggingEnabled;
    private Action<DragDropContainer, ShopCardLot> _onDropped;
    
    private bool _clickingEnabled;
    private Action<ShopCardLot> _onClicked;
    
    [SerializeField] private bool _endlessScroll;
    [SerializeField] private UISprite _startScrollHelper;
    [SerializeField] private UISprite _endScrollHelper;
    /// <summary>
    /// Scroll state kept here and passed by reference to the AppUtils endless-scroll helpers on
    /// every call.
    /// </summary>
    private int _currOffset;
    
    /// <summary>
    /// Only the endless-scroll helpers receive this; paged mode takes its range from _pagination.
    /// </summary>
    [SerializeField] int _pageSize = 8;
    [SerializeField] PaginationView _pagination;
    
    /// <summary>
    /// Not null once SetFilter has run, because a null filter is replaced by a CardFilter with null
    /// criteria. UpdateView dereferences it, so it must be set before the first redraw with cards.
    /// </summary>
    private CardFilter _cardFilter;

    /// <summary>
    /// Called by the observed holder; the argument is ignored and the whole view is redrawn.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        this.UpdateView();
    }

    /// <summary>
    /// Opens the popup in read-only mode: no filter, so an empty CardFilter is used, dragging is
    /// off, and clicking is on with no click callback, so a click opens the item info popup. The
    /// title is applied only if the prefab has a title label.
    /// </summary>
    public static void Show(IReadonlyCardsHolder cards, string title)
    {
        CardHolderView cardsHolderView =
          PopUpController.Instance.showPopUp("General/CardHolderViewPopup").GetComponent<CardHolderView>();
      
        cardsHolderView.SetCardsHolder(cards, null, false, null, true, null);
        
        if (cardsHolderView._title != null)
        {
          cardsHolderView._title.text = title;
        }
    }
    
    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
    
    public IReadonlyCardsHolder ShownCards { get; private set; }

    public void SetCardsHolder(IReadonlyCardsHolder shownCards, CardFilter filter, bool draggingEnabled, 
        Action<DragDropContainer, ShopCardLot> onDropped, bool clickingEnabled, Action<ShopCardLot> onClicked)
    {
        // unsubscribe from the prev model  
        if (ShownCards != null)
            ShownCards.RemoveObserver(this);
        
        // subscribe the model 
        if (shownCards != null)
            shownCards.AddObserver(this);
        
        // Compared before ShownCards is overwritten, so the panel scroll resets here only when a
        // different holder, or null, replaces the current one. Passing the same holder still
        // removes and re-adds this observer.
        var isNewCardHolder = (this.ShownCards != shownCards);

        this.ShownCards = shownCards; 
        if (isNewCardHolder && this._draggablePanel != null)
            this._draggablePanel.ResetPosition();
        
        // InitView ends in SetFilter, which already redraws with the new ShownCards; the explicit
        // UpdateView below runs a second pass.
        this.InitView(filter, draggingEnabled, onDropped, clickingEnabled, onClicked);
        
        if (this.ShownCards != null)
        { 
            this.UpdateView();
            
            if(this._pagination != null)
                this._pagination.SetItemsCount( _sortedModel.Count, false );
        }
    }

    /// <summary>
    /// OnDisable clears ShownCards, so this redraw needs SetCardsHolder to have been called after
    /// the last disable. The page handler is added here and removed in OnDisable, so each enable
    /// and disable pair subscribes it once.
    /// </summary>
    private void OnEnable()
    {
        if (ShownCards != null)
            UpdateView();
        
        if(this._pagination != null)
            this._pagination.OnPageChanged += OnPageChanged;
    }

    private void OnDisable()
    {
        // Clearing the holder also unsubscribes this view from the model, so a disabled view stops
        // receiving change notifications; the redraw inside returns early because ShownCards is
        // null.
        SetCardsHolder(null, null, false, null, false, null);

        if(this._pagination != null)
            this._pagination.OnPageChanged -= OnPageChanged;
    }


    /// <summary>
    /// Prefers the grid; when no grid is assigned, the table must be, or this dereferences null.
    /// </summary>
    private GameObject ItemsParent
    {
        get { return _itemsParent != null ? _itemsParent.gameObject : _itemsParentTable.gameObject; }
    }
    
    private void InitView(CardFilter cardFilter, bool draggingEnabled,
        Action<DragDropContainer, ShopCardLot> onDropped, bool clickingEnabled, Action<ShopCardLot> onClicked)
    {
        if (this._draggablePanel != null)
            this._draggablePanel.ResetPosition();
        
        this._draggingEnabled = draggingEnabled;
        this._onDropped = onDropped;
        this._clickingEnabled = clickingEnabled;
        this._onClicked = onClicked;

        // Keeps the template object hidden so it is never shown as a slot itself.
        if (this._itemPrefab != null)
            this._itemPrefab.gameObject.SetActive(false);

        this.SetFilter(cardFilter);
    }
    
    public void UpdateView()
    {
        if (ShownCards == null)
        {
            return;
        }
        
        // Each counter label is optional and shows "count/capacity"; for example, 3 artifacts in 5
        // slots gives "3/5".
        if (_artifactsCountAndLimit != null)
            _artifactsCountAndLimit.text = string.Format("{0}/{1}",
                ShownCards.ArtifactsCount, ShownCards.ArtifactsCapacity);

        if (_officersCountAndLimit != null)
            _officersCountAndLimit.text = string.Format("{0}/{1}",
                ShownCards.OfficersCount, ShownCards.OfficersCapacity);

        if (_improvesCountAndLimit != null)
            _improvesCountAndLimit.text = string.Format("{0}/{1}",
                ShownCards.ImprovesCount, ShownCards.ImprovesCapacity);
        
        // This label combines the current player's inventory item count with the shown holder's
        // total capacity.
        if (_inventoryCountAndLimit != null)
            _inventoryCountAndLimit.text = string.Format("{0}/{1}",
                PlayerModel.CurrPlayer.CurrInventoryItemsCount, ShownCards.TotalCapacity);
        
        if (_contractsCount != null)
            _contractsCount.text = ShownCards.GetCardsCountByType(EntityType.Contract).ToString();
        
        // At most one empty improve slot is shown, and only while improves are below capacity.
        // Artifacts and officers get one placeholder per free slot instead; capacity 5 with 3
        // artifacts adds 2, and Mathf.Max keeps an over-full holder at 0. Each filler is dropped
        // when the filter excludes that card type.
        int impFiller = ShownCards.ImprovesCount < ShownCards.ImprovesCapacity ? 1 : 0;
        if (!_cardFilter.ContainsByCardType(EntityType.Improve))
        {
            impFiller = 0;
        }
        
        int artFiller = Mathf.Max(0, ShownCards.ArtifactsCapacity - ShownCards.ArtifactsCount);
        if (!_cardFilter.ContainsByCardType(EntityType.Artifact))
        {
            artFiller = 0;
        }

        int offFiller = Mathf.Max(0, ShownCards.OfficersCapacity - ShownCards.OfficersCount);
        if (!_cardFilter.ContainsByCardType(EntityType.Officer))
        {
            offFiller = 0;
        }

        // Real cards go through the full filter; placeholders bypass it and depend only on the
        // type checks above.
        _sortedModel.Clear();
            
        foreach(var card in this.ShownCards)
        {
            if (!_cardFilter.Contains(card))
            {
                continue;
            }
            
            _sortedModel.Add(card);
        }

        // Placeholders carry id -1 and an empty name. The empty name makes CompareCards put them
        // after all real cards, and the id -1 makes SetView disable dragging on them.
        for (var i = 0; i < artFiller; i++)
            _sortedModel.Add(new ArtefactModel(-1, ""));
        
        for (var i = 0; i < offFiller; i++)
            _sortedModel.Add(new OfficerModel(-1, "", -1, -1, false));
        
        for (var i = 0; i < impFiller; i++)
            _sortedModel.Add(new ImproveModel(-1, "", -1, -1, false));

        _sortedModel.Sort(CompareCards);

        // The empty-state object appears only when neither cards nor placeholders remain.
        if (_noItemsParent != null)
            _noItemsParent.SetActive(_sortedModel.Count == 0);
        
        // Endless scroll reads _itemsParent.arrangement directly, so this mode needs the grid
        // parent, not the table.
        if (_endlessScroll)
        {
            AppUtils.UpdateEndlessScrollItems(_sortedModel, _itemViews, SetView,
                _itemPrefab, _draggablePanel, _itemsParent, ref _currOffset,
                _pageSize, _itemsParent.arrangement == UIGrid.Arrangement.Vertical, _startScrollHelper, _endScrollHelper);
        }
        else
        {
            // Paged mode passes the new list length to the pagination before ShowItemsPage reads
            // StartInd and EndInd from it.
            if (_pagination != null)
            {
                this._pagination.SetItemsCount( _sortedModel.Count, false );
            }

            ShowItemsPage();
        }
    }

    /// <summary>
    /// Called after a drag ends and does nothing for views with dragging off. Paged mode fully
    /// redraws; endless mode calls the helper with its extra flag set.
    /// </summary>
    public void UpdateAfterDragging()
    {
        if (!_draggingEnabled)
            return;
        
        if (_endlessScroll)
        {
            AppUtils.UpdateEndlessScroll(_sortedModel, _itemViews, SetView, 
                _itemPrefab, _draggablePanel, _itemsParent, ref _currOffset,
                _pageSize, _itemsParent.arrangement == UIGrid.Arrangement.Vertical, true);
        }
        else
        {
            UpdateView();
        }
    }
    
    /// <summary>
    /// In endless mode the helper runs every frame with the current model and scroll state.
    /// </summary>
    private void Update()
    {
        if(_endlessScroll && _sortedModel != null && _draggablePanel != null)
        {
          AppUtils.UpdateEndlessScroll(_sortedModel, _itemViews, SetView, _itemPrefab, 
              _draggablePanel, _itemsParent, ref _currOffset, _pageSize, _itemsParent.arrangement == UIGrid.Arrangement.Vertical);
        }
    }
    
    /// <summary>
    /// Each view gets a new ShopCardLot wrapping the model. Dragging is allowed only when it is
    /// enabled for this view and the model is not a placeholder (id -1). Both callbacks are always
    /// wired, and OnItemClicked checks _clickingEnabled itself.
    /// </summary>
    private void SetView(CardModel model, StorageSlotView view)
    {   
        view.Init(new ShopCardLot(model, false), 
            _draggingEnabled && model.id != -1,
            OnItemDropped, 
            OnItemClicked);
        
        view.SetActivateQuestEnabled(false);
    }


    /// <summary>
    /// Show given items array.
    /// </summary>
    private void ShowItemsPage()
    {   
        // Paging and endless scroll are exclusive; this path is only for paged mode.
        AppUtils.Assert(!_endlessScroll, "CardHooderView cant use endless scroll and pagination simultaneously");
        
        int startNdx;
        int endNdx;
        
        // Without pagination the whole list is one page. For an empty list endNdx is -1, so
        // pageItemsCount is Max(0, 0) = 0 and the loop below does not run.
        if(_pagination == null )
        {
            startNdx = 0;
            endNdx = _sortedModel.Count - 1;
        }
        else
        {
            startNdx = _pagination.StartInd;
            endNdx = _pagination.EndInd;
        }
        int pageItemsCount = Mathf.Max(0, endNdx - startNdx + 1);

        // The view list is sized to the page before binding, and the loop indexes _itemViews from
        // 0. For example, StartInd 8 and EndInd 15 give 8 views, and _sortedModel[8] goes to view
        // 0.
        AppUtils.AdjustViewsCount(_itemViews, ItemsParent, _itemPrefab, 
            pageItemsCount, true);

        for(int i = startNdx; i <= endNdx; i++)
        {
            SetView(_sortedModel[i], _itemViews[i - startNdx]);
        }

        // Each parent that is present is repositioned through a delayed call rather than
        // immediately.
        if (_itemsParent != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsParent);
        }

        if (_itemsParentTable != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsParentTable);
        }
    }

    /// <summary>
    /// The page number is not used, because ShowItemsPage reads the range from _pagination itself.
    /// The panel then scrolls back to the start.
    /// </summary>
    private void OnPageChanged( int page )
    {
      this.ShowItemsPage();
      if(this._draggablePanel != null)
      {
          this._draggablePanel.ResetPosition();
      }
    }

    /// <summary>
    /// The lot is cast back to ShopCardLot; SetView always initialises views with a ShopCardLot.
    /// </summary>
    private void OnItemDropped(DragDropContainer target, ShopLot lot)
    {
        if (_onDropped != null)
            _onDropped (target, lot as ShopCardLot);
    }
    
    /// <summary>
    /// With clicking on but no callback, the item info popup is the default, as used by Show.
    /// </summary>
    private void OnItemClicked(ShopLot lot)
    {
        if (!_clickingEnabled)
            return;
        
        if (_onClicked!=null)
            _onClicked(lot as ShopCardLot);
        else
            ShopItemInfoPopup.ShowIdentifiableInfo(lot as ShopCardLot);
    }

    /// <summary>
    /// Orders cards by, in turn: real cards before placeholders, card type, cover type, name, and
    /// then duration, longest first. Each key is consulted only when all earlier keys tie. Two gold
    /// artifacts are therefore ordered by name, while two contracts skip the name step and fall
    /// through to duration.
    /// </summary>
    public static int CompareCards(CardModel item1, CardModel item2)
    {
        int sortByPlaceHolders = SortCardsThanPlaceHolders(item1, item2);
        if (sortByPlaceHolders != 0)
        {
            return sortByPlaceHolders;
        }

        int sortByType = SortCardsByType(item1, item2);
        if (sortByType != 0)
        {
            return sortByType;
        }
        
        int sortByCoverType = SortCardsByCoverType(item1, item2);
        if (sortByCoverType != 0)
        {
            return sortByCoverType;
        }

        int sortByAlphabet = SortCardsByAlphabet(item1, item2);
        if (sortByAlphabet != 0)
        {
            return sortByAlphabet;
        }

        int sortByDurationDescending = SortCardsByDuration(item1, item2);  
        return sortByDurationDescending;
    }

    /// <summary>
    /// A null or empty name marks a placeholder. The method returns -1 when only item1 is a real
    /// card, so real cards sort first, and 0 when both are the same kind.
    /// </summary>
    private static int SortCardsThanPlaceHolders(CardModel item1, CardModel item2)
    {
        bool item1IsPlaceHolder = string.IsNullOrEmpty(item1.name);
        bool item2IsPlaceHolder = string.IsNullOrEmpty(item2.name);
        if (item1IsPlaceHolder == item2IsPlaceHolder)
        {
            return 0;
        }
           
        return !item1IsPlaceHolder ? -1 : 1;
    }
    
    /// <summary>
    /// Lower priority sorts first: MathHlp.Sign of the priority difference decides, so an artifact
    /// (0) comes before an officer (1).
    /// </summary>
    private static int SortCardsByType(CardModel item1, CardModel item2)
    {
        int priority1 = GetTypeSortPriority(item1.EnhancementCardType);
        int priority2 = GetTypeSortPriority(item2.EnhancementCardType);
        return MathHlp.Sign(priority1 - priority2);
    }

    /// <summary>
    /// Artifact, Officer, Improve, Boss, Contract and QuestCard come in that order; every other
    /// type shares the last priority, 6.
    /// </summary>
    private static int GetTypeSortPriority(EntityType cardType)
    {
        switch (cardType)
        {
            case EntityType.Artifact:
                return 0;
            case EntityType.Officer:
                return 1;
            case EntityType.Improve:
                return 2;
            case EntityType.Boss:
                return 3;
            case EntityType.Contract:
                return 4;
            case EntityType.QuestCard:
                return 5;
            default:
                return 6;
        }
    }

    private static int SortCardsByCoverType(CardModel item1, CardModel item2)
    {
        int priority1 = GetCoverTypeSortPriority(item1.cardCoverType);
        int priority2 = GetCoverTypeSortPriority(item2.cardCoverType);
        return MathHlp.Sign(priority1 - priority2);
    }

    /// <summary>
    /// GOLD comes first through REGULAR; any other cover goes last with 4.
    /// </summary>
    private static int GetCoverTypeSortPriority(CardCoverType cardType)
    {
        switch (cardType)
        {
            case CardCoverType.GOLD:
                return 0;
            case CardCoverType.SILVER:
                return 1;
            case CardCoverType.BRONZE:
                return 2;
            case CardCoverType.REGULAR:
                return 3;
            default:
                return 4;
        }
    }

    /// <summary>
    /// Contracts are never compared by name, so among contracts of equal cover the duration
    /// decides. A null name on either side also counts as a tie. string.CompareTo uses
    /// culture-sensitive ordering.
    /// </summary>
    private static int SortCardsByAlphabet(CardModel item1, CardModel item2)
    {
        if (item1.EnhancementCardType == EntityType.Contract
            && item2.EnhancementCardType == EntityType.Contract)
        {
            return 0;
        }

        string name1 = item1.name;
        string name2 = item2.name;
        if (name1 == null || name2 == null)
        {
            return 0;
        }

        return name1.CompareTo(name2);
    }

    /// <summary>
    /// Negating the sign puts longer durations first: durations 3600 and 600 give -Sign(3000) = -1,
    /// so item1 sorts earlier. A null item counts as duration -1.
    /// </summary>
    private static int SortCardsByDuration(CardModel item1, CardModel item2)
    {
        long item1Duration = item1 == null ? -1 : item1.Duration;
        long item2Duration = item2 == null ? -1 : item2.Duration;
        return -MathHlp.Sign(item1Duration - item2Duration);
    }

    /// <summary>
    /// A null type list means no type restriction, so it also counts as containing buffed cards.
    /// Otherwise the result is true when officers, artifacts or improves are included.
    /// </summary>
    public static bool ContainsCardWithBuffs(List<EntityType> cardTypeFilter)
    {
        return cardTypeFilter == null || 
               cardTypeFilter.Contains(EntityType.Officer) || 
               cardTypeFilter.Contains(EntityType.Artifact) || 
               cardTypeFilter.Contains(EntityType.Improve);
    }

    /// <summary>
    /// Resets the scroll after the redraw, since the filtered list may have changed length.
    /// </summary>
    public void SetFilter(CardFilter cardFilter)
    {
        _cardFilter = cardFilter;

        if (_cardFilter == null)
        {
            _cardFilter = new CardFilter(null, null);
        }

        UpdateView();
        
        if (_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
    }
    
    /// <summary>
    /// Builds a filter from the current index of each dropdown, with null for a missing one. A
    /// missing owner dropdown leaves the id at -1 here; InitSelection later sets it through
    /// GetOwnerIdFilter, which yields 0 for a missing dropdown.
    /// </summary>
    private static CardFilter GetCardFilter(
        PopupListWithIcons cardTypeSelection, 
        PopupListWithIcons buffTypeSelection, 
        PopupListWithIcons ownerTypeSelection,
        PopupListWithIcons contractDurationSelection,
        PlayerModel owner)
    {
        long ownerId = -1;
        if (ownerTypeSelection != null)
        {
            ownerId = GetOwnerIdFilter(ownerTypeSelection.SelectedInd, owner);
        }

        CardFilter cardFilter = new CardFilter(
            GetCardTypeFilter(cardTypeSelection), 
            GetSelectedBuffTypeFilter(buffTypeSelection),
            ownerId,
            GetSelectedContractDuration(contractDurationSelection));

        return cardFilter;
    }    
    
    /// <summary>
    /// Evaluated each time one of the count delegates built by AddToCounts runs.
    /// </summary>
    private static int CalcFilteredCount(IReadonlyCardsHolder cards, PlayerModel owner, CardFilter filter)
    {
        int count = 0;
        
        foreach(var card in cards)
        {
            if (!filter.Contains(card, owner))
                continue;

            count++;
        }

        return count;
    }  
    
    /// <summary>
    /// Player variant: the cards are rebuilt from the player, and the owner options resolve to that
    /// player's lords and bases.
    /// </summary>
    public static void InitSelection(PlayerModel owner,
        PopupListWithIcons cardTypeSelection,
        PopupListWithIcons buffTypeSelection,
        PopupListWithIcons ownerTypeSelection,
        PopupListWithIcons contractDurationSelection)
    {
        InitSelection(null, owner, cardTypeSelection, buffTypeSelection, ownerTypeSelection,
            contractDurationSelection, true);
    }
    
    /// <summary>
    /// Holder variant: with no owner, GetOwnerIdFilter returns 0 for every index, so all owner
    /// options count with the same id. The initial flag chooses between filling the lists and only
    /// refreshing their count texts.
    /// </summary>
    public static void InitSelection(IReadonlyCardsHolder cards,
        PopupListWithIcons cardTypeSelection,
        PopupListWithIcons buffTypeSelection,
        PopupListWithIcons ownerTypeSelection,
        PopupListWithIcons contractDurationSelection,
        bool initial)
    {
        InitSelection(cards, null, cardTypeSelection, buffTypeSelection, ownerTypeSelection,
            contractDurationSelection, initial);
    }
    
    /// <summary>
    /// Fills each present dropdown with options and one count delegate per option. A single shared
    /// filter is adjusted for each option and snapshotted by AddToCounts, so each count varies only
    /// that dropdown's value while the others keep their current selection. After each section the
    /// filter is set back to that dropdown's current selection, so later sections use it.
    /// </summary>
    private static void InitSelection(IReadonlyCardsHolder cards,
        PlayerModel owner,
        PopupListWithIcons cardTypeSelection, 
        PopupListWithIcons buffTypeSelection,
        PopupListWithIcons ownerTypeSelection,
        PopupListWithIcons contractDurationSelection,
        bool initial)
    {
        // An owner replaces any given cards with a new holder filled from that player.
        if (owner != null)
        {
            CardsHolder cardsHolder = new CardsHolder();
            cards = cardsHolder;
            InventoryPopup.InitCardHolderFromPlayer(cardsHolder, owner, 0);    
        }

        CardFilter cardFilter = GetCardFilter(cardTypeSelection, buffTypeSelection, ownerTypeSelection, 
            contractDurationSelection, owner);

        // The five labels must stay in the index order that GetCardTypeFilter(int) decodes: 0 all,
        // 1 artifact, 2 officer, 3 improve, 4 other types. Each call uses the index just added,
        // Count - 1.
        if (cardTypeSelection != null)
        {
            List<string> cardTypesIcons = new List<string>();
            List<Func<string>> cardTypesCounts = new List<Func<string>>();

            
            cardTypesIcons.Add(AstroLordsLocalization.getValue("ALL"));
            cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypesIcons.Count - 1));
            AddToCounts(cardTypesCounts, cards, owner, cardFilter);
            
            cardTypesIcons.Add(AstroLordsLocalization.getValue("cardType_ARTIFACT_TITLE"));
            cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypesIcons.Count - 1));
            AddToCounts(cardTypesCounts, cards, owner, cardFilter);

            cardTypesIcons.Add(AstroLordsLocalization.getValue("cardType_OFFICER_TITLE"));
            cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypesIcons.Count - 1));
            AddToCounts(cardTypesCounts, cards, owner, cardFilter);

            cardTypesIcons.Add(AstroLordsLocalization.getValue("cardType_IMPROVE_TITLE"));
            cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypesIcons.Count - 1));
            AddToCounts(cardTypesCounts, cards, owner, cardFilter);

            cardTypesIcons.Add(AstroLordsLocalization.getValue("statistics_OTHER_TITLE"));
            cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypesIcons.Count - 1));
            AddToCounts(cardTypesCounts, cards, owner, cardFilter);

            // On refresh only the count texts change, so the existing items and selection stay.
            if (initial)
            {
                cardTypeSelection.SetItems(null, null, cardTypesIcons, cardTypesCounts, 0, null);
            }
            else
            {
                cardTypeSelection.SetSecondaryTexts(cardTypesCounts);
            }
            
        }

        // Restores the selected card type (null without a dropdown), so the buff, owner and
        // duration counts below respect it.
        cardFilter.SetCardTypeFilter(GetCardTypeFilter(cardTypeSelection));
        
        if (buffTypeSelection != null)
        {
            List<string> buffTypesIcons = new List<string>();
            List<string> buffTypesNames = new List<string>();
            List<Func<string>> buffTypesCounts = new List<Func<string>>();
            
            
            // Index 0 is "all" (null filter). Later indices follow BuffTypeNameToType.Values, the
            // same collection GetSelectedBuffTypeFilter(int) walks, so both rely on it yielding
            // the same order.
            int buffTypeInitInd = 0;
            {
                buffTypesNames.Add(AstroLordsLocalization.getValue("ALL"));
                buffTypesIcons.Add("");
                cardFilter.SetBuffTypeFilter(GetSelectedBuffTypeFilter(buffTypesNames.Count - 1));
                AddToCounts(buffTypesCounts, cards, owner, cardFilter);
            }

            foreach (StatisticsConfigInfo statisticsConfigInfo in StatisticsConfigInfo.BuffTypeNameToType.Values)
            {
                
                buffTypesIcons.Add(statisticsConfigInfo.icon);
                buffTypesNames.Add(statisticsConfigInfo.LocalizedName);
                cardFilter.SetBuffTypeFilter(GetSelectedBuffTypeFilter(buffTypesNames.Count - 1));
                AddToCounts(buffTypesCounts, cards, owner, cardFilter);
            }

            if (initial)
            {
                buffTypeSelection.SetItems(buffTypesIcons, null, buffTypesNames, buffTypesCounts, buffTypeInitInd);
            }
            else
            {
                buffTypeSelection.SetSecondaryTexts(buffTypesCounts);
            }
        }
                
        cardFilter.SetBuffTypeFilter(GetSelectedBuffTypeFilter(buffTypeSelection));

        if (ownerTypeSelection != null)
        {
            List<string> ownerTypesIcons = new List<string>();
            List<string> ownerTypesNames = new List<string>();
            List<Func<string>> ownerTypesCounts = new List<Func<string>>();
            // Each option's argument mirrors the id GetOwnerIdFilter gives for it: 0 for all, -1
            // for free, -2 for in use, then lord and base ids.
            ArrayList additionalArgs = new ArrayList();

            
            int ownerInitInd = 0; // by default: all

            {
                ownerTypesNames.Add(AstroLordsLocalization.getValue("ALL"));
                ownerTypesIcons.Add("");
                additionalArgs.Add(0L);
                cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypesNames.Count-1, owner));
                AddToCounts(ownerTypesCounts, cards, owner, cardFilter);
            }
            
            {
                ownerTypesNames.Add(AstroLordsLocalization.getValue("PROFILE_FILTERS_FREE"));
                ownerTypesIcons.Add("");
                additionalArgs.Add(-1L);
                cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypesNames.Count-1, owner));
                AddToCounts(ownerTypesCounts, cards, owner, cardFilter);
            }

            {
                ownerTypesNames.Add(AstroLordsLocalization.getValue("PROFILE_FILTERS_INUSE"));
                ownerTypesIcons.Add("");
                additionalArgs.Add(-2L);
                cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypesNames.Count-1, owner));
                AddToCounts(ownerTypesCounts, cards, owner, cardFilter);
            }
            

            // Names and icons come from BaseView2.ShownPlayer, while the ids come from walking
            // owner's OwnLords and then Bases. The positions line up only when both are the same
            // lists in the same order.
            foreach(LordInfo lordInfo in BaseView2.ShownPlayer.OwnLords)
            {
                ownerTypesIcons.Add(AtlasManager.GetLordIcon(lordInfo.type));
                ownerTypesNames.Add(lordInfo.name);
                additionalArgs.Add(lordInfo.Id);
                cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypesNames.Count-1, owner));
                AddToCounts(ownerTypesCounts, cards, owner, cardFilter);
            }

            foreach(var starbaseModel in BaseView2.ShownPlayer.Bases)
            {
                ownerTypesIcons.Add(AtlasManager.StarbaseIco);
                ownerTypesNames.Add(starbaseModel.Name);
                additionalArgs.Add(starbaseModel.Id);
                cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypesNames.Count-1, owner));
                AddToCounts(ownerTypesCounts, cards, owner, cardFilter);
            }

            if (initial)
            {
                ownerTypeSelection.SetItems(ownerTypesIcons, null, ownerTypesNames, ownerTypesCounts, ownerInitInd, additionalArgs);
            }
            else
            {
                ownerTypeSelection.SetSecondaryTexts(ownerTypesCounts);
            }
        }
        
        // Restores the selected owner id; without a dropdown this is 0.
        cardFilter.SetOwnerIdFilter(GetOwnerIdFilter(ownerTypeSelection, owner));
        
        if (contractDurationSelection != null)
        {
            List<string> contractDurations = new List<string>();
            List<Func<string>> contractDurationCounts = new List<Func<string>>();

            
            contractDurations.Add(AstroLordsLocalization.getValue("ALL"));
            // Duration counts are limited to contracts regardless of the card-type choice. The
            // shared filter is local, so this change does not leak out.
            cardFilter.SetCardTypeFilter(new List<EntityType> {EntityType.Contract});
            cardFilter.SetContractsDurationFilter(GetSelectedContractDuration(contractDurations.Count - 1));
            AddToCounts(contractDurationCounts, cards, owner, cardFilter);

            // Labels show each duration formatted from its config name, in DurationNames order,
            // matching the index decoding in GetSelectedContractDuration(int).
            foreach (string contractDuration in ConfigContracts.DurationNames)
            {
                contractDurations.Add(
                    ConfigContracts.GetContractDurationByName(contractDuration).ToDayHourMinutesSecondsString());
                cardFilter.SetContractsDurationFilter(GetSelectedContractDuration(contractDurations.Count - 1));
                AddToCounts(contractDurationCounts, cards, owner, cardFilter);
            }
            
            if (initial)
            {
                contractDurationSelection.SetItems(null, null, contractDurations, contractDurationCounts, 0);
            }
            else
            {
                contractDurationSelection.SetSecondaryTexts(contractDurationCounts);
            }
        } 
    }
    
    
    /// <summary>
    /// Clones the filter so that later changes to the shared instance do not alter this option's
    /// count. The count is computed each time the delegate runs, against the captured cards and
    /// owner.
    /// </summary>
    private static void AddToCounts(List<Func<string>> counts, 
        IReadonlyCardsHolder cards, PlayerModel owner, CardFilter filter)
    {
        CardFilter currFilter = filter.Clone();

        counts.Add(() => CalcFilteredCount(cards, owner, currFilter).ToString());
    }

    public static StatisticsConfigInfo GetSelectedBuffTypeFilter(PopupListWithIcons buffTypeSelection)
    {
        return buffTypeSelection == null ? null : GetSelectedBuffTypeFilter(buffTypeSelection.SelectedInd);
    }

    /// <summary>
    /// Index 0 means no buff filter (null). Index k returns the k-th entry of
    /// BuffTypeNameToType.Values counting from 1, so 2 gives the second entry; an index past the
    /// end gives null.
    /// </summary>
    public static StatisticsConfigInfo GetSelectedBuffTypeFilter(int selectedInd)
    {
        if (selectedInd == 0)
        {
            return null;
        }
        
        int currInd = 1;
        StatisticsConfigInfo selectedFilter = null;

        foreach (StatisticsConfigInfo statisticsConfigInfo in StatisticsConfigInfo.BuffTypeNameToType.Values)
        {
            if (currInd == selectedInd)
            {
                selectedFilter = statisticsConfigInfo;
                break;
            }
            currInd++;
        }

        return selectedFilter;
    }

    public static List<EntityType> GetCardTypeFilter(PopupListWithIcons cardTypeSelection)
    {
        return cardTypeSelection == null ? null : GetCardTypeFilter(cardTypeSelection.SelectedInd);
    }

    /// <summary>
    /// Any index other than 1 to 4, including 0 for "all", gives null, meaning no type restriction.
    /// Index 4 groups contracts, quest cards, bosses and surprises.
    /// </summary>
    public static List<EntityType> GetCardTypeFilter(int selectedInd)
    {
        switch (selectedInd)
        {
            default:
                return null;
            case 1:
                return new List<EntityType> { EntityType.Artifact };
            case 2:
                return new List<EntityType> { EntityType.Officer };
            case 3:
                return new List<EntityType> { EntityType.Improve };
            case 4:
                return new List<EntityType> { EntityType.Contract, EntityType.QuestCard , EntityType.Boss, EntityType.Surprise };   
        }
    }
    
    /// <summary>
    /// A missing dropdown gives 0, the "all" id.
    /// </summary>
    private static long GetOwnerIdFilter(PopupListWithIcons ownerTypeSelection, PlayerModel owner)
    {
        return ownerTypeSelection == null ? 0 : GetOwnerIdFilter(ownerTypeSelection.SelectedInd, owner);
    }

    private static long GetOwnerIdFilter(int selectedInd, PlayerModel owner)
    {
        // Without an owner every index maps to 0.
        if (owner == null)
        {
            return 0;
        }

        if (selectedInd == 0)
        {
            return 0;
        }

        if (selectedInd == 1)
        {
            return -1;
        }

        if (selectedInd == 2)
        {
            return -2;
        }
        
        // Indices 0, 1 and 2 are "all", "free" and "in use". Lords come next in OwnLords order, then bases in
        // Bases order, and an unknown index falls back to 0.
        int currInd = 3;

        foreach(LordInfo lordInfo in owner.OwnLords)
        {
            if (currInd == selectedInd)
            {
                return lordInfo.Id;
            }
            
            currInd += 1;
        }
        
        foreach(var starbaseModel in owner.Bases)
        {
            if (currInd == selectedInd)
            {
                return starbaseModel.Id;
            }
            
            currInd += 1;
        }

        return 0;
    }

    public static string GetSelectedContractDuration(PopupListWithIcons contractDurationSelection)
    {
        return contractDurationSelection == null ? null : GetSelectedContractDuration(contractDurationSelection.SelectedInd);
    }

    /// <summary>
    /// Index 0 is "all" (null). Index k returns the k-th name of ConfigContracts.DurationNames, so
    /// index 1 gives the first; an index past the end gives null.
    /// </summary>
    public static string GetSelectedContractDuration(int selectedInd)
    {
        if (selectedInd == 0)
        {
            return null;
        }

        int currInd = 0;
        foreach (string contractDuration in ConfigContracts.DurationNames)
        {
            if (currInd == selectedInd-1)
            {
                return contractDuration;
            }
            currInd++;
        }
        return null;
    }
}
