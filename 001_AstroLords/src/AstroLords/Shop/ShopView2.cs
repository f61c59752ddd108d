/*
 * Runs the shop popup as a singleton. The static Show opens the prefab, picks the tab and
 * asteroid, and registers the view as an observer of the base, the player and the shop model; it
 * also opens the storage panel. Observer notifications only set a dirty flag, and the next Update
 * rebuilds tabs, discount count, asteroid list, price buff and lot slots in one pass. Buy, sell,
 * refresh and buy-all actions go through confirmation popups to the shop controller. Closing the
 * popup removes the same observers through OnHide.
 */
using AstroLords;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.UI;

namespace AstroLords.Shop {

  public class ShopView2 : PopupNoParameters, IObserver {
    [SerializeField]
    private DragDropContainer _shopDraggingTarget;
    [SerializeField]
    private DragDropContainer _storageDraggingTarget;

    /// <summary>
    /// Drag and drop is enabled only when both drop targets are assigned in the prefab; the flag is
    /// passed to storage and shop slots.
    /// </summary>
    private bool DragNDropEnabled {
      get {
        return _shopDraggingTarget != null && _storageDraggingTarget != null;
      }
    }
    
    /// <summary>
    /// Any drop refreshes the view, but only a drop onto the shop target opens the sell flow.
    /// </summary>
    private static void OnStorageItemDropped(DragDropContainer target, ShopLot lot) {
      Instance.UpdateAfterDragging();
      if (target != Instance._shopDraggingTarget) {
        return;
      }
      ShowSellPopup(lot);
    }
    private static void OnStorageItemPressed(ShopLot lot) {
      ShowSellPopup(lot);
    }

    /// <summary>
    /// Lots that cannot be sold in the shop, and countable lots with a zero count, open only the
    /// info popup; all others open the sell popup.
    /// </summary>
    private static void ShowSellPopup(ShopLot lot) {
      if (!ShopController2.CanBeSoldInShop(lot.Type)) {
        ShopItemInfoPopup.ShowInfoPopup(lot);
        return;
      }

      if (lot is ShopCountableLot && (lot as ShopCountableLot).Count == 0) {
        ShopItemInfoPopup.ShowInfoPopup(lot);
        return;
      }

      ShopSellLotPopup.Show(lot);
    }

    /// <summary>
    /// Mirror of the storage drop: only a drop onto the storage target opens the buy popup.
    /// </summary>
    private void OnShopItemDropped(DragDropContainer target, ShopLot lot) {
      Instance.UpdateAfterDragging();
      if (target != Instance._storageDraggingTarget) {
        return;
      }
      ShopBuyLotPopup.Show(lot);
    }
    private void OnShopItemClicked(ShopLot lot) {
      ShopBuyLotPopup.Show(lot);
    }


    /// <summary>
    /// Discount resource types whose count changes trigger a rebuild; shell types trigger one as
    /// well, through the category check in UpdateData.
    /// </summary>
    private static List<EntityType> _observedResources
      = new List<EntityType>() { EntityType.CreditsDiscount, EntityType.DeuteriumDiscount, EntityType.TritiumDiscount };

    //--------------------------------------------------------------------------
    //тут лежит в какую вкладку переключился игрок и, соотвественно, какие предметы нужно показывать
    [SerializeField]
    private GameObject _basicTabActiveParent;
    [SerializeField]
    private GameObject _uniqueTabActiveParent;
    [SerializeField]
    private GameObject _improvesTabActiveParent;

    [SerializeField] private UILabel _storageTitleLabel;
    [SerializeField] private UILabel _inventoryTitleLabel;

    /// <summary>
    /// The current tab decides which lots, default currency, refresh price and storage tab are
    /// shown.
    /// </summary>
    private ProductCategory _shownCategory;

    /// <summary>
    /// Stays false until the first tab press, so that press rebuilds even when it matches the tab
    /// Show chose.
    /// </summary>
    private bool _tabsInited = false;

    [SerializeField]
    private GameObject _basicTabShown;
    [SerializeField]
    private GameObject _uniqueTabShown;



    //--------------------------------------------------------------------------
    //УКАЗАТЕЛИ на Контролы:
    //список айтемов магазина для отображения, поиск в инспекторе по "Grid".
    [SerializeField]
    private UIDraggablePanel _shopPanel;
    [SerializeField]
    private UITable _shopItemsTable; // is added for new design to not c/p shelves arrangement logic
    [SerializeField]
    private UIGrid _shopItemsCountableGrid;
    [SerializeField]
    private UIGrid _shopItemsIdentifyableGrid;
    [SerializeField]
    private ShopSlotView _countableItemViewPrefab;
    [SerializeField]
    private ShopSlotView _identifiableViewPrefab;
    /// <summary>
    /// Pooled slot views, one list per lot kind; AddShopLots resizes one list and shrinks the other
    /// to zero.
    /// </summary>
    private List<ShopSlotView> _shopItemViewsCountable = new List<ShopSlotView>();
    private List<ShopSlotView> _shopItemViewsIdentifyable = new List<ShopSlotView>();

    [SerializeField]
    private GameObject _shopEmptyParent;



    //для отображения скидок:
    [SerializeField]
    private UILabel _availableDiscountLabel;
    [SerializeField]
    private UISprite _availableDiscountPic;


    //для отображения выбранной валюты:
    [SerializeField]
    private CurrencySelectionCombobox _currencySelection;


    //----------------------------------------------------------
    //для обновления ассортимента: цена и крутилка анимированная
    [SerializeField]
    private UILabel _updatePrice;
    [SerializeField]
    private WaitingArrowWithBlackout _updateWaiting;

    [SerializeField]
    private PopupListWithIcons _asteroidSelectionCombobox;
    /// <summary>
    /// Base ids in combobox order, rebuilt together with the list so that a selected index maps
    /// back to a base id.
    /// </summary>
    private List<long> _asteroidListIds;


    //тут лежит список предметов на складе, которые отображаем, указатели тоже есть
    [SerializeField]
    private StorageView _storage;

    [SerializeField]
    private WaitingArrowWithBlackout _buyAllWaiting;

    [SerializeField]
    private List<GameObject> _shopShown;
    [SerializeField]
    private List<GameObject> _storageShown;
    [SerializeField]
    private UIButtonTween _showStorageTweener;
    [SerializeField]
    private UIButtonTween _hideShopTweener;
    /// <summary>
    /// False shows the shop side and true shows the storage side.
    /// </summary>
    private bool _storageOrShopShown;

    /// <summary>
    /// Per-instance flag, so the mobile price-buff alert is attempted at most once per opened view.
    /// </summary>
    private bool _discountsAlertAlreadyShown = false;

    //----------------------------------------------------------
    // price buff (discount\increase)
    [SerializeField] private GameObject _priceBuffParent;
    [SerializeField] private UILabel _priceBuffTitle;
    [SerializeField] private UILabel _priceBuffVal;
    
    
    /// <summary>
    /// Здесь сидит singleton-instance.
    /// </summary>
    private static ShopView2 _instance;

    /// <summary>
    /// This flag is set when shop model has changed.
    /// On the next Update call we update all UI parts (shop items, discounts, etc.)
    /// </summary>
    private bool _changesExist;


    /// <summary>
    /// Notifications that are not a single-resource change, or carry no type, mark everything
    /// dirty. Typed changes count only for discount types and shell types, so other resource
    /// changes do not rebuild the shop.
    /// </summary>
    public void UpdateData(IObservable data) {
      OneResourceObservable shopData = data as OneResourceObservable;
      if (shopData == null || shopData.Type == EntityType.None) {
        _changesExist = true;
        return;
      }

      if (_observedResources.Contains(shopData.Type)
         || Entity.EntityTypeToCategory(shopData.Type) == EntityCategory.Shell) {
        _changesExist = true;
      }
    }

    /// <summary>
    /// Consumes the dirty flag at most once per frame, so several notifications in one frame cause
    /// one rebuild. While ShopModel2.Instance is null, the flag stays set until the model exists.
    /// </summary>
    private void Update() {
      if (_changesExist && ShopModel2.Instance != null) {
        _changesExist = false;
        // Currency selection is set up lazily on the first rebuild, using the current tab's
        // default currency.
        if (!_currencySelection.Inited) {
          InitCurrencySelection();
        }
        UpdateAll();
      }
    }


    //--------------------------------------------------------------------------
    // Singleton.
    public static ShopView2 Instance {
      get {
        return _instance;
      }
    }

    //--------------------------------------------------------------------------
    // Static Methods - все надо вызывать через них:

    /// <summary>
    /// Метод, чтобы удобно вызывать показ Магазина.
    /// </summary>
    public static void Show() {
      Show(shownTab: ProductCategory.BASIC);
    }
    public static void Show(ProductCategory shownTab) {
      Show(shownTab, BaseView2.ShownBaseId);
    }
    /// <summary>
    /// Tab, base and dirty flag are set before the direct Update call, so the first rebuild uses
    /// them. ShownAsteroidId is stored because OnHide must remove the same base observer that is
    /// added here.
    /// </summary>
    public static void Show(ProductCategory shownTab, long baseId) {
      _instance = PopUpController.Instance.showPopUp("Shop/ShopView").GetComponent<ShopView2>();
      _instance.transform.localScale = Vector3.one;
      _instance.ShownAsteroidId = baseId;
      _instance._shownCategory = shownTab;
      _instance._changesExist = true;
      // Calling Update directly draws the shop at once instead of a frame later, provided the shop
      // model already exists.
      _instance.Update();
      _instance.UpdateCurrencySelectionAfterTabChanged();
      PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).AddResourceObserver(_instance);
      PlayerModel.CurrPlayer.AddResourceObserver(_instance);
      InitWithModelInstance();

      // The storage panel opens on the same tab and base, with the drop and press callbacks that
      // lead to the sell flow.
      _instance._storage.Show(null, null, true, false, WeaponCategory.NONE, _instance._shownCategory, _instance.ShownAsteroidId, PlayerModel.CurrPlayer.Id, null, _instance.DragNDropEnabled, false, OnStorageItemDropped, true, OnStorageItemPressed, true);
      _instance._shopPanel.ResetPosition();
      ShopController2.Instance.SendUpdateRequest(null);
      _instance.ShowDiscountsAlertIfNeeded();
      // Each opening starts on the shop side.
      _instance._storageOrShopShown = false;
      _instance.UpdateShopStorageToggle();
    }

    private static void InitWithModelInstance() {
      ShopModel2.Instance.AddObserver(_instance);
    }

    public static void Hide() {
      PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Reached through OnPopupClosed; it hides the storage and removes the three observers that
    /// Show added, and does nothing if no view was ever shown.
    /// </summary>
    private static void OnHide() {
      if (_instance == null) {
        return;
      }
      if (_instance._storage != null) {
        _instance._storage.Hide();
      }
      // Uses the current ShownAsteroidId, which stays correct after an asteroid switch because
      // OnAsteroidSelectionChanged moves the registration.
      PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).RemoveResourceObserver(_instance);
      PlayerModel.CurrPlayer.RemoveResourceObserver(_instance);
      ShopModel2.Instance.RemoveObserver(_instance);
    }
    public void OnClosePressed() {
      Hide();
    }

    #region MonoBehaviours

    public override void OnDisable() {
      base.OnDisable();
    }

    public void OnPopupClosed() {
      OnHide();
    }

    /// <summary>
    /// Item prefabs sit in the hierarchy and are cloned by AdjustViewsCount, so they are hidden
    /// each time the view is enabled.
    /// </summary>
    public override void OnEnable() {
      base.OnEnable();
      _countableItemViewPrefab.gameObject.SetActive(false);
      _identifiableViewPrefab.gameObject.SetActive(false);
    }
    #endregion

    #region Update view - UI

    /// <summary>
    /// Full rebuild: tab markers and titles first, then discount count, asteroid list, tab layouts
    /// and price buff, and finally the lot slots and refresh price.
    /// </summary>
    private void UpdateAll() {
      _basicTabActiveParent.SetActive(_shownCategory == ProductCategory.BASIC);
      _uniqueTabActiveParent.SetActive(_shownCategory == ProductCategory.UNIQUE);
      _improvesTabActiveParent.SetActive(_shownCategory == ProductCategory.IMPROVE);
      
      if (_storageTitleLabel != null) {
        // The storage title shows on all tabs except Improves, where the inventory title shows
        // instead; both labels are optional.
        _storageTitleLabel.gameObject.SetActive(_shownCategory != ProductCategory.IMPROVE);  
      }

      if (_inventoryTitleLabel != null) {
        _inventoryTitleLabel.gameObject.SetActive(_shownCategory == ProductCategory.IMPROVE);  
      }
      
      UpdateAvailableDiscount();
      UpdateAsteroidSelectionCombobox();
      UpdateTabLayouts();
      UpdateProceBuff();
      UpdateTabContents();
    }

    public void OnBasicTabPressed() {
      OnTabButtonPressed(ProductCategory.BASIC);
    }
    public void OnUniqueTabPressed() {
      OnTabButtonPressed(ProductCategory.UNIQUE);
    }
    public void OnImprovesTabPressed() {
      OnTabButtonPressed(ProductCategory.IMPROVE);
    }
    public void OnTabButtonPressed(ProductCategory newShownCategory) {
      // Same tab after the first press is ignored.
      if (newShownCategory == _shownCategory && _tabsInited) {
        //Уже показан - ничего не делаем.
        return;
      }

      _tabsInited = true;
      _shownCategory = newShownCategory;
      // Currency is reset before UpdateAll, so the slots and discount label already use the new
      // tab's default.
      UpdateCurrencySelectionAfterTabChanged();
      UpdateAll();


      _storage.UpdateTab(_shownCategory);
      _shopPanel.ResetPosition();
    }

    private void UpdateTabLayouts() {
      if (_basicTabShown != null) {
        _basicTabShown.SetActive(_shownCategory == ProductCategory.BASIC);
      }
      if (_uniqueTabShown != null) {
        _uniqueTabShown.SetActive(_shownCategory == ProductCategory.UNIQUE);
      }
    }

    /// <summary>
    /// When a table is assigned, it holds both lot kinds; otherwise countable and identifyable lots
    /// go to separate grids.
    /// </summary>
    private IRepositionable ShopItemsParent(bool forCountables) {
      IRepositionable parent;
      if (_shopItemsTable != null) {
        parent = _shopItemsTable;
      }
      else if (forCountables) {
        parent = _shopItemsCountableGrid;
      }
      else {
        parent = _shopItemsIdentifyableGrid;
      }

      return parent;
    }

    private void UpdateTabContents() {
      UpdateShopTabContents();
      UpdateUpdateAssortmentPrice();
    }

    #region Shop Tab View
    private void UpdateShopTabContents() {
      switch (_shownCategory) {
        case ProductCategory.BASIC:
          AddBasicShopItems();
          break;
        case ProductCategory.UNIQUE:
          AddUniqueShopItems();
          break;
        case ProductCategory.IMPROVE:
          AddImproveShopItems();
          break;
      }
    }
    private void AddBasicShopItems() {
      AddShopLots(
        ShopModel2.Instance.basicsPermanent,
        ShopModel2.Instance.basicsDynamic);
    }

    private void AddUniqueShopItems() {
      AddShopLots(
        ShopModel2.Instance.uniquePermanent,
        ShopModel2.Instance.uniqueDynamic);
    }

    private void AddImproveShopItems() {
      AddShopLots(
        ShopModel2.Instance.improvesPermanent,
        ShopModel2.Instance.improvesDynamic,
        false);
    }

    /// <summary>
    /// Fills one slot list from two lot lists in order. With 3 lots in the first list and 2 in the
    /// second, slots 0-2 take the first list, slots 3-4 the second, and 5 slots remain. Does
    /// nothing when no parent is assigned.
    /// </summary>
    private void AddShopLots(List<ShopLot> basicLots, List<ShopLot> permanentLots, bool countables = true) {
      if (ShopItemsParent(countables) == null) {
        return;
      }

      ShopSlotView itemPrefab;
      List<ShopSlotView> tableItemList;
      if (countables) {
        itemPrefab = _countableItemViewPrefab;
        tableItemList = _shopItemViewsCountable;
        // Empties the identifyable views before filling countables, so switching from Improves to
        // another tab leaves no stale slots; the else branch does the reverse.
        AppUtils.AdjustViewsCount(
          _shopItemViewsIdentifyable, ShopItemsParent(true).GetGameObject(), itemPrefab, 0, true);
      } else {
        itemPrefab = _identifiableViewPrefab;
        tableItemList = _shopItemViewsIdentifyable;
        AppUtils.AdjustViewsCount(
          _shopItemViewsCountable, ShopItemsParent(false).GetGameObject(), itemPrefab, 0, true);
      }
      AppUtils.AdjustViewsCount(
        tableItemList, ShopItemsParent(countables).GetGameObject(), itemPrefab, basicLots.Count + permanentLots.Count, true);

      for (int i = 0; i < basicLots.Count; i++) {
        tableItemList[i].Init(
          basicLots[i], DragNDropEnabled, OnShopItemDropped, OnShopItemClicked);
      }
      for (int i = 0; i < permanentLots.Count; i++) {
        tableItemList[basicLots.Count + i].Init(
          permanentLots[i], DragNDropEnabled, OnShopItemDropped, OnShopItemClicked);
      }
      // Prices are shown in the selected currency for every slot after all lots are bound.
      for (int i = 0; i < tableItemList.Count; i++) {
        tableItemList[i].ShowSellingInShop(_currencySelection.SelectedCurrency);
      }

      MonoBehaviourInstance.RepositionAfterSmallDelay(ShopItemsParent(countables));

      if (_shopEmptyParent != null) {
        // The empty-shop placeholder is active only when both lot lists are empty.
        _shopEmptyParent.SetActive(basicLots.Count + permanentLots.Count == 0);
      }
    }

    private void UpdateCurrencyInShopTabContents() {
    }
    #endregion






    #region Discounts

    /// <summary>
    /// Shows how many discount items the player owns for the selected currency; for example,
    /// DEUTERIUM reads the DeuteriumDiscount count.
    /// </summary>
    private void UpdateAvailableDiscount() {
      EntityType discountType = GetDiscountTypeByCurrency(_currencySelection.SelectedCurrency);
      _availableDiscountLabel.text = PlayerModel.CurrPlayer.EntitiesCount(discountType).ToString();

      if (_availableDiscountPic != null) {
        _availableDiscountPic.spriteName = AtlasManager.GetCurrencyPicName(_currencySelection.SelectedCurrency);
        _availableDiscountPic.MakePixelPerfect();
      }
    }

    public static EntityType GetDiscountTypeByCurrency(CurrencyType currency) {
      switch (currency) {
        // Unlisted currencies fall through to CreditsDiscount, the same as CREDITS.
        default:
        case CurrencyType.CREDITS:
          return EntityType.CreditsDiscount;
        case CurrencyType.DEUTERIUM:
          return EntityType.DeuteriumDiscount;
        case CurrencyType.TRITIUM:
          return EntityType.TritiumDiscount;
      }
    }
    #endregion

    #region Currency Selection

    private void InitCurrencySelection() {
      _currencySelection.Init(GetDefaultCurrencyByTab(_shownCategory), null);
      UpdateAvailableDiscount();
    }

    /// <summary>
    /// Sets the tab default only when it differs from the current selection or the combobox is not
    /// yet initialised; otherwise the selection and the discount label are left as they are.
    /// </summary>
    private void UpdateCurrencySelectionAfterTabChanged() {
      CurrencyType defaultCurrenceType = GetDefaultCurrencyByTab(_shownCategory);
      if (defaultCurrenceType != _currencySelection.SelectedCurrency
          || !_currencySelection.Inited) {
        _currencySelection.SelectedCurrency = defaultCurrenceType;
        UpdateAvailableDiscount();
      }
    }

    /// <summary>
    /// BASIC defaults to credits; every other tab defaults to deuterium.
    /// </summary>
    private static CurrencyType GetDefaultCurrencyByTab(ProductCategory category) {
      return category == ProductCategory.BASIC
        ? CurrencyType.CREDITS
        : CurrencyType.DEUTERIUM;
    }

    //Метод Обработки сообщений - срабатывает, если игрок сам выбрал новую валюту из GUI.
    public void OnCurrencyChangedFromGUI() {
      UpdateTabContents();
      UpdateAvailableDiscount();
    }

    /// <summary>
    /// Setting the currency from code refreshes the slot prices and the discount count, the same as
    /// a GUI change.
    /// </summary>
    public CurrencyType SelectedCurrency {
      get {
        return _currencySelection.SelectedCurrency;
      }
      set {
        _currencySelection.SelectedCurrency = value;
        UpdateTabContents();
        UpdateAvailableDiscount();
      }
    }

    #endregion

    #region Update assortment

    private void UpdateUpdateAssortmentPrice() {
      // Only the deuterium part of the category's refresh price is shown, matching the deuterium
      // confirmation below.
      _updatePrice.text = ShopConfig.Instance.GetUpdateShopItemsPrice(_shownCategory).Deuterium.ToString();
    }

    //Метод Обработки сообщений - обновление ассортимента (после подтверждения)
    public void OnUpdateAssortmentPressed() {
      SpendingConfirmationPopup.Show(OnUpdateAssortmentConfirmPressed,
        AstroLordsLocalization.getValue("SHOP_UPDATE_PRODUCT_CONFIRM"),
        ShopConfig.Instance.GetUpdateShopItemsPrice(_shownCategory).Deuterium,
        CurrencyType.DEUTERIUM);
    }

    /// <summary>
    /// The spinner is shown on confirmation, and its Hide is passed as the request callback.
    /// </summary>
    private void OnUpdateAssortmentConfirmPressed(bool confirmed) {
      if (!confirmed) {
        return;
      }
      _updateWaiting.ShowWaiting();
      ShopController2.Instance.SendUpdateCategoryRequest(
        _shownCategory,
        _updateWaiting.Hide);
    }

    #endregion


    public long ShownAsteroidId { get; private set; }
    /// <summary>
    /// On the Improves tab the base picker is hidden and the id list is not rebuilt. Otherwise
    /// entries are numbered from 1, so two bases give "1:Name" and "2:Name". Level texts are empty
    /// strings, and the selected index comes from IndexOf, which is -1 if the shown base is
    /// missing.
    /// </summary>
    private void UpdateAsteroidSelectionCombobox() {
      if (_shownCategory == ProductCategory.IMPROVE) {
        _asteroidSelectionCombobox.gameObject.SetActive(false);
      }
      else {
        _asteroidSelectionCombobox.gameObject.SetActive(true);
        _asteroidListIds = new List<long>();
        List<string> astNames = new List<string>();
        List<string> astLvls = new List<string>();
        int ind = 1;
        foreach (AstroLords.Base.IReadonlyBaseModel baseModel in AstroLords.Player.PlayerModel.CurrPlayer.Bases) {
          astNames.Add(string.Format("{0}:{1}",
            ind,
            baseModel.Name));
          astLvls.Add(string.Empty);
          _asteroidListIds.Add(baseModel.Id);
          ind++;
        }
        _asteroidSelectionCombobox.SetItems(
          astLvls,
          null,
          astNames,
          null,
          _asteroidListIds.IndexOf(ShownAsteroidId));
      }
    }
    //Если игрок на открывающейся вью выбирает другой астероид из комбобокса...
    public void OnAsteroidSelectionChanged() {
      // selInd indexes the id list built by the last combobox rebuild. The base observer moves
      // from the old base to the new one before the rebuild, so OnHide later removes the right
      // registration.
      int selInd = _asteroidSelectionCombobox.SelectedInd;
      PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).RemoveResourceObserver(_instance);
      ShownAsteroidId = _asteroidListIds[selInd];
      PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).AddResourceObserver(_instance);
      UpdateAll();

      _storage.UpdateAsteroid(ShownAsteroidId, PlayerModel.CurrPlayer.Id);
    }


    #region Methods from inspector

    /// <summary>
    /// Показать инфопопап со скидками - для инспектора.
    /// </summary>
    public static void ShowDiscountInfoPopupStatic() {
      AstroLords.UI.GeneralInfoPopup.Show(
        AstroLordsLocalization.getValue("SHOP_DISCOUNT_INFO_TITLE"),
        AstroLordsLocalization.getValue("SHOP_DISCOUNT_INFO_DESCRIPTION"),
        "Sale_V"
        );
    }
    #endregion
    /// <summary>
    /// UpdateData(null) only sets the dirty flag, so the shop rebuilds on the next frame; the
    /// storage receives the same null notification.
    /// </summary>
    public void UpdateAfterDragging() {
      UpdateData(null);
      _storage.UpdateData(null);
    }
    #region Buy All

    public void OnBuyAllPressed() {
      // The price is computed once and captured by the lambda, so the checks after confirmation
      // use the same amount the player saw.
      EntityContainer price = ShopController2.GetBuyAllPrice(_shownCategory, _currencySelection.SelectedCurrency);
      SpendingConfirmationPopup.Show(
        (confirmed) => {
          OnBuyAllConfirmed(confirmed, price);
        },
        AstroLordsLocalization.getValue("SHOP_BUY_ALL_CONFIRMATION"),
        price
        );
    }
    private void OnBuyAllConfirmed(bool confirmed, EntityContainer price) {
      if (!confirmed) {
        return;
      }
      // Client-side checks run in order: credits, deuterium, tritium. The first shortfall shows
      // its alert and stops the request, and a currency with a zero price is not checked.
      if (price.Credits > 0
        && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits) < price.Credits) {
        PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughCredits);
        return;
      }
      if (price.Deuterium > 0
        && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < price.Deuterium) {
        PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
        return;
      }
      if (price.Tritium > 0
        && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium) < price.Tritium) {
        PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium);
        return;
      }

      // The spinner stays up until the controller callback runs, whatever its success value.
      _buyAllWaiting.ShowWaiting();
      ShopController2.Instance.SendBuyAllFromShopRequest(
        _shownCategory,
        _currencySelection.SelectedCurrency,
        ShownAsteroidId,
        (success) => {
          _buyAllWaiting.Hide();
        });
    }
    #endregion
    #region Shop Storage toggle
    public void OnShopStorageTogglePressed() {
      _storageOrShopShown = !_storageOrShopShown;
      UpdateShopStorageToggle();
    }
    /// <summary>
    /// Both object lists and both tweeners are optional; each one is set to the side that matches
    /// the flag.
    /// </summary>
    private void UpdateShopStorageToggle() {
      if (_shopShown != null) {
        foreach (GameObject go in _shopShown) {
          go.SetActive(!_storageOrShopShown);
        }
      }
      if (_storageShown != null) {
        foreach (GameObject go in _storageShown) {
          go.SetActive(_storageOrShopShown);
        }
      }
      if (_showStorageTweener != null) {
        _showStorageTweener.Play(_storageOrShopShown);
      }
      if (_hideShopTweener != null) {
        _hideShopTweener.Play(!_storageOrShopShown);
      }
    }
    #endregion


    public void ShowDiscountInfoPopup() {
      ShowDiscountInfoPopupStatic();
    }

    /// <summary>
    /// Runs only on mobile UI and only once per view. The flag is set before the buff lookup, so a
    /// view opened without a price buff never alerts later, even if one appears.
    /// </summary>
    private void ShowDiscountsAlertIfNeeded() {
      if (!AppGlobalVariables.MobileUI) {
        return;
      }
      if (_discountsAlertAlreadyShown) {
        return;
      }
      _discountsAlertAlreadyShown = true;
      Buff priceBuff = GetExistingPriceBuff();
      if (priceBuff == null) {
        return;
      }
      string title = priceBuff.Config.LocalizedTitle + " " + priceBuff.Config.GetBuffValue;
      AlertsManager.ShowAlert(title);
    }

    /// <summary>
    /// Returns the last buff whose config has a SHOP_OPERATION predicate, is named SHOP_PRICE and
    /// gives 0 for that predicate; returns null when none match.
    /// </summary>
    public static Buff GetExistingPriceBuff() {
      Buff priceBuff = null;
      foreach (Buff buff in PlayerModel.CurrPlayer.Buffs.GetBuffs()) {
        int indOperation = buff.Config.GetPredicateInd(BuffConfig.MacrosPredicate.SHOP_OPERATION);

        if (indOperation == -1
            || buff.Config.Name != "SHOP_PRICE"
            || buff.GetValueByMacrosPredicate(BuffConfig.MacrosPredicate.SHOP_OPERATION) != 0L) {
          continue;
        }

        priceBuff = buff;
      }
      return priceBuff;
    }

    /// <summary>
    /// The price buff panel is optional; it is hidden when no matching buff exists, and otherwise
    /// shows the buff's title and value.
    /// </summary>
    private void UpdateProceBuff() {
      if (_priceBuffParent == null) {
        return;
      }
      Buff priceBuff = GetExistingPriceBuff();
      if (priceBuff == null) {
        _priceBuffParent.SetActive(false);
      } else {
        _priceBuffParent.SetActive(true);
        _priceBuffTitle.text = priceBuff.Config.LocalizedTitle;
        _priceBuffVal.text = priceBuff.Config.GetBuffValue;
      }
    }

    #endregion
  }
}
