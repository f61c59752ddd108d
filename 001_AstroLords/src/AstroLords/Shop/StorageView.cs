/*
 * Builds and refreshes a Unity storage panel listing what a player holds on a base: countable
 * resources and shells on one grid, and cards on a second grid, picked by the current
 * ProductCategory tab. Show stores the filters, ids and callbacks, subscribes as an observer of
 * the current player's models and does a first full rebuild. UpdateData is the observer entry
 * point for later refreshes. Each rebuild destroys the previous lots, slices the new list by page
 * when pagination is on, then either fills pooled slot views directly or hands the list to the
 * AppUtils endless-scroll helpers, which Update advances every frame together with the animated
 * minibot counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Zalderex.GameServices;

using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Base;

using Battle.Weapons;

using System.Linq;

using UnityEngine;

namespace AstroLords.Shop
{
    /// <summary>
    /// Implements IObserver so the current player's base, resource and card models can call
    /// UpdateData when they change.
    /// </summary>
    public class StorageView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Passed to the IndissolubleNumber constructor of the animated minibot counter.
        /// </summary>
        const float ChangeSpeed = 2f;

        /// <summary>
        /// Both ids start at -1, meaning nothing shown yet; Show compares the incoming ids with
        /// them to detect a switch of base or player.
        /// </summary>
        long _baseId = -1;
        long _playerId = -1;

        /// <summary>
        /// Last page drawn by OnPageChanged; -1 never equals a page index, so the first page event,
        /// even for page 0, is not skipped.
        /// </summary>
        int _prevShownPage = -1;

        /// <summary>
        /// Caller callbacks stored by Show; the OnItemDropped and OnItemClick wrappers below
        /// forward to them only while the matching flag is set.
        /// </summary>
        Action<DragDropContainer, ShopLot> _onItemDropped;
        Action<ShopLot> _onItemClick;
        bool _draggingEnabled;
        bool _clickingEnabled;

        /// <summary>
        /// The first two flags choose whether unused cards and cards in use are listed on the
        /// IMPROVE tab; _showOnlyShells keeps resource lots off the countable tabs.
        /// </summary>
        bool _showFreeCards;
        bool _showInUseCards;
        [SerializeField] bool _showOnlyShells;

        /// <summary>
        /// When non-null, counts and cards are read from this container instead of the player
        /// model, and Show skips the accessibility check.
        /// </summary>
        EntityContainer _entities;
        /// <summary>
        /// Set only once Show gets past the accessibility check; UpdateData and OnEnable do nothing
        /// until then.
        /// </summary>
        bool _dataExists;
        /// <summary>
        /// Passed into most lots created here, and in SetCountableItem it selects the ShopSlotView
        /// path.
        /// </summary>
        bool _isInShop;

        ProductCategory _tab;
        WeaponCategory _shellFilter;

        /// <summary>
        /// Lots drawn by the last endless-scroll card build; Update streams them each frame and
        /// ClearIdentifyables destroys them.
        /// </summary>
        List<ShopLot> _identifyableLots = new List<ShopLot>();

        /// <summary>
        /// Pooled views for the countable grid and the card grid; AppUtils.AdjustViewsCount grows
        /// or shrinks them to the needed count.
        /// </summary>
        List<StorageSlotView> _slotViewsCountable = new List<StorageSlotView>();
        List<StorageSlotView> _slotViewsIdentifyable = new List<StorageSlotView>();

        [SerializeField] UIDraggablePanel _storePanel;
        [SerializeField] StorageSlotView _countableItemViewPrefab;
        [SerializeField] ShopSlotView _identifiableViewPrefab;
        [SerializeField] GameObject _emptyStorageTip;
        [SerializeField] UILabel _asteroidName;
        [SerializeField] UILabel _minibotsCountAndCap;
        /// <summary>
        /// Set when Show switches to another base or player, passed to the counter's
        /// SetTargetValue, and cleared by the next UpdateIndissolables.
        /// </summary>
        bool _observedBaseChangedCurrLoop;

        /// <summary>
        /// Indicators shown while the displayed minibot count is moving up or down toward its
        /// target.
        /// </summary>
        [SerializeField] GameObject _minibotsIncrementing;
        [SerializeField] GameObject _minibotsDecrementing;

        [SerializeField] StorageSlotView _minibotsDraggablePrefab;
        /// <summary>
        /// Clone of _minibotsDraggablePrefab created on first need and then reused; only Init is
        /// repeated on later refreshes.
        /// </summary>
        [SerializeField] StorageSlotView _minibotsDraggable;
        [SerializeField] GameObject _minibotsDraggableParent;


        /// <summary>
        /// Displayed minibot count: UpdateData sets its target, and UpdateIndissolables steps it
        /// each frame, so the label moves toward the new value gradually.
        /// </summary>
        IndissolubleNumber _shownMinibots = new IndissolubleNumber(ChangeSpeed);

        [SerializeField] UIGrid _itemsGrid;

        // identifyables
        [SerializeField] UIGrid _identifyablesGrid;
        [SerializeField] PaginationView _pagination;
        /// <summary>
        /// Pagination is switched on only by an initial rebuild that sees at least this many lots.
        /// </summary>
        [SerializeField] int _paginationEnablingTreshold = 30;
        /// <summary>
        /// Lots per page; also the batch size handed to the endless-scroll helpers.
        /// </summary>
        [SerializeField] int _paginationPageSize = 5;
        /// <summary>
        /// When set, both grids are filled through AppUtils endless-scroll helpers and kept
        /// scrolling from Update; otherwise views are filled directly for the current page.
        /// </summary>
        [SerializeField] bool _endlessScrollEnabled;
        [SerializeField] UISprite _startScrollHlp;
        [SerializeField] UISprite _endScrollHlp;
        /// <summary>
        /// Scroll offsets passed by ref to the endless-scroll helpers, so their position persists
        /// across frames.
        /// </summary>
        int _currOffsetCountables;
        int _currOffsetIdentifiables;
        bool _paginationEnabled;

        /// <summary>
        /// Shared count-over-capacity label: shells on countable tabs, inventory items on IMPROVE.
        /// </summary>
        [SerializeField] UILabel shellsCountAndCap;
        [SerializeField] GameObject shellsCountAndCapParent;

        [SerializeField] UISprite improvesCountAndCapPic;
        [SerializeField] GameObject improvesParent;

        /// <summary>
        /// Overlay shown by ShowBaseNotAccessible; one of its two children explains why.
        /// </summary>
        [SerializeField] GameObject _notAccessibleParent;
        [SerializeField] GameObject _notEnoughAccessLevelParent;
        [SerializeField] GameObject _notOnBaseParent;

        [SerializeField] PopupListWithIcons _shellCategorySelection;
        [SerializeField] PopupListWithIcons _premiumShellSelection;

        [SerializeField] PopupListWithIcons _cardTypeSelection;
        [SerializeField] PopupListWithIcons _buffTypeSelection;

        /// <summary>
        /// Null means no restriction on that axis, so every card type or every buff type is listed.
        /// </summary>
        List<EntityType> _identifyableEntityTypeFilter;
        StatisticsConfigInfo _identifyableBuffTypeFilter;

        /// <summary>
        /// Handed to slot views so a drop reaches the caller's callback only while dragging is
        /// enabled.
        /// </summary>
        void OnItemDropped(DragDropContainer dropTarget, ShopLot lot)
        {
            if (_draggingEnabled)
            {
                _onItemDropped(dropTarget, lot);
            }
        }

        /// <summary>
        /// A click goes to the caller's callback when one was given; otherwise a countable lot
        /// opens the weapon info popup with its count and base, and a card lot opens the item info
        /// popup.
        /// </summary>
        void OnItemClick(ShopLot lot)
        {
            if (_clickingEnabled)
            {
                if (_onItemClick != null)
                {
                    _onItemClick(lot);
                }
                else
                {
                    ShopCountableLot countable = lot as ShopCountableLot;
                    if (countable != null)
                    {
                        WeaponInfoPopup.Show(lot.Type, countable.Count, _baseId, -1, false, _playerId);
                    }
                    else
                    {
                        ShopCardLot card = lot as ShopCardLot;
                        ShopItemInfoPopup.ShowInfoPopup(card);
                    }
                }
            }
        }

        /// <summary>
        /// Read-only model of the stored base for the stored player, or null when no player matches
        /// _playerId.
        /// </summary>
        IReadonlyBaseModel BaseModel
        {
            get { return PlayerModel.GetPlayer(_playerId) == null ? null : PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId); }
        }

        /// <summary>
        /// Counts one entity type, from the passed container if present, else from the player model
        /// for _baseId.
        /// </summary>
        int GetEntitiesCount(EntityType type)
        {
            return (_entities == null) ? PlayerModel.GetPlayer(_playerId).EntitiesCount(type, _baseId) : _entities.GetQuantityInEntityType(type);
        }

        /// <summary>
        /// Same source choice as the type overload, counted over a whole category.
        /// </summary>
        int GetEntitiesCount(EntityCategory category)
        {
            return (_entities == null) ? PlayerModel.GetPlayer(_playerId).EntitiesCountByCategoryOnBase(category, _baseId) : _entities.GetQuantityByCategory(category);
        }

        /// <summary>
        /// Cards to list as unused: the container's identifiables when one was passed, else the
        /// player's cards.
        /// </summary>
        IReadonlyCardsHolder Cards
        {
            get
            {
                return (_entities == null) ? PlayerModel.GetPlayer(_playerId).Cards : _entities.Identifiables;
            }
        }

        /// <summary>
        /// Rebinds the view to a base and player. The order matters: detach from the old models
        /// while the fields hold the old ids, store filters and callbacks, attach with the new ids,
        /// then rebuild. The first rebuild uses the passed card filters;
        /// InitIdentifyableFilters(true) at its end then sets both card filters to null.
        /// </summary>
        public void Show(List<EntityType> identifyableFilter, StatisticsConfigInfo buffTypeFilter, bool showFreeCards, bool showInUseCards, WeaponCategory shellFilter, ProductCategory tab, long baseId, long playerId, EntityContainer entities, bool draggingEnabled, bool showCaptainNotOnBaseAnyway, Action<DragDropContainer, ShopLot> onItemDropped, bool pressingEnabled, Action<ShopLot> onItemClick, bool isInShop)
        {
            // Runs while _baseId and _playerId still hold the previous values, so observers come
            // off the models they were added to.
            Unsubscribe();

            _entities = entities;
            _isInShop = isInShop;

            // Resolved from the arguments, since the fields still hold the previous ids at this
            // point.
            IReadonlyBaseModel baseModel = (PlayerModel.GetPlayer(playerId) == null) ? null : PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);

            // Inaccessible when the base is unknown, not inspected yet, or a battle has been
            // entered.
            bool baseAccessible = (baseModel != null && baseModel.Inspected && !BattleClient.BattleEntered);
            // Picks which explanation ShowBaseNotAccessible shows: not on base for the current
            // player, access level for anyone else.
            bool currPlayer = (playerId == PlayerModel.CurrPlayer.Id);

            // Storage is shown as blocked only when no entity container was passed and the base is
            // forced hidden, not accessible, or at or below BUILDINGS access. A passed container
            // always skips this check.
            if (_entities == null && (showCaptainNotOnBaseAnyway || !baseAccessible || baseModel.AccessLevel <= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.BUILDINGS))
            {
                ShowBaseNotAccessible(currPlayer);

                // Shrinks both view pools to zero so nothing drawn for a previous base stays under
                // the overlay.
                AppUtils.AdjustViewsCount(_slotViewsCountable, ItemsParent(true).gameObject, _countableItemViewPrefab, 0);

                if (ItemsParent(false) != null)
                {
                    AppUtils.AdjustViewsCount(_slotViewsIdentifyable, ItemsParent(false).GetGameObject(), _identifiableViewPrefab, 0);
                }

                // Leaves ids, filters and callbacks as they were and does not subscribe again.
                return;
            }


            _dataExists = true;


            if (_storePanel != null)
            {
                // The panel is reset before the rebuild, after it, and once more on the next frame
                // after this call's views exist.
                _storePanel.ResetPosition();
            }

            _clickingEnabled = pressingEnabled;

            _draggingEnabled = draggingEnabled;

            _onItemClick = onItemClick;
            _onItemDropped = onItemDropped;

            _identifyableEntityTypeFilter = identifyableFilter;
            _identifyableBuffTypeFilter = buffTypeFilter;
            _showFreeCards = showFreeCards;
            _showInUseCards = showInUseCards;
            _shellFilter = shellFilter;

            _tab = tab;

            // Only a real change of base or player raises the flag; re-showing the same base does
            // not.
            if (_baseId != baseId || _playerId != playerId)
            {
                _observedBaseChangedCurrLoop = true;
            }
            _baseId = baseId;
            _playerId = playerId;

            if (_countableItemViewPrefab != null)
            {
                // The template prefab is kept hidden so only its clones appear.
                _countableItemViewPrefab.gameObject.SetActive(false);
            }

            if (_notAccessibleParent != null)
            {
                _notAccessibleParent.SetActive(false);
            }

            // Must follow the id assignment because Subscribe reads _playerId and BaseModel.
            Subscribe();

            // Initial rebuild: page reset to 0, pagination re-decided, filter popups filled from
            // scratch.
            UpdateAll(true);
            UpdateMinibotsDraggable(true);
            InitShellsFilters(true);
            InitIdentifyableFilters(true);

            if (_storePanel != null)
            {
                _storePanel.ResetPosition();
            }

            // Deferred one frame so the reset also applies after views created in this call are in
            // place.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                if (_storePanel != null)
                {
                    _storePanel.ResetPosition();
                }
            });
        }

        // MonoBehaviour
        void OnEnable()
        {
            // Re-adds the observers dropped in OnDisable and redraws with the current page if Show
            // already succeeded.
            Subscribe();
            if (_pagination != null)
            {
                _pagination.OnPageChanged += OnPageChanged;
            }
            if (_dataExists)
            {
                UpdateAll(false);
            }
        }

        /// <summary>
        /// Detaches observers and the page handler, then destroys every lot; pooled views stay and
        /// are refilled on the next enable.
        /// </summary>
        void OnDisable()
        {
            Hide();
            if (_pagination != null)
            {
                _pagination.OnPageChanged -= OnPageChanged;
            }
            ClearAll();
        }

        /// <summary>
        /// Only detaches observers; nothing on screen changes.
        /// </summary>
        public void Hide()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Observes only when the shown player is the current player and the component is enabled,
        /// so another player's storage is not refreshed by model events.
        /// </summary>
        void Subscribe()
        {
            if (PlayerModel.CurrPlayer != null && _playerId == PlayerModel.CurrPlayer.Id && base.enabled)
            {
                if (BaseModel != null)
                {
                    BaseModel.AddResourceObserver(this);
                }
                PlayerModel.GetPlayer(_playerId).AddResourceObserver(this);
                PlayerModel.GetPlayer(_playerId).Cards.AddObserver(this);
            }
        }

        /// <summary>
        /// Same player check as Subscribe but without the enabled check, so it still detaches from
        /// inside OnDisable.
        /// </summary>
        void Unsubscribe()
        {
            if (PlayerModel.CurrPlayer != null && _playerId == PlayerModel.CurrPlayer.Id)
            {
                if (BaseModel != null)
                {
                    BaseModel.RemoveResourceObserver(this);
                }
                PlayerModel.GetPlayer(_playerId).RemoveResourceObserver(this);
                PlayerModel.GetPlayer(_playerId).Cards.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Compares list references, so a new list with the same entries still triggers a rebuild.
        /// </summary>
        public void UpdateFilter(List<EntityType> filter)
        {
            if (_identifyableEntityTypeFilter == filter)
            {
                return;
            }

            if (_storePanel != null)
            {
                _storePanel.ResetPosition();
            }

            _identifyableEntityTypeFilter = filter;
            // UpdateData(null) takes the UpdateAll(false) path, which keeps the current page and
            // pagination state.
            UpdateData(null);
        }

        /// <summary>
        /// Same pattern for the buff filter; equality is whatever the == operator gives for
        /// StatisticsConfigInfo.
        /// </summary>
        public void UpdateFilter(StatisticsConfigInfo buffTypeFilter)
        {
            if (_identifyableBuffTypeFilter == buffTypeFilter)
            {
                return;
            }

            if (_storePanel != null)
            {
                _storePanel.ResetPosition();
            }

            _identifyableBuffTypeFilter = buffTypeFilter;
            UpdateData(null);
        }

        /// <summary>
        /// Also used by OnPremiumOrCommonSelectionChange, where the tab carries the common or
        /// unique choice.
        /// </summary>
        public void UpdateFilter(ProductCategory tab)
        {
            if (_tab == tab)
            {
                return;
            }

            if (_storePanel != null)
            {
                _storePanel.ResetPosition();
            }

            _tab = tab;
            UpdateData(null);
        }

        /// <summary>
        /// Called by OnShellCategorySelectionChange; NONE means every weapon category.
        /// </summary>
        public void UpdateFilter(WeaponCategory countableFilter)
        {
            if (_shellFilter == countableFilter)
            {
                return;
            }

            if (_storePanel != null)
            {
                _storePanel.ResetPosition();
            }

            _shellFilter = countableFilter;
            UpdateData(null);
        }


        /// <summary>
        /// Unlike UpdateFilter(tab), this always rebuilds with initial true, so pagination and card
        /// filters reinitialise even when the tab is unchanged.
        /// </summary>
        public void UpdateTab(ProductCategory tab)
        {
            if (_tab != tab)
            {
                _storePanel.ResetPosition();
            }
            _tab = tab;

            UpdateAll(true);
        }

        /// <summary>
        /// Moves observers to another base with the same detach, store, attach order as Show, but
        /// without the accessibility check or the base-switch flag.
        /// </summary>
        public void UpdateAsteroid(long baseId, long playerId)
        {
            Unsubscribe();
            _baseId = baseId;
            _playerId = playerId;
            Subscribe();

            UpdateData(null);
        }

        /// <summary>
        /// Observer callback and common refresh path, ignored before Show succeeded or while
        /// disabled. A OneResourceObservable naming a concrete type refreshes only what that type
        /// touches; null or anything else rebuilds the whole tab.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            if (!_dataExists || !base.enabled)
            {
                return;
            }
            // Retargets the animated minibot count on every accepted update, whatever the change
            // was.
            _shownMinibots.SetTargetValue(GetEntitiesCount(EntityType.Minibot), _observedBaseChangedCurrLoop);

            OneResourceObservable resourceData = data as OneResourceObservable;

            if (resourceData == null || resourceData.Type == EntityType.None)
            {
                UpdateAll(false);
            }
            else
            {
                UpdateResource(resourceData.Type, resourceData.BaseId);
            }

            // Popups are refreshed with initial false so they keep their selection and only update
            // counts.
            UpdateBuffTypesComboboxVisibility();

            InitIdentifyableFilters(false);
            InitShellsFilters(false);
        }

        /// <summary>
        /// Minibot changes only refresh the separate minibot view; shell and card changes rebuild
        /// the tab; other types draw nothing new here.
        /// </summary>
        void UpdateResource(EntityType type, long baseId)
        {
            if (type == EntityType.Minibot)
            {
                UpdateMinibotsSeparateView();
            }
            else if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell || Entity.EntityTypeToCategory(type) == EntityCategory.Card)
            {
                UpdateAll(false);
            }
        }

        // general update (storage panel)
        void UpdateAll(bool initial)
        {

            if (_asteroidName != null)
            {
                _asteroidName.text = (BaseModel == null) ? "????" : BaseModel.Name;
            }

            // Tabs not listed here leave both grids as they were.
            switch (_tab)
            {
                case ProductCategory.BASIC:
                case ProductCategory.UNIQUE:
                case ProductCategory.ALL_SHELLS:
                case ProductCategory.ALL_COUNTABLES:
                    AddCountableStoreItems(initial, _tab);
                    break;
                case ProductCategory.IMPROVE:
                    AddImproveStoreItems(initial);
                    break;
            }

            UpdateShellsCountAndCap();
            UpdateMinibotsSeparateView();
            if (_storePanel != null && !_endlessScrollEnabled && initial)
            {
                _storePanel.ResetPosition();
            }

            if (initial)
            {
                InitIdentifyableFilters(initial);
            }
        }

        /// <summary>
        /// Redraws only when the page really changes, keeping page and pagination state via initial
        /// false.
        /// </summary>
        void OnPageChanged(int page)
        {
            if (_prevShownPage == page)
            {
                return;
            }
            UpdateAll(false);
            _prevShownPage = page;
        }

        /// <summary>
        /// Skips types with no count on BaseView2.ShownBase; the lot itself is counted in
        /// AddStoreItem.
        /// </summary>
        void AddStoreItemIfNeeded(EntityType type, List<ShopCountableLot> res)
        {
            int countOnBase = BaseView2.ShownBase.EntitiesCountOnBase(type);

            if (countOnBase <= 0)
            {
                return;
            }

            AddStoreItem(type, res);
        }

        /// <summary>
        /// Count here comes from _baseId on BaseView2.ShownPlayer; AddCountableStoreItems uses
        /// these lots only for their type and recounts with GetEntitiesCount.
        /// </summary>
        void AddStoreItem(EntityType type, List<ShopCountableLot> res)
        {
            int countOnBase = BaseView2.ShownPlayer.GetBaseModel(_baseId).EntitiesCountOnBase(type);
            ShopCountableLot lot = new ShopCountableLot(type, countOnBase, _isInShop);
            res.Add(lot);
        }

        /// <summary>
        /// Microchip is always added for BASIC and Minibot always for UNIQUE, other resources only
        /// when present; any other tab, such as ALL_SHELLS, gives an empty list.
        /// </summary>
        List<ShopCountableLot> GetResourceLotsInStoreTab(ProductCategory category)
        {
            List<ShopCountableLot> res = new List<ShopCountableLot>();

            switch (category)
            {
                case ProductCategory.BASIC:
                    AddStoreItem(EntityType.Microchip, res);
                    AddStoreItemIfNeeded(EntityType.Resource1, res);
                    AddStoreItemIfNeeded(EntityType.Resource2, res);
                    AddStoreItemIfNeeded(EntityType.Resource3, res);
                    AddStoreItemIfNeeded(EntityType.Resource4, res);
                    AddStoreItemIfNeeded(EntityType.Resource5, res);
                    AddStoreItemIfNeeded(EntityType.Resource6, res);
                    AddStoreItemIfNeeded(EntityType.Resource7, res);
                    AddStoreItemIfNeeded(EntityType.Resource8, res);
                    AddStoreItemIfNeeded(EntityType.Resource12, res);
                    AddStoreItemIfNeeded(EntityType.Resource13, res);
                    AddStoreItemIfNeeded(EntityType.Resource14, res);
                    AddStoreItemIfNeeded(EntityType.Resource15, res);
                    AddStoreItemIfNeeded(EntityType.Resource16, res);
                    AddStoreItemIfNeeded(EntityType.Resource17, res);
                    AddStoreItemIfNeeded(EntityType.Resource18, res);
                    AddStoreItemIfNeeded(EntityType.Resource19, res);
                    break;
                case ProductCategory.UNIQUE:
                    AddStoreItem(EntityType.Minibot, res);
                    AddStoreItemIfNeeded(EntityType.Resource9, res);
                    AddStoreItemIfNeeded(EntityType.Resource10, res);
                    AddStoreItemIfNeeded(EntityType.Resource11, res);
                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Builds the countable list: shells that pass the tab and weapon filter, with resource
        /// lots put in front. Each resource goes to index 0, so they come out reversed: on BASIC
        /// with Microchip, Resource1 and Resource2 present the list reads Resource2, Resource1,
        /// Microchip, then the shells.
        /// </summary>
        void AddCountableStoreItems(bool initial, ProductCategory category)
        {
            List<ShopCountableLot> lot = GetResourceLotsInStoreTab(category);//shows resources for current Tab
            List<ShopCountableLot> countableLots = GetShellLotsInStoreByType(category, _shellFilter);
            if (lot.Count > 0 && !_showOnlyShells)
            {
                foreach (ShopCountableLot l in lot)
                {
                    int count = GetEntitiesCount(l.Type);
                    // Minibot and Microchip lots are kept even at a count of 0; other resources
                    // need a positive count from the current source.
                    if (count > 0 || l.Type == EntityType.Minibot || l.Type == EntityType.Microchip)//Always show Minibots and Microchips
                    {
                        countableLots.Insert(0, new ShopCountableLot(l.Type, count, true));
                    }
                }
            }

            // The template lots have been copied into new lots, so they are destroyed here; the
            // copies live on in countableLots.
            foreach (ShopCountableLot l in lot)
            {
                l.Destroy();
            }

            // Page count covers resources and shells together.
            UpdatePagination(countableLots.Count, initial);

            // Sums item quantities, not lots; e.g. only a Microchip lot with count 0 gives 0, so
            // the empty tip still shows while that lot is listed.
            int shellsCount = 0;

            foreach (ShopCountableLot l in countableLots)
            {
                shellsCount += l.Count;
            }


            if (_emptyStorageTip != null)
            {
                _emptyStorageTip.SetActive(shellsCount == 0);
            }

            // Draws the list and stores it as _countableLots.
            AddShellsSeparatorToStore(countableLots);

        }

        /// <summary>
        /// The label shows the animated count, not the stored one, over the base's minibot
        /// capacity, then the draggable minibot slot is re-initialised.
        /// </summary>
        void UpdateMinibotsSeparateView()
        {
            if (_minibotsCountAndCap != null)
            {
                _minibotsCountAndCap.text = BaseModel == null ? "???/???" : string.Format("{0}/{1}", _shownMinibots.IntValue, BaseModel.GetStorageCapacity(EntityCategory.Minibot));
            }

            UpdateMinibotsDraggable(true);
        }

        /// <summary>
        /// Runs every frame from Update; the first call after Show clears the base-switch flag, so
        /// only UpdateData calls in between pass it as true.
        /// </summary>
        void UpdateIndissolables()
        {
            if (_observedBaseChangedCurrLoop)
            {
                _observedBaseChangedCurrLoop = false;
            }
            // While moving, the up or down indicator follows the shown value compared with the
            // target; the counter is stepped and the label redrawn each frame.
            if (_shownMinibots.IsChanging)
            {
                if (_minibotsIncrementing != null)
                {
                    _minibotsIncrementing.SetActive(_shownMinibots.IntValue < _shownMinibots.IntTargetValue);
                }
                if (_minibotsDecrementing != null)
                {
                    _minibotsDecrementing.SetActive(_shownMinibots.IntValue > _shownMinibots.IntTargetValue);
                }
                _shownMinibots.Update();
                UpdateMinibotsSeparateView();
            }
            else
            {
                if (_minibotsIncrementing != null)
                {
                    _minibotsIncrementing.SetActive(false);
                }
                if (_minibotsDecrementing != null)
                {
                    _minibotsDecrementing.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Creates the draggable minibot slot on first need and re-initialises it when forced;
        /// Update passes false, so per frame it acts only while the instance is missing.
        /// </summary>
        void UpdateMinibotsDraggable(bool force)
        {
            if (_minibotsDraggablePrefab == null)
            {
                return;
            }
            if (_minibotsDraggable == null || force)
            {
                _minibotsDraggablePrefab.gameObject.SetActive(false);

                if (_minibotsDraggable == null)
                {
                    _minibotsDraggable = NGUITools.AddChild(_minibotsDraggableParent, _minibotsDraggablePrefab.gameObject, false).GetComponent<StorageSlotView>();
                }
                _minibotsDraggable.gameObject.SetActive(true);
                // With no base model the slot stays active with whatever lot it had before.
                if (BaseModel != null)
                {
                    ShopCountableLot minibotLot = new ShopCountableLot(EntityType.Minibot, GetEntitiesCount(EntityType.Minibot), _isInShop);
                    _minibotsDraggable.Init(minibotLot, _draggingEnabled, OnItemDropped, OnItemClick);
                }
            }
        }

        /// <summary>
        /// Collects card lots in fixed groups, each gated by the free or in-use switch, the
        /// card-type filter and the buff filter, then sorts them, slices by page and draws them on
        /// the card grid.
        /// </summary>
        void AddImproveStoreItems(bool initial)
        {
            // add a card to a list depending on the category
            List<ShopLot> lots = new List<ShopLot>();

            if (_showFreeCards)
            {
                // A null type filter admits every group; otherwise only the listed entity types.
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Artifact))
                {
                    foreach (ArtefactModel card in Cards.GetArtifacts())
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Improve))
                {
                    foreach (ImproveModel card in Cards.GetImproves())
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Officer))
                {
                    List<OfficerModel> offs = Cards.GetOfficers().ToList();
                    // Unused officers are ordered by Duration, longest first, before the buff
                    // filter; the final sort below then reorders all lots.
                    offs.Sort((a, b) => b.Duration.CompareTo(a.Duration));

                    foreach (OfficerModel card in offs)
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            // In-use cards come from the player model even when a container was passed, and are
            // always created with true in place of _isInShop.
            if (_showInUseCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Artifact))
                {
                    foreach (ArtefactModel card in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Artifact))
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, true));
                        }
                    }
                }
            }

            if (_showInUseCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Improve))
                {
                    foreach (ImproveModel card in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Improve))
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, true));
                        }
                    }
                }
            }

            if (_showInUseCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Officer))
                {
                    foreach (OfficerModel card in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Officer))
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, true));
                        }
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Boss))
                {
                    foreach (BossCardModel card in Cards.GetBosses())
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.QuestCard))
                {
                    foreach (QuestCardModel card in Cards.GetQuestCards())
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Surprise))
                {
                    // Surprises form one countable lot with the total count, and are left out
                    // whenever any buff filter is set.
                    int surpriseCount = GetEntitiesCount(EntityType.Surprise);
                    if (surpriseCount > 0 && _identifyableBuffTypeFilter == null)
                    {
                        lots.Add(new ShopCountableLot(EntityType.Surprise, surpriseCount, _isInShop));
                    }
                }
            }

            if (_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Contract))
                {
                    foreach (ContractModel card in Cards.GetContracts())
                    {
                        if (_identifyableBuffTypeFilter == null || card.HasBuffsOfType(_identifyableBuffTypeFilter))
                        {
                            lots.Add(new ShopCardLot(card, _isInShop));
                        }
                    }
                }
            }

            // Card lots are ordered by CardHolderView.CompareCards; if either side is not a card
            // lot, comparing the is-null flags puts false before true, so countable lots such as
            // surprises go after every card.
            lots.Sort((lot1, lot2) => { var l1 = lot1 as ShopCardLot; var l2 = lot2 as ShopCardLot; return ((l1 == null) || (l2 == null)) ? (l1 == null).CompareTo(l2 == null) : CardHolderView.CompareCards(l1.Card, l2.Card); });

            UpdatePagination(lots.Count, initial);
            // add lot entities to store tab
            int start = 0;
            // Page slice, inclusive: with 12 lots, page size 5 and page 2, start is 10 and end is
            // 10 + min(5, 2) - 1 = 11.
            int end = lots.Count - 1;
            if (_paginationEnabled)
            {

                start = _pagination.CurrPage * _paginationPageSize;
                end = start + Mathf.Min(_paginationPageSize, lots.Count - start) - 1;
            }

            // Destroys the lots of the previous build in both lists before the new ones are drawn.
            ClearAll();

            if (!_endlessScrollEnabled)
            {
                // The countable grid is emptied because only cards show on this tab.
                AppUtils.AdjustViewsCount(_slotViewsCountable, ItemsParent(true).gameObject, _countableItemViewPrefab, 0);

                AppUtils.AdjustViewsCount(_slotViewsIdentifyable, ItemsParent(false).GetGameObject(), _identifiableViewPrefab, Mathf.Max(0, end - start + 1));
                for (int i = start; i <= end; i++)
                {
                    ShopLot lot = lots[i];
                    // View index i - start maps the page slice onto pool slots from 0.
                    _slotViewsIdentifyable[i - start].Init(lot, _draggingEnabled, _onItemDropped, _onItemClick);
                }
            }
            else
            {
                // Countable views are hidden rather than removed, so the pool can be reused when
                // the tab changes.
                foreach (StorageSlotView v in _slotViewsCountable)
                {
                    v.gameObject.SetActive(false);
                }

                _identifyableLots = lots;
                AppUtils.UpdateEndlessScrollItems(_identifyableLots, _slotViewsIdentifyable, SetIdentifyableItem, _identifiableViewPrefab, _storePanel, ItemsParent(false), ref _currOffsetIdentifiables, _paginationPageSize, ItemsParent(false).arrangement == UIGrid.Arrangement.Vertical, _startScrollHlp, _endScrollHlp);
            }

            if (_emptyStorageTip != null)
            {
                _emptyStorageTip.SetActive(lots.Count == 0);
            }

            // Reposition is deferred so the grid lays out after the views have been filled.
            MonoBehaviourInstance.RepositionAfterSmallDelay(ItemsParent(false));
        }

        /// <summary>
        /// Lots drawn on the countable grid; Update streams them in endless mode and
        /// ClearCountables destroys them.
        /// </summary>
        List<ShopCountableLot> _countableLots = new List<ShopCountableLot>();

        /// <summary>
        /// Per-frame endless-scroll step for the card grid, active only on the IMPROVE tab.
        /// </summary>
        void UpdateIdentifyables()
        {
            if (!_endlessScrollEnabled || _countableLots == null || _tab != ProductCategory.IMPROVE)
            {
                return;
            }

            AppUtils.UpdateEndlessScroll(_identifyableLots, _slotViewsIdentifyable, SetIdentifyableItem, _identifiableViewPrefab, _storePanel, ItemsParent(false), ref _currOffsetIdentifiables, _paginationPageSize, ItemsParent(false).arrangement == UIGrid.Arrangement.Vertical, false);
        }

        void SetIdentifyableItem(ShopLot model, StorageSlotView view)
        {
            view.Init(model, _draggingEnabled, _onItemDropped, _onItemClick);
        }

        /// <summary>
        /// Stacks transforms top to bottom at x 0, each below the previous by its widget bounds
        /// height; e.g. heights 40, 60 and 20 give y 0, -40 and -100.
        /// </summary>
        public static void PlaceItemsVertically(List<Transform> transforms)
        {
            float posY = 0;
            for (int i = 0; i < transforms.Count; i++)
            {
                Transform t = transforms[i];
                Bounds b = NGUIUtils.CalculateRelativeWidgetBounds(t);
                t.localPosition = new Vector3(0, posY, 0);
                posY -= b.size.y;
            }
            return;
        }

        UIGrid ItemsParent(bool countables)
        {
            return countables ? _itemsGrid : _identifyablesGrid;
        }

        /// <summary>
        /// Only an initial build decides whether pagination is on and resets to page 0; later calls
        /// keep both and only update the page count. E.g. 32 lots, threshold 30, page size 5:
        /// enabled with ceil(32 / 5) = 7 pages.
        /// </summary>
        void UpdatePagination(int itemsCount, bool initial)
        {
            if (_pagination == null)
            {
                return;
            }

            int page = _pagination.CurrPage;
            if (initial)
            {
                _paginationEnabled = itemsCount >= _paginationEnablingTreshold;
                _pagination.gameObject.SetActive(_paginationEnabled);
                page = 0;
            }

            if (_paginationEnabled)
            {
                _pagination.SetPagesCount(Mathf.CeilToInt((float)itemsCount / _paginationPageSize), page);
            }
        }

        /// <summary>
        /// Draws countable lots on the countable grid, the counterpart of the card drawing in
        /// AddImproveStoreItems: it empties the card grid, slices by page, destroys the previous
        /// lots and fills or streams the countable views.
        /// </summary>
        void AddShellsSeparatorToStore(List<ShopCountableLot> lots)
        {
            if (ItemsParent(false) != null)
            {
                AppUtils.AdjustViewsCount(_slotViewsIdentifyable, ItemsParent(false).GetGameObject(), _identifiableViewPrefab, 0);
            }

            int start = 0;
            int end = lots.Count - 1;
            if (_paginationEnabled)
            {
                start = _pagination.CurrPage * _paginationPageSize;
                end = start + Mathf.Min(_paginationPageSize, lots.Count - start) - 1;
            }

            // Runs before _countableLots is replaced, so the previous list's lots are destroyed
            // and the new ones are not.
            ClearAll();

            if (!_endlessScrollEnabled)
            {
                AppUtils.AdjustViewsCount(_slotViewsCountable, ItemsParent(true).gameObject, _countableItemViewPrefab, Mathf.Max(0, end - start + 1));
                for (int i = start; i <= end; i++)
                {
                    ShopLot lot = lots[i];
                    StorageSlotView v = _slotViewsCountable[i - start];
                    v.gameObject.SetActive(true);
                    // Scale is reset on each reused view before it is filled.
                    v.transform.localScale = Vector3.one;
                    SetCountableItem(lot, v);
                }

                if (ItemsParent(true) != null)
                {
                    MonoBehaviourInstance.RepositionAfterSmallDelay(ItemsParent(true));
                }

                _countableLots = lots;
            }
            else
            {
                foreach (StorageSlotView v in _slotViewsIdentifyable)
                {
                    v.gameObject.SetActive(false);
                }

                _countableLots = lots;
                AppUtils.UpdateEndlessScrollItems(_countableLots, _slotViewsCountable, SetCountableItem, _countableItemViewPrefab, _storePanel, ItemsParent(true), ref _currOffsetCountables, _paginationPageSize, ItemsParent(true).arrangement == UIGrid.Arrangement.Vertical, _startScrollHlp, _endScrollHlp);
            }
        }

        /// <summary>
        /// Per-frame endless-scroll step for the countable grid on every tab except IMPROVE.
        /// </summary>
        void UpdateCountables()
        {
            if (!_endlessScrollEnabled || _countableLots == null || _tab == ProductCategory.IMPROVE)
            {
                return;
            }

            AppUtils.UpdateEndlessScroll(_countableLots, _slotViewsCountable, SetCountableItem, _countableItemViewPrefab, _storePanel, ItemsParent(true), ref _currOffsetCountables, _paginationPageSize, ItemsParent(true).arrangement == UIGrid.Arrangement.Vertical, false);
        }

        /// <summary>
        /// In the shop the view is cast to ShopSlotView and gets the caller's callbacks directly
        /// plus the user-storage mode; elsewhere it gets this class's wrappers, which honour the
        /// drag and click flags.
        /// </summary>
        void SetCountableItem(ShopLot model, StorageSlotView view)
        {
            if (_isInShop)
            {
                var slotView = view as ShopSlotView;
                slotView.Init(model, _draggingEnabled, _onItemDropped, _onItemClick);
                slotView.ShowInUserStorage();
            }
            else
            {
                view.Init(model, _draggingEnabled, OnItemDropped, OnItemClick);
            }
        }

        /// <summary>
        /// ALL_COUNTABLES lists every type key of the passed container; other categories list every
        /// shell type. Zero counts are skipped, BASIC drops unique weapons, UNIQUE drops non-unique
        /// ones, and a shell filter other than NONE keeps only that weapon category, dropping types
        /// without weapon config.
        /// </summary>
        List<ShopCountableLot> GetShellLotsInStoreByType(ProductCategory category, WeaponCategory shellFilter)
        {
            IEnumerable<EntityType> types;
            if (category == ProductCategory.ALL_COUNTABLES)
            {
                types = _entities.Quantities.Keys;
            }
            else
            {
                types = System.Linq.Enumerable.Cast<EntityType>(Entity.ReturnAllEntityTypeByCategory(EntityCategory.Shell));
            }

            List<ShopCountableLot> res = new List<ShopCountableLot>();
            foreach (EntityType t in types)
            {
                int count = GetEntitiesCount(t);
                if (count == 0)
                { continue; }
                ShopCountableLot lot = new ShopCountableLot(t, count, _isInShop);

                WeaponConfigInfo info = WeaponConfig.Instance.GetConfig(t);
                if (category == ProductCategory.BASIC && info != null && info.unique)
                {
                    continue;
                }
                if (category == ProductCategory.UNIQUE && info != null && !info.unique)
                {
                    continue;
                }
                if (shellFilter != WeaponCategory.NONE && (info == null || info.category != shellFilter))
                {
                    continue;
                }
                res.Add(lot);
            }

            res.Sort(SortShells);
            return res;
        }

        /// <summary>
        /// Orders by weapon category, then shell sector, then entity type value, each compared as
        /// ints.
        /// </summary>
        int SortShells(ShopCountableLot item1, ShopCountableLot item2)
        {
            int item1Type = (int)ShellConfig.GetWeaponCategory(item1.Type);
            int item2Type = (int)ShellConfig.GetWeaponCategory(item2.Type);

            if (item1Type != item2Type)
            {
                return item1Type.CompareTo(item2Type);
            }

            int item1Sector = (int)ShellConfig.GetShellSector(item1.Type);
            int item2Sector = (int)ShellConfig.GetShellSector(item2.Type);

            if (item1Sector != item2Sector)
            {
                return item1Sector.CompareTo(item2Sector);
            }

            return item1.Type.CompareTo(item2.Type);
        }

        /// <summary>
        /// Shell tabs show stored shells against the base's shell capacity; IMPROVE shows inventory
        /// items against card capacity. Each branch shows its own widgets and hides the other's,
        /// but both write to the same label.
        /// </summary>
        void UpdateShellsCountAndCap()
        {
            int count;
            int cap;
            if (_tab != ProductCategory.IMPROVE)
            {
                count = GetEntitiesCount(EntityCategory.Shell);
                // Capacity is 0 without a base model, so any stored shell shows as over capacity.
                cap = BaseModel == null ? 0 : BaseModel.GetStorageCapacity(EntityCategory.Shell);

                if (shellsCountAndCapParent != null)
                {
                    shellsCountAndCapParent.gameObject.SetActive(true);
                }

                if (improvesCountAndCapPic != null)
                {
                    improvesCountAndCapPic.gameObject.SetActive(false);
                }

                if (improvesParent != null)
                {
                    improvesParent.gameObject.SetActive(false);
                }
            }
            else
            {
                count = PlayerModel.GetPlayer(_playerId).CurrInventoryItemsCount;
                cap = PlayerModel.GetPlayer(_playerId).CurrCardsCapacity;

                if (shellsCountAndCapParent != null)
                {
                    shellsCountAndCapParent.gameObject.SetActive(false);
                }

                if (improvesCountAndCapPic != null)
                {
                    improvesCountAndCapPic.gameObject.SetActive(true);
                }

                if (improvesParent != null)
                {
                    improvesParent.gameObject.SetActive(true);
                }
            }

            string capFormat;

            // A count over capacity gets an extra colour tag around the number; e.g. 12 against 10
            // wraps 12 in it, then the separator and 10.
            if (count <= cap)
            {
                capFormat = "{0}[FF9900]/[-] {1}";
            }
            else
            {
                capFormat = "[FF9A9A]{0}[-][FF9900]/[-] {1}";
            }

            if (shellsCountAndCap != null)
            {
                shellsCountAndCap.text = string.Format(capFormat, count, cap);
            }
        }

        /// <summary>
        /// The overlay picks one reason: the current player sees the not-on-base child, anyone else
        /// the access-level child.
        /// </summary>
        void ShowBaseNotAccessible(bool currPlayersBase)
        {
            if (_notAccessibleParent != null)
            {
                _notAccessibleParent.SetActive(true);
            }

            if (_notEnoughAccessLevelParent != null)
            {
                _notEnoughAccessLevelParent.SetActive(!currPlayersBase);
            }

            if (_notOnBaseParent != null)
            {
                _notOnBaseParent.SetActive(currPlayersBase);
            }
        }

        /// <summary>
        /// Per-frame order: make sure the minibot slot exists, step the minibot counter, then
        /// advance both endless scrolls.
        /// </summary>
        void Update()
        {
            UpdateMinibotsDraggable(false);
            UpdateIndissolables();
            UpdateCountables();
            UpdateIdentifyables();
        }

        /// <summary>
        /// Builds the two shell filter popups from all shell lots, ignoring the current filter. The
        /// category popup follows Enum.GetValues order for WeaponCategory, which
        /// OnShellCategorySelectionChange relies on to map an index back to a category; initial
        /// sets full items, later calls only replace count texts.
        /// </summary>
        void InitShellsFilters(bool initial)
        {
            List<ShopCountableLot> allLots = GetShellLotsInStoreByType(ProductCategory.ALL_SHELLS, WeaponCategory.NONE);

            if (_shellCategorySelection != null)
            {
                List<string> icons = new List<string>();
                List<string> names = new List<string>();
                List<Func<string>> counts = new List<Func<string>>();
                int indexAll = -1;
                foreach (WeaponCategory cat in Enum.GetValues(typeof(WeaponCategory)))
                {
                    if (cat == WeaponCategory.NONE)
                    {
                        // NONE becomes the All entry, and its index is the default selection.
                        indexAll = names.Count;
                        names.Add(AstroLordsLocalization.getValue("ALL"));
                        icons.Add(string.Empty);
                    }
                    else
                    {
                        icons.Add(AtlasManager.GetWeaponCategoryPicName(cat));
                        names.Add(AstroLordsLocalization.GetWeaponCategoryName(cat));
                    }
                    AddToCounts(allLots, counts, cat, true, true);
                }
                if (initial)
                {
                    _shellCategorySelection.SetItems(icons, null, names, counts, indexAll);
                }
                else
                {
                    _shellCategorySelection.SetSecondaryTexts(counts);
                }
            }

            if (_premiumShellSelection != null)
            {
                List<string> names = new List<string>();
                List<Func<string>> counts = new List<Func<string>>();

                names.Add(AstroLordsLocalization.getValue("ALL"));
                names.Add(AstroLordsLocalization.getValue("SHOP_TAB_BASE"));
                names.Add(AstroLordsLocalization.getValue("SHOP_TAB_UNIQUE"));

                // Index 0 counts all, 1 only common and 2 only unique, matching the names above
                // and OnPremiumOrCommonSelectionChange.
                AddToCounts(allLots, counts, WeaponCategory.NONE, true, true);
                AddToCounts(allLots, counts, WeaponCategory.NONE, true, false);
                AddToCounts(allLots, counts, WeaponCategory.NONE, false, true);

                if (initial)
                {
                    _premiumShellSelection.SetItems(null, null, names, counts, 0);
                }
                else
                {
                    _premiumShellSelection.SetSecondaryTexts(counts);
                }
            }


            // These lots only feed the counts; they are destroyed once the popups have their count
            // functions.
            foreach (ShopCountableLot l in allLots)
            {
                l.Destroy();
            }
        }

        /// <summary>
        /// Appends a function that counts lots, not item quantities, matching the category (NONE
        /// matches all) and the common and unique switches; types without weapon config are never
        /// counted. The count is computed each time the popup asks.
        /// </summary>
        void AddToCounts(List<ShopCountableLot> allLots, List<Func<string>> counts, WeaponCategory category, bool calcCommon, bool calcUnique)
        {
            counts.Add(
                () =>
                {
                    int cnt = 0;
                    foreach (ShopCountableLot l in allLots)
                    {
                        if (category != WeaponCategory.NONE && category != ShellConfig.GetWeaponCategory(l.Type))
                        { continue; }
                        WeaponConfigInfo info = WeaponConfig.Instance.GetConfig(l.Type);
                        if (info == null)
                        {
                            continue;
                        }
                        if (!calcCommon && !info.unique) { continue; }
                        if (!calcUnique && info.unique) { continue; }
                        cnt++;
                    }
                    return cnt.ToString();
                });
        }

        /// <summary>
        /// Walks the enum in the same order InitShellsFilters used; an index past the end leaves
        /// NONE.
        /// </summary>
        public void OnShellCategorySelectionChange()
        {
            int selInd = _shellCategorySelection.SelectedInd;
            int count = 0;
            WeaponCategory cat = WeaponCategory.NONE;
            foreach (WeaponCategory c in Enum.GetValues(typeof(WeaponCategory)))
            {
                if (count == selInd)
                {
                    cat = c;
                    break;
                }
                count++;
            }
            UpdateFilter(cat);
        }

        /// <summary>
        /// Index 0 or any other index maps to ALL_SHELLS.
        /// </summary>
        public void OnPremiumOrCommonSelectionChange()
        {
            int selInd = _premiumShellSelection.SelectedInd;
            var type = ProductCategory.ALL_SHELLS;
            if (selInd == 1)
            {
                type = ProductCategory.BASIC;
            }
            else if (selInd == 2)
            {
                type = ProductCategory.UNIQUE;
            }
            UpdateFilter(type);
        }

        /// <summary>
        /// With initial true both card filters go back to null before the popups are rebuilt.
        /// </summary>
        void InitIdentifyableFilters(bool initial)
        {
            if (initial)
            {
                _identifyableEntityTypeFilter = null;
                _identifyableBuffTypeFilter = null;
            }

            CardsHolder holder = new CardsHolder();
            foreach (ShopLot l in _identifyableLots)
            {
                ShopCardLot cardLot = l as ShopCardLot;
                switch (l.Type)
                {
                    case EntityType.Artifact:
                        holder.Add(new ArtefactModel(-1, cardLot.Name));
                        break;
                    case EntityType.Officer:
                        holder.Add(new OfficerModel(-1, cardLot.Name, -1, -1, false));
                        break;
                    case EntityType.Improve:
                        holder.Add(new ImproveModel(-1, cardLot.Name, -1, -1, false));
                        break;
                    default:
                        holder.Add(new ContractModel(-1, -1, string.Empty));
                        break;
                }
            }
            // The selection popups are filled from the player model's cards, not from a passed
            // container.
            CardHolderView.InitSelection(PlayerModel.GetPlayer(_playerId).Cards, _cardTypeSelection, _buffTypeSelection, null, null, initial);
            UpdateBuffTypesComboboxVisibility();
        }

        /// <summary>
        /// The buff popup is shown only when CardHolderView.ContainsCardWithBuffs accepts the
        /// current card-type filter.
        /// </summary>
        void UpdateBuffTypesComboboxVisibility()
        {
            if (_buffTypeSelection != null)
            {
                _buffTypeSelection.gameObject.SetActive(CardHolderView.ContainsCardWithBuffs(_identifyableEntityTypeFilter));
            }
        }

        /// <summary>
        /// Rebuilds through UpdateFilter, which does nothing if the selected filter equals the
        /// current one.
        /// </summary>
        public void OnBuffsTypeSelectionChanged()
        {
            UpdateFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
        }

        /// <summary>
        /// If the new card types carry no buffs, the buff selection returns to index 0 and its
        /// filter is cleared directly, so the rebuild triggered below uses no buff filter.
        /// </summary>
        public void OnCardTypeSelectionChanged()
        {
            List<EntityType> filter = CardHolderView.GetCardTypeFilter(_cardTypeSelection);
            if (!CardHolderView.ContainsCardWithBuffs(filter))
            {
                _buffTypeSelection.SelectedInd = 0;
                _identifyableBuffTypeFilter = null;
            }

            UpdateFilter(filter);
        }

        /// <summary>
        /// Destroys every lot and empties the list; the list object itself is kept.
        /// </summary>
        void ClearCountables()
        {
            foreach (ShopCountableLot lot in _countableLots)
            {
                lot.Destroy();
            }
            _countableLots.Clear();
        }

        void ClearIdentifyables()
        {
            foreach (ShopLot lot in _identifyableLots)
            {
                lot.Destroy();
            }
            _identifyableLots.Clear();
        }

        /// <summary>
        /// Called by OnDisable and before each redraw, so lots never outlive the build that created
        /// them.
        /// </summary>
        void ClearAll()
        {
            ClearCountables();
            ClearIdentifyables();
        }
    }
}
