/*
 * Runs the market screen. On enable it fills the base dropdown and the product-filter dropdown.
 * User actions send buy, sell, cancel, auto-purchase, slot-limit and global-assortment requests
 * through the trade service. Each success handler patches the shared _model's market data and the
 * player's entity counts, then calls dataChanged so the view refreshes. Incoming sale and
 * auto-purchase notifications update matching lots in place; when no lot matches, and on every
 * service fault, the whole market is reloaded through GetMarket. Update runs each frame: it
 * reloads the market once MarketUpdateInterval client ticks have passed and refreshes the expiry
 * timers on the purchase tabs.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using UnityEngine;

namespace AstroLords.UI
{
  /// <summary>
  /// Контроллер рынка
  /// </summary>
  public class TradeController : BaseTypeSceneController<TradeModel, Oort.TradeView>
  {
    #region Properties

    /// <summary>
    /// Base dropdown whose items are filled in OnEnable in _model.PlayerBases order; its
    /// SelectedInd backs SelectedBaseInd.
    /// </summary>
    [SerializeField]
    private PopupListWithIcons _basesCombobox;

    /// <summary>
    /// Tab strip whose SelectedInd (0 to 3) chooses which lot list the filter counts read; a tab
    /// change refreshes those counts.
    /// </summary>
    [SerializeField]
    private TabButtonsView _tabs;

    public int SelectedBaseInd
    {
      get { return _basesCombobox.SelectedInd; }
      // Assigns only when the index differs, so writing the current index does not touch the
      // dropdown.
      set
      {
        if (_basesCombobox.SelectedInd == value)
          return;

        _basesCombobox.SelectedInd = value;
      }
    }

    /// <summary>
    /// Product filter where index 0 is "ALL" and index i of 1 or more maps to the i-th key of
    /// MarketConfig lotConfigs in enumeration order; may be null, in which case
    /// UpdateProductsFilter does nothing.
    /// </summary>
    [SerializeField]
    private PopupListWithIcons _productsFilterCombobox;

    private Oort.TradeUIController _uiController;

    /// <summary>
    /// Only one callback is held, so a second OnSellClick before the first reply replaces it;
    /// onSellSuccess invokes it with true and onSellFaultAction with false.
    /// </summary>
    private Action<bool> _onCreateSellingLotComplete;

    /// <summary>
    /// Client tick of the last market request; UpdateAutoRefresh compares it with
    /// MarketUpdateInterval.
    /// </summary>
    private long _lastUpdateClientTick;

    public static TradeController Instance { get; private set; }

    /// <summary>
    /// Optional overlay shown in OnEnable and hidden in onMarketLoaded, so it stays up until the
    /// first market data arrives.
    /// </summary>
    [SerializeField]
    private WaitingArrowWithBlackout _loadMarketWaiting;

    /// <summary>
    /// Parent objects of the remaining-time labels are shown only while their tab has purchase
    /// lots.
    /// </summary>
    [SerializeField]
    private GameObject _globalTabRemainingTimeParent;
    [SerializeField]
    private UILabel _globalTabRemainingTime;

    [SerializeField]
    private GameObject _localTabRemainingTimeParent;
    [SerializeField]
    private UILabel _localTabRemainingTime;

    /// <summary>
    /// Optional counter labels written by UpdateCounters; each is skipped when unassigned.
    /// </summary>
    [SerializeField]
    private UILabel _globalLotsCount;
    [SerializeField]
    private UILabel _localLotsCount;
    [SerializeField]
    private UILabel _sellingLotsCount;
    [SerializeField]
    private UILabel _autopurchaseLotsCount;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns false without further checks when ShowEnableStarbaseIfDisabled returns true.
    /// Otherwise returns true only when the shown base has a Market building that casts to
    /// IReadonlySwitchableBuildingModel and is not paused. A missing building, a failed cast or a
    /// paused market all raise the NoBasesWithMarket alert and return false.
    /// </summary>
    public static bool handleShowMarket()
    {
      if (Player.BaseView2.ShowEnableStarbaseIfDisabled())
      {
        return false;
      }
      IReadonlySwitchableBuildingModel marketModel = Player.BaseView2.ShownBase.GetBuildingByType(EntityType.Market) as IReadonlySwitchableBuildingModel;
      if (marketModel != null && !marketModel.Paused)
      {
        return true;
      }
      else
      {
        PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NoBasesWithMarket);
        return false;
      }
    }

    protected override void Init()
    {
      base.Init();
      // Creates the inner UI controller that the lot lists, base selection and filter actions are
      // delegated to.
      _uiController = InitInternalController<Oort.TradeUIController>();
      Instance = this;
      // Seeding the tick here makes the first automatic reload wait a full interval after Init.
      _lastUpdateClientTick = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ClientTick;
    }

    public override void OnEnable()
    {
      base.OnEnable();
      // Recomputes the buffed auto-purchase slot limit before the counters can show it.
      UpdateAutoPurchaseSlotsCount();

      if (_loadMarketWaiting != null)
      {
        _loadMarketWaiting.ShowWaiting();
      }

      //Update bases list
      List<string> spriteNames = new List<string>();
      List<string> labels = new List<string>();
      int index = 0;
      // Stays -1 when the shown base is not among PlayerBases, and is passed to SetItems as the
      // initial index unchanged.
      int initInd = -1;
      foreach (Domain.Base.ExtendedBaseInfo baseInfo in _model.PlayerBases)
      {
        labels.Add(baseInfo.BaseName);
        spriteNames.Add(AtlasManager.GetBaseIconPicName(baseInfo.Type));
        if (baseInfo.id == Player.BaseView2.ShownBaseId)
          initInd = index;

        index++;
      }

      // Arguments are sprites, no secondary sprites, labels, no count texts, and the initial
      // selection.
      _basesCombobox.SetItems(spriteNames, null, labels, null, initInd);

      //Select current base - it shows the Base Label
      _uiController.SelectBase(Player.BaseView2.ShownBase.Name);

      // initial = true builds the full filter item list; later calls only replace its count texts.
      UpdateProductsFilter(true);

      // Paired with the unsubscribe in OnDisable; without that pairing, repeated enables would
      // stack handlers.
      _tabs.OnTabChanged += OnTabChanged;
    }

    private void OnTabChanged(int tabInd)
    {
      UpdateProductsFilter(false);
    }

    public void UpdateAutoPurchaseSlotsCount()
    {
      // Starts from 0 and applies MARKET/AUTO_PURCHASE_SLOTS_LIMIT buffs for the current player
      // with no predicates. Destroy is called after reading Value; for example, buffs adding 3
      // give a limit of 3.
      Buffs.BuffableInt slotsLimit = new Buffs.BuffableInt(0, "MARKET/AUTO_PURCHASE_SLOTS_LIMIT", Player.PlayerModel.CurrPlayer.Id, new Buffs.PredicatesCollection());
      _model.AutoSlotsLimit = slotsLimit.Value;
      slotsLimit.Destroy();
    }

    /// <summary>
    /// Builds four parallel lists. Entry 0 is "ALL" with empty sprites and an EntityType.None
    /// counter, followed by one entry per lotConfigs key. This order must match the index mapping
    /// in OnProductFilterChanged. On the initial call the items are set with index 0 selected;
    /// otherwise only the count texts are swapped and the selection is kept.
    /// </summary>
    private void UpdateProductsFilter(bool initial)
    {
      if (_productsFilterCombobox == null)
        return;

      List<string> spriteNames = new List<string>();
      List<string> secondarySpriteNames = new List<string>();
      List<string> labels = new List<string>();
      List<Func<string>> counts = new List<Func<string>>();

      spriteNames.Add(string.Empty);
      secondarySpriteNames.Add(string.Empty);
      labels.Add(AstroLordsLocalization.getValue("ALL"));
      AddLotsCount(counts, EntityType.None);
      foreach (EntityType type in Domain.MarketConfig.Instance.lotConfigs.Keys)
      {
        spriteNames.Add(AtlasManager.GetEntityPicName(type));
        secondarySpriteNames.Add(AtlasManager.GetWeaponBubblePicName(type));
        labels.Add(AstroLordsLocalization.GetCountableTitle(type));
        AddLotsCount(counts, type);
      }

      if (initial)
      {
        _productsFilterCombobox.SetItems(spriteNames, secondarySpriteNames, labels, counts, 0);
      }
      else
      {
        _productsFilterCombobox.SetSecondaryTexts(counts);
      }
    }

    private void AddLotsCount(List<Func<string>> counts, EntityType product)
    {
      // The closure is stored, not run, so the count reflects the tab selected and the lot lists
      // at the moment the dropdown evaluates it.
      counts.Add(() =>
        {
          int count = 0;
          List<Domain.OortCloud.BaseTradeLotInfo> lots = null;
          // The switch covers tab indices 0 to 3. ConvertAll with an identity lambda converts each
          // typed lot list into a list of the common base lot type.
          switch (_tabs.SelectedInd)
          {
            case 0:
              lots = _uiController.GetAllPurchaseLots(false, true).ConvertAll<Domain.OortCloud.BaseTradeLotInfo>(x => x);
              break;
            case 1:
              lots = _uiController.GetAllPurchaseLots(true, false).ConvertAll<Domain.OortCloud.BaseTradeLotInfo>(x => x);
              break;
            case 2:
              lots = _uiController.GetAllSellingLots().ConvertAll<Domain.OortCloud.BaseTradeLotInfo>(x => x);
              break;
            case 3:
              lots = _uiController.GetAllAutoLots().ConvertAll<Domain.OortCloud.BaseTradeLotInfo>(x => x);
              break;
          }
          foreach (Domain.OortCloud.BaseTradeLotInfo lot in lots)
          {
            // EntityType.None counts every lot. For example, on tab 2 with 5 selling lots, 2 of
            // type X, "ALL" shows "5" and X shows "2".
            if (product == EntityType.None || lot.type == product)
            {
              count++;
            }
          }

          return count.ToString();
        });
    }

    /// <summary>
    /// Index 0 selects all products. Any other index is mapped back to a type by walking lotConfigs
    /// keys from 1, the same order UpdateProductsFilter used. For example, SelectedInd 2 picks the
    /// second key; an index past the last key leaves the type as None. The counts are refreshed
    /// afterwards because the selected product changed.
    /// </summary>
    public void OnProductFilterChanged()
    {
      if (_productsFilterCombobox.SelectedInd == 0)
      {
        _uiController.OnChooseAllResourcesClick();
      }
      else
      {
        EntityType entityType = EntityType.None;
        int i = 1;
        foreach (EntityType type in Domain.MarketConfig.Instance.lotConfigs.Keys)
        {
          if (i == _productsFilterCombobox.SelectedInd)
          {
            entityType = type;
            break;
          }
          i++;
        }

        Oort.TradeProductInfo product = new Oort.TradeProductInfo(entityType);
        _uiController.OnSelectNewProduct(product);
      }
      UpdateProductsFilter(false);
    }

    protected override void registerNotifications()
    {
      // Handlers must be the same method groups removed in unRegisterNotifications, or the service
      // keeps invoking this controller.
      Services.TradeService.OnTradeSaleNotificationRecieved += TradeSaleNotificationHandler;
      Services.TradeService.OnTradeAutoPurchaseNotificationRecieved += TradeAutoPurchaseNotificationHandler;
      base.registerNotifications();
    }

    protected override void unRegisterNotifications()
    {
      Services.TradeService.OnTradeSaleNotificationRecieved -= TradeSaleNotificationHandler;
      Services.TradeService.OnTradeAutoPurchaseNotificationRecieved -= TradeAutoPurchaseNotificationHandler;
      base.unRegisterNotifications();
    }

    protected override void OnConfigLoad()
    {
      base.OnConfigLoad();
    }

    public override void OnDisable()
    {
      // Clears the static Instance, which the response handler in SendUpdateGlobalMarketAssortment
      // dereferences.
      _tabs.OnTabChanged -= OnTabChanged;
      Instance = null;
      base.OnDisable();
    }

    public override void mainRequest()
    {
    }

    /// <summary>
    /// Removes the lot locally before the server answers. It comes out of the flat selling list and
    /// out of the first per-type list that contains it, and dataChanged lets the view drop it at
    /// once. Success returns the goods and decrements the selling count; a fault reloads the whole
    /// market through onFaultAction.
    /// </summary>
    public void OnCancelLotClick(Domain.OortCloud.SellingTradeLotInfo lot)
    {
      _model.CurrentMarket.sellingLots.Remove(lot);
      foreach (EntityType key in _model.Config.lotConfigs.Keys)
      {
        if (_model.CurrentMarket.sellingLotsMap.ContainsKey(key))
        {
          if (_model.CurrentMarket.sellingLotsMap[key].Contains(lot))
          {
            _model.CurrentMarket.sellingLotsMap[key].Remove(lot);
            break;
          }
        }
      }
      _model.CurrentMarketProperty.dataChanged();

      Services.AsyncToken token = Services.AppService.TradeService.TradeCancelMarketLot(_model.CurrentBase.id, lot.id, lot.type, lot.quantity);
      token.AddResponderWithCommand<Commands.OortCloud.TradeCancelMarketLotCommand>(onCancelLotSuccess, onFaultAction);
    }

    /// <summary>
    /// Same optimistic removal for an auto-purchase slot; on success the server-reported credits
    /// are returned and the auto-slot count drops.
    /// </summary>
    public void OnCancelAutoPurchaseLotClick(Domain.OortCloud.AutoTradeLotInfo slot)
    {
      _model.CurrentMarket.autoLots.Remove(slot);
      foreach (EntityType key in _model.Config.lotConfigs.Keys)
      {
        if (_model.CurrentMarket.autoLotsMap.ContainsKey(key))
        {
          if (_model.CurrentMarket.autoLotsMap[key].Contains(slot))
          {
            _model.CurrentMarket.autoLotsMap[key].Remove(slot);
            break;
          }
        }
      }
      _model.CurrentMarketProperty.dataChanged();

      Services.AsyncToken token = Services.AppService.TradeService.TradeCancelAutoPurchaseSlot(_model.CurrentBase.id, slot.id);
      token.AddResponderWithCommand<Commands.OortCloud.TradeCancelAutoPurchaseSlotCommand>(onCancelAutoPurchaseLotSuccess, onFaultAction);
    }

    /// <summary>
    /// A zero quantity is ignored silently. Credits are checked client-side against totalPrice. The
    /// request carries quantity, lot id, seller name, seller base id, buyer base id and type;
    /// balances change only in onPurchaseSuccess.
    /// </summary>
    public void OnProcessPurchase(Oort.PurchasePopUpData lot)
    {
      if (lot.currentQuantity == 0L)
        return;

      if (Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits) < lot.totalPrice)
      {
        PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughCredits);
        return;
      }

      Services.AsyncToken token = Services.AppService.TradeService.TradeMakePurchase(lot.currentQuantity, lot.info.id, lot.info.username, lot.info.baseInfo.id, _model.CurrentBase.id, lot.info.type);
      token.AddResponderWithCommand<Commands.OortCloud.TradeMakePurchaseCommand>(onPurchaseSuccess, onFaultAction);
    }

    public void OnSellClick(Oort.SalePopUpData data, Action<bool> onComplete)
    {
      if (data.currentQuantity == 0)
      {
        PopUpController.Instance.showAlertWithMessageKey("SHOP_EMPTY_SELLINNG_SLOT");
        if (onComplete != null)
          onComplete(false);

        return;
      }

      // The base must hold the sold amount plus the tax; for example, selling 100 with tax 5 needs
      // at least 105 on the base.
      if (model.CurrentBase.entityContainer.GetQuantityInEntityType(data.type) < data.currentQuantity + data.tax)
      {
        PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughtResourcesForPayTax);
        if (onComplete != null)
          onComplete(false);

        return;
      }

      // Stored only after both local checks pass; each local rejection reports false to onComplete
      // directly.
      _onCreateSellingLotComplete = onComplete;

      // PreSpoil's result overwrites data.currentQuantity, and that adjusted amount is what the
      // request sends.
      data.currentQuantity = SpoilingController.PreSpoil(data.currentQuantity, data.type, data.baseInfo.id);

      Services.AsyncToken token = Services.AppService.TradeService.TradeAddMarketLot(data.baseInfo.id, data.currentQuantity, data.currentPrice, data.type);
      token.AddResponderWithCommand<Commands.OortCloud.TradeAddMarketLotCommand>(onSellSuccess, onSellFaultAction);
    }

    /// <summary>
    /// Reports failure to the pending sell callback first, then runs the shared fault path that
    /// closes the popup and reloads.
    /// </summary>
    private void onSellFaultAction(Services.ServiceException exception)
    {
      if (_onCreateSellingLotComplete != null)
        _onCreateSellingLotComplete(false);

      onFaultAction(exception);
    }

    /// <summary>
    /// Only a zero quantity is rejected here; credits are deducted client-side in
    /// onMakeAutoPurchaseSuccess.
    /// </summary>
    public void OnMakeAutoPurchaseClick(Oort.AutoPurchasePopUpData data)
    {
      if (data.currentQuantity == 0L)
      {
        PopUpController.Instance.showAlertWithMessageKey("CHOOSE_DESIRED_QUANTITY_MESSAGE");
        return;
      }

      Services.AsyncToken token = Services.AppService.TradeService.TradeAddAutoPurchaseSlot(data.baseInfo.id, data.currentQuantity, data.currentPrice, data.type, data.packSize);
      token.AddResponderWithCommand<Commands.OortCloud.TradeAddAutoPurchaseSlotCommand>(onMakeAutoPurchaseSuccess, onFaultAction);
    }

    /// <summary>
    /// Refuses a base whose starbase switch is off and reselects the current base name in the UI. A
    /// market with level 0 triggers an asynchronous reload, but the method continues with local
    /// data. It sets the level from the Market building (0 when absent) and the capacity, then
    /// copies lot counts. Finally it resets the selected resource to the first product, which needs
    /// at least one lotConfigs key.
    /// </summary>
    public void selectBase(Domain.Base.ExtendedBaseInfo baseInfo)
    {
      IReadonlyBaseModel baseModel = Player.PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id);
      if (!baseModel.Starbase.Switch.Enabled)
      {
        PopUpController.Instance.showAlertWithMessageKey("STARBASE_DISABLED");
        _uiController.SelectBase(_model.CurrentBase.BaseName);
        return;
      }
      
      Domain.OortCloud.MarketData market = model.getMarketByBase(baseInfo.id);
      if (market.MarketLevel == 0)
      {
        GetMarket();
      }
      _model.CurrentBase = baseInfo;
      
      var marketBuilding = baseModel.GetBuildingByType(EntityType.Market);
      market.MarketLevel = marketBuilding != null ? marketBuilding.Level : 0;
      market.MarketCapacity = _model.getMarketCapacityBySelectedResource();
      
      _model.CurrentMarket = market;
      _model.InitialLotsLimitProperty.dataChanged();
      _model.AvailiableExtraLots = market.extraLots;

      if (_model.CurrentMarket != null)
      {
        _model.AutoSlotsCount = _model.CurrentMarket.autoLots.Count;
        _model.SellingSlotsCount = _model.CurrentMarket.sellingLots.Count;
        _model.LocalMarketLotsCount = _model.CurrentMarket.purchaseLotsLocal.Count;
        _model.GlobalMarketLotsCount = _model.CurrentMarket.purchaseLotsGlobal.Count;
      }

      _model.currentBaseSpriteName = AtlasManager.GetBaseIconPicName(baseInfo.Type);

      UpdateCurrentProducts();
      _model.selectedResource = _model.CurrentProducts[0].type;
      _uiController.OnChooseAllResourcesClick();
      UpdateCounters();
    }

    public void OnChooseAllResourcesClick()
    {
      _uiController.OnChooseAllResourcesClick();
    }

    /// <summary>
    /// Builds one product per lotConfigs key. Each title comes from the localization key
    /// weapons_{name}_TITLE, and each count is that entity on the current base.
    /// </summary>
    public void UpdateCurrentProducts()
    {
      List<Oort.TradeProductInfo> products = new List<Oort.TradeProductInfo>();
      foreach (EntityType key in _model.Config.lotConfigs.Keys)
      {
        string title = AstroLordsLocalization.getValue(string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(key)));
        string spriteName = AtlasManager.GetEntityPicName(key);

        products.Add(new Oort.TradeProductInfo(key, title, spriteName, Player.PlayerModel.CurrPlayer.GetBaseModel(_model.CurrentBase.id).EntitiesCountOnBase(key)));
      }
      _model.CurrentProducts = products;
      UpdateCounters();
    }

    /// <summary>
    /// With the all-products filter the UI controller rebuilds every list. Otherwise the flat lists
    /// are pointed at the per-type lists for selectedResource. These are the map's own list
    /// instances, so changes to one show in the other.
    /// </summary>
    public void UpdateLotLists()
    {
      UpdateCounters();
      if (_model.IsAllProductFilterEnabled)
      {
        _uiController.UpdateAllLotsLists();
      }
      else
      {
        Domain.OortCloud.MarketData market = _model.CurrentMarket;
        market.purchaseLots = GetLotsListByEntity(market.purchaseLotsMap, _model.selectedResource);
        market.sellingLots = GetLotsListByEntity(market.sellingLotsMap, _model.selectedResource);
        market.autoLots = GetLotsListByEntity(market.autoLotsMap, _model.selectedResource);
        _model.CurrentMarketProperty.dataChanged();
      }
    }

    /// <summary>
    /// Moves selectedResource by offset within CurrentProducts and wraps when the result falls
    /// outside the list. A negative offset wraps to the last item and a positive one to the first.
    /// For example, with 4 products at index 3, offset 1 or 2 both go to index 0; at index 0,
    /// offset -1 goes to index 3. If the current resource is not listed, Minerals is returned and
    /// the selection is left alone.
    /// </summary>
    public EntityType NextResource(int offset)
    {
      foreach (Oort.TradeProductInfo tradeProductInfo in _model.CurrentProducts)
      {
        if (tradeProductInfo.type == _model.selectedResource)
        {
          int index = _model.CurrentProducts.IndexOf(tradeProductInfo) + offset * 1;
          if (index >= 0 && index < _model.CurrentProducts.Count)
          {
            _model.selectedResource = _model.CurrentProducts[_model.CurrentProducts.IndexOf(tradeProductInfo) + offset * 1].type;
          }
          else if (offset < 0)
          {
            _model.selectedResource = _model.CurrentProducts[_model.CurrentProducts.Count - 1].type;
          }
          else
          {
            _model.selectedResource = _model.CurrentProducts[0].type;
          }

          return _model.selectedResource;
        }
      }
      return EntityType.Minerals;
    }

    /// <summary>
    /// Looks the lot up across the purchase maps of every player base. An unknown id forces a full
    /// reload. Otherwise the sold quantity is subtracted and the total recomputed from unit price
    /// times the remainder; for example, price 2.4 with 3 left gives 7.2, rounded to 7.
    /// </summary>
    private void TradeSaleNotificationHandler(Domain.TradeSaleNotification tradeNotification)
    {
      Domain.OortCloud.PurchaseTradeLotInfo lot = GetPurchaseLotById(tradeNotification.lotId);
      if (lot == null)
      {
        GetMarket();//sync
        return;
      }
      lot.quantity -= tradeNotification.Quantity;
      lot.totalPrice = Mathf.RoundToInt((float)lot.price * lot.quantity);
      lot.username = tradeNotification.lastBuyerUserName;
      _model.CurrentMarketProperty.dataChanged();
    }

    /// <summary>
    /// Same lookup for auto-purchase slots. The delivered quantity is added to purchasedQuantity
    /// rather than subtracted.
    /// </summary>
    private void TradeAutoPurchaseNotificationHandler(Domain.OortCloud.AutoPurchaseNotificationData tradeNotification)
    {
      Domain.OortCloud.AutoTradeLotInfo lot = GetAutoPurchaseSlotById(tradeNotification.slotId);
      if (lot == null)
      {
        GetMarket();//sync
        return;
      }
      lot.purchasedQuantity += tradeNotification.Quantity;
      lot.lastBuyerUsername = tradeNotification.lastBuyerUserName;
      _model.CurrentMarketProperty.dataChanged();
    }

    public void GetMarket()
    {
      // The tick is reset when the request is sent, not when it answers, so UpdateAutoRefresh does
      // not resend while a load is pending. No fault responder is attached.
      _lastUpdateClientTick = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ClientTick;

      Services.AppService.TradeService.TradeGetMarket().AddResponderWithCommand<Commands.OortCloud.TradeGetMarketCommand>(onMarketLoaded);
    }

    /// <summary>
    /// Returns the token so callers can attach their own responders after
    /// onExtraSlotLimitIncreased.
    /// </summary>
    public Services.AsyncToken IncreaseExtraLotLimit(int baseId)
    {
      return Services.AppService.TradeService.TradeIncreaseExtraSlotsQuantity(baseId).AddResponderWithCommand<Commands.OortCloud.TradeIncreaseExtraLotsQuantityCommand>(onExtraSlotLimitIncreased);
    }

    public void IncreaseAutoPurchaseSlotLimit()
    {
      Services.AppService.TradeService.TradeIncreaseAutoPurchaseSlotLimit().AddResponder(new Services.Responder(onAutoPurchaseSlotLimitIncreased));
    }

    /// <summary>
    /// Hides the loading overlay, merges the server data into the model's markets, then refreshes
    /// everything derived from the current market.
    /// </summary>
    private void onMarketLoaded(Commands.OortCloud.TradeGetMarketCommand command)
    {
      if(_loadMarketWaiting != null)
      {
        _loadMarketWaiting.Hide();
      }
      _model.ApplyDataToMarkets(command.data);
      UpdateMeliorsGUI();
    }

    /// <summary>
    /// Does nothing until a market is selected. Otherwise it recomputes capacity and extra lots,
    /// fires both property changes, rebuilds the lot lists, recopies the four lot counts and
    /// rewrites the counters.
    /// </summary>
    private void UpdateMeliorsGUI()
    {
      if (_model.CurrentMarket == null)
        return;

      _model.CurrentMarket.MarketCapacity = _model.getMarketCapacityBySelectedResource();
      _model.AvailiableExtraLots = _model.CurrentMarket.extraLots;
      _model.InitialLotsLimitProperty.dataChanged();
      _model.CurrentMarketProperty.dataChanged();

      UpdateLotLists();
      if (_model.CurrentMarket != null)
      {
        _model.AutoSlotsCount = _model.CurrentMarket.autoLots.Count;
        _model.SellingSlotsCount = _model.CurrentMarket.sellingLots.Count;
        _model.LocalMarketLotsCount = _model.CurrentMarket.purchaseLotsLocal.Count;
        _model.GlobalMarketLotsCount = _model.CurrentMarket.purchaseLotsGlobal.Count;
      }
      UpdateCounters();
    }

    private void onPurchaseSuccess(Commands.OortCloud.TradeMakePurchaseCommand command)
    {
      PopUpController.Instance.closePopup();

      // Searches only the purchased type's list in the current market, from the end so RemoveAt is
      // safe inside the loop.
      Domain.OortCloud.MarketData market = _model.getMarketByBase(_model.CurrentMarket.baseId);
      List<Domain.OortCloud.PurchaseTradeLotInfo> lots = market.purchaseLotsMap[command.type];
      for (int i = lots.Count - 1; i >= 0; i--)
      {
        if (lots[i].id == command.lotId)
        {
          // Charges round(quantity × unit price); for example, 3 units at 2.4 cost 7. The goods go
          // to command.playerBaseId.
          Player.PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, (int)Math.Round(command.quantity * (lots[i]).price));
          Player.PlayerModel.CurrPlayer.AddToEntitiesCount(command.type, (int)command.quantity, command.playerBaseId);

          // Buying the whole lot removes it. A partial buy reduces quantity and total by the
          // rounded cost of the bought part. When no id matches, no local balances change.
          if (lots[i].quantity == command.quantity)
          {
            lots.RemoveAt(i);
          }
          else
          {
            lots[i].quantity -= command.quantity;
            lots[i].totalPrice -= Mathf.RoundToInt((float)lots[i].price * command.quantity);
          }
          break;
        }
      }

      UpdateMeliorsGUI();
    }

    /// <summary>
    /// Same pattern in each static getter below: the config's initial value is wrapped in a
    /// buffable value keyed by a market path and filtered by player, base and category or type.
    /// Value is read, then Destroy is called before returning.
    /// </summary>
    public static int GetCapacity(long playerId, long baseId, EntityCategory soldCategory)
    {
      int initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().initialMarketCapacity;
      Buffs.BuffableInt capacity = new Buffs.BuffableInt(initialValue, "MARKET/CAPACITY", playerId, new Buffs.PredicatesCollection().AddBaseId((int)baseId).AddCategory(soldCategory));
      int ret = capacity.Value;
      capacity.Destroy();
      return ret;
    }

    public static int GetLotCapacity(long playerId, long baseId, EntityCategory soldCategory)
    {
      int initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().initialLotCapacity;
      Buffs.BuffableInt capacity = new Buffs.BuffableInt(initialValue, "MARKET/LOT/CAPACITY", playerId, new Buffs.PredicatesCollection().AddBaseId((int)baseId).AddCategory(soldCategory));
      int ret = capacity.Value;
      capacity.Destroy();
      return ret;
    }

    /// <summary>
    /// Starts from the per-type minPrice in lotConfigs and applies MARKET/MIN_PRICE buffs for that
    /// base and entity type.
    /// </summary>
    public static int GetMinPrice(long playerId, long baseId, EntityType soldEntity)
    {
      int initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().lotConfigs[soldEntity].minPrice;
      Buffs.BuffableInt capacity = new Buffs.BuffableInt(initialValue, "MARKET/MIN_PRICE", playerId, new Buffs.PredicatesCollection().AddBaseId((int)baseId).AddEntityType(soldEntity));
      int ret = capacity.Value;
      capacity.Destroy();
      return ret;
    }

    /// <summary>
    /// Starts from the per-type maxPrice in lotConfigs and applies MARKET/MAX_PRICE buffs for that
    /// base and entity type.
    /// </summary>
    public static int GetMaxPrice(long playerId, long baseId, EntityType soldEntity)
    {
      int initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().lotConfigs[soldEntity].maxPrice;
      Buffs.BuffableInt capacity = new Buffs.BuffableInt(initialValue, "MARKET/MAX_PRICE", playerId, new Buffs.PredicatesCollection().AddBaseId((int)baseId).AddEntityType(soldEntity));
      int ret = capacity.Value;
      capacity.Destroy();
      return ret;
    }

    /// <summary>
    /// Starts from initialLotsLimit and applies MARKET/LOTS_LIMIT buffs filtered by base only.
    /// </summary>
    public static int GetLotsLimit(long playerId, long baseId)
    {
      int initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().initialLotsLimit;
      Buffs.BuffableInt result = new Buffs.BuffableInt(initialValue, "MARKET/LOTS_LIMIT", playerId, new Buffs.PredicatesCollection().AddBaseId((int) baseId));
      int ret = result.Value;
      result.Destroy();
      return ret;
    }

    /// <summary>
    /// Float variant for the buffed tax rate, filtered by base only.
    /// </summary>
    public static float GetTax(long playerId, long baseId)
    {
      float initialValue = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().tax;
      Buffs.BuffableFloat result = new Buffs.BuffableFloat(initialValue, "MARKET/TAX", playerId, new Buffs.PredicatesCollection().AddBaseId((int) baseId));
      float ret = result.Value;
      result.Destroy();
      return ret;
    }

    private void onSellSuccess(Commands.OortCloud.TradeAddMarketLotCommand command)
    {
      PopUpController.Instance.closePopup();

      // packSize falls back to 1 for types without a lot config. The stored price is per unit; for
      // example, 50 per pack of 10 gives 5.0.
      int packSize = 1;
      if (Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().lotConfigs.ContainsKey(command.type))
      {
        packSize = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().lotConfigs[command.type].packSize;
      }
      double price = (double)command.price / packSize;

      _model.AddElementToMap(_model.CurrentMarket.sellingLotsMap, new Domain.OortCloud.SellingTradeLotInfo(command.lotId, price, command.quantity, command.type, string.Empty), command.type);
      float tax = Configs.ConfigController.Instance.getConfig<Domain.MarketConfig>().tax;
      string entityCategoryName = Entity.EntityCategoryToName(Entity.EntityTypeToCategory(command.type));

      Buffs.BuffableFloat result = new Buffs.BuffableFloat(tax, "MARKET/TAX", Player.BaseView2.ShownPlayer.Id, new Buffs.PredicatesCollection().AddBaseId(_model.CurrentBase.id));

      long baseId = command.baseId;
      int oldEntityCountInBase = Player.PlayerModel.CurrPlayer.GetBaseModel(baseId).EntitiesCountOnBase(command.type);
      // Removes the sold quantity plus the tax rounded up from that base. For example, 100 units
      // at a rate of 0.05 removes 105; at 0.051 the tax is 5.1, rounded up to 6, so 106.
      Player.PlayerModel.CurrPlayer.ChangeEntitiesCount(command.type, oldEntityCountInBase - command.quantity - Mathf.CeilToInt(command.quantity * result.Value), baseId);
      result.Destroy();

      // A lot created at or beyond the initial limit consumes one extra lot. For example, limit 5
      // with 5 already selling decrements extraLots for that base, and the shown count too when it
      // is the current base.
      if(_model.SellingSlotsCount >= _model.InitialLotsLimit)
      {
        Domain.OortCloud.MarketData market = _model.getMarketByBase(command.baseId);
        market.extraLots--;
        if(_model.CurrentBase.id == command.baseId)
        {
          _model.AvailiableExtraLots--;
        }
      }
      _model.SellingSlotsCount++;
      UpdateLotLists();
      // Invoked after the lists are rebuilt, so the caller sees the new lot already present.
      if(_onCreateSellingLotComplete != null)
      {
        _onCreateSellingLotComplete(true);
      }
      UpdateCurrentProducts();
    }

    private void onCancelLotSuccess(Commands.OortCloud.TradeCancelMarketLotCommand command)
    {
      // Returns the cancelled goods to the current base; the lot itself was already removed in
      // OnCancelLotClick.
      Player.PlayerModel.CurrPlayer.AddToEntitiesCount(command.type, (int)command.quantity, _model.CurrentBase.id);
      _model.SellingSlotsCount--;
      UpdateCurrentProducts();
    }

    private void onCancelAutoPurchaseLotSuccess(Commands.OortCloud.TradeCancelAutoPurchaseSlotCommand command)
    {
      Player.PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, command.returnedCreditsQuantity);
      _model.AutoSlotsCount--;
      UpdateCurrentProducts();
    }

    private void onMakeAutoPurchaseSuccess(Commands.OortCloud.TradeAddAutoPurchaseSlotCommand command)
    {
      PopUpController.Instance.closePopup();

      // Charges floor(quantity × price / packSize); for example, 25 units at 12 per pack of 10
      // charge floor(30) = 30.
      Player.PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, Mathf.FloorToInt(((float)command.quantity * (float)command.price) / command.packSize));
      // A slot that was fully filled on creation is not added to the lists or the count.
      if (command.purchasedQuantity == command.quantity)
        return;

      _model.AddElementToMap(_model.CurrentMarket.autoLotsMap, new Domain.OortCloud.AutoTradeLotInfo(command.slotId, command.pricePerUnit, command.quantity, command.type, 0L, string.Empty), command.type);
      _model.AutoSlotsCount++;
      UpdateLotLists();
    }

    /// <summary>
    /// Adds one extra lot to the target base's market. Deuterium is written to the shown base as
    /// the player's total deuterium minus the configured price.
    /// </summary>
    private void onExtraSlotLimitIncreased(Commands.OortCloud.TradeIncreaseExtraLotsQuantityCommand command)
    {
      Domain.OortCloud.MarketData market = _model.getMarketByBase(command.baseId);
      market.extraLots++;
      if(_model.CurrentBase.id == command.baseId)
      {
        _model.AvailiableExtraLots++;
      }

      int oldDeuteriumCountInBase = Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
      AppUtils.changeEntitiesCountOnBase(Player.BaseView2.ShownBaseId, EntityType.Deuterium, oldDeuteriumCountInBase - _model.Config.increasingExtraLotsQuantityPriceInDeuterium);
    }

    /// <summary>
    /// Raises the auto-purchase limit by one and charges deuterium in the same way as the extra-lot
    /// increase.
    /// </summary>
    private void onAutoPurchaseSlotLimitIncreased(Services.Response response)
    {
      _model.AutoSlotsLimit++;

      int oldDeuteriumCountInBase = Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
      AppUtils.changeEntitiesCountOnBase(Player.BaseView2.ShownBaseId, EntityType.Deuterium, oldDeuteriumCountInBase - _model.Config.increasingAutoPurchaseSlotLimitPriceInDeuterium);
    }

    /// <summary>
    /// Shared fault path: closes any open popup and reloads the market, which also replaces
    /// optimistic local edits.
    /// </summary>
    private void onFaultAction(Services.ServiceException exception)
    {
      PopUpController.Instance.closePopup();
      GetMarket();
    }

    /// <summary>
    /// Flattens the purchase lots of every player base's market and returns the first lot with the
    /// given id, or null when none matches.
    /// </summary>
    private Domain.OortCloud.PurchaseTradeLotInfo GetPurchaseLotById(int id)
    {
      List<Domain.OortCloud.MarketData> allMarkets = GetAllMarkets();
      if (allMarkets.Count == 0)
        return null;

      List<Domain.OortCloud.PurchaseTradeLotInfo> allLots = new List<Domain.OortCloud.PurchaseTradeLotInfo>();
      foreach (Domain.OortCloud.MarketData data in allMarkets)
      {
        if (data.purchaseLotsMap.Count == 0)
          continue;
        foreach (EntityType key in data.purchaseLotsMap.Keys)
        {
          if (data.purchaseLotsMap[key].Count == 0)
            continue;
          allLots.AddRange(data.purchaseLotsMap[key]);
        }
      }
      foreach (Domain.OortCloud.PurchaseTradeLotInfo purchaseTradeLotInfo in allLots)
      {
        if (purchaseTradeLotInfo.id == id)
          return purchaseTradeLotInfo;
      }
      return null;
    }

    /// <summary>
    /// Same flattened search over auto-purchase slots.
    /// </summary>
    private Domain.OortCloud.AutoTradeLotInfo GetAutoPurchaseSlotById(int id)
    {
      List<Domain.OortCloud.MarketData> allMarkets = GetAllMarkets();
      if (allMarkets.Count == 0)
        return null;

      List<Domain.OortCloud.AutoTradeLotInfo> allLots = new List<Domain.OortCloud.AutoTradeLotInfo>();
      foreach (Domain.OortCloud.MarketData data in allMarkets)
      {
        if (data.autoLotsMap.Count == 0)
          continue;
        foreach (EntityType key in data.autoLotsMap.Keys)
        {
          if (data.autoLotsMap[key].Count == 0)
            continue;
          allLots.AddRange(data.autoLotsMap[key]);
        }
      }
      foreach (Domain.OortCloud.AutoTradeLotInfo purchaseTradeLotInfo in allLots)
      {
        if (purchaseTradeLotInfo.id == id)
          return purchaseTradeLotInfo;
      }
      return null;
    }

    /// <summary>
    /// One market per player base, in PlayerBases order; with no bases the result is an empty list.
    /// </summary>
    private List<Domain.OortCloud.MarketData> GetAllMarkets()
    {
      List<Domain.OortCloud.MarketData> allMarkets = new List<Domain.OortCloud.MarketData>();
      foreach (Domain.Base.ExtendedBaseInfo playerBasis in _model.PlayerBases)
      {
        allMarkets.Add(_model.getMarketByBase(playerBasis.id));
      }

      if (allMarkets.Count == 0)
        return new List<Domain.OortCloud.MarketData>();

      return allMarkets;
    }

    /// <summary>
    /// Returns the map's own list, so changes through it change the map; a missing type yields a
    /// new, unattached empty list.
    /// </summary>
    public List<T> GetLotsListByEntity<T>(Dictionary<EntityType, List<T>> outMap, EntityType type)
    {
      if (!outMap.ContainsKey(type))
        return new List<T>();

      return outMap[type];
    }

    private void Update()
    {
      UpdateAutoRefresh();
      UpdateRemainingTime();
    }

    /// <summary>
    /// Reloads when strictly more than MarketUpdateInterval ticks have passed. GetMarket resets the
    /// tick, so this fires once per interval.
    /// </summary>
    private void UpdateAutoRefresh()
    {
      if (_lastUpdateClientTick + ConfigGeneralVisualization.Instance.MarketUpdateInterval < Assets.Scripts.AstroLords.Config.AppGlobalVariables.ClientTick)
      {
        GetMarket();
      }
    }

    /// <summary>
    /// Checks the deuterium price locally before asking for confirmation; the charge is applied
    /// only after a successful server response.
    /// </summary>
    public void OnUpdateGlobalMarketPressed()
    {
      if (Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < Domain.MarketConfig.Instance.GlobalMarketUpdatePrice)
      {
        PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
        return;
      }

      SpendingConfirmationPopup.Show(OnUpdateGlobalMarketConfirmed,
        AstroLordsLocalization.getValue("MARKET_UPDATE_QUESTION"),
        Domain.MarketConfig.Instance.GlobalMarketUpdatePrice,
        CurrencyType.DEUTERIUM);
    }

    private void OnUpdateGlobalMarketConfirmed(bool confirmed)
    {
      if (!confirmed)
      {
        return;
      }

      // Sends the request for the current base, with OnMarketUpdated as the result callback.
      SendUpdateGlobalMarketAssortment(_model.CurrentBase.id, OnMarketUpdated);
    }

    /// <summary>
    /// Shows the server error key when one is present, otherwise the success message.
    /// </summary>
    private void OnMarketUpdated(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
    {
      if (Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.GetError(responseData) != Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.None)
      {
        PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.GetError(responseData));
        return;
      }

      PopUpController.Instance.showAlertWithMessageKey("SHOP_ASSORTMENT_UPDATED");
    }

    /// <summary>
    /// Builds a MarketGlobalLotsUpdate command carrying baseId. On a response without an error it
    /// subtracts the deuterium price locally and reloads through the static Instance, so an enabled
    /// controller is expected. It then forwards both payloads to onResponse when one is given.
    /// </summary>
    public static void SendUpdateGlobalMarketAssortment(long baseId, NetworkCommands.SendToServerResponseDelegate onResponse)
    {
      Astrolords.Datatypes.CommandData requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.MarketGlobalLotsUpdate);
      requestData.SetLong("baseId", baseId);

      Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.SendToServer(requestData,
        (responseData, requestData_r) =>
        {
          if (Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.ShowErrorIfExists(responseData))
          {
            return;
          }

          Player.PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, Domain.MarketConfig.Instance.GlobalMarketUpdatePrice);
          Instance.GetMarket();

          if (onResponse != null)
          {
            onResponse(responseData, requestData_r);
          }
        }
      );
    }

    public void OnClosePressed()
    {
      PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Skipped until the model and a current market exist; it refreshes both purchase tabs every
    /// frame.
    /// </summary>
    private void UpdateRemainingTime()
    {
      if (_model == null
        || _model.CurrentMarket == null)
      {
        return;
      }

      UpdateRemainingTimeForTab(_globalTabRemainingTime, _globalTabRemainingTimeParent, _model.CurrentMarket.purchaseLotsGlobal);
      UpdateRemainingTimeForTab(_localTabRemainingTime, _localTabRemainingTimeParent, _model.CurrentMarket.purchaseLotsLocal);
    }

    /// <summary>
    /// With no parent object the label is left untouched. Otherwise the parent is shown only when
    /// lots exist, and the label shows the first lot's expireAt minus the server tick, formatted
    /// with 3 units.
    /// </summary>
    private void UpdateRemainingTimeForTab(UILabel remainingTimeLabel, GameObject parent, List<Domain.OortCloud.PurchaseTradeLotInfo> lots)
    {
      if (parent != null)
      {
        parent.SetActive(lots.Count > 0);

        if (lots.Count > 0)
        {
          remainingTimeLabel.text = (lots[0].expireAt - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
        }
        else
        {
          remainingTimeLabel.text = string.Empty;
        }
      }
    }

    /// <summary>
    /// The selling label adds the extra lots only when positive; for example, 3 selling, limit 5
    /// and 2 extra show "3/5+2", and no extra shows "3/5". The auto label shows count over limit,
    /// such as "1/3".
    /// </summary>
    private void UpdateCounters()
    {
      if (_globalLotsCount != null)
      {
        _globalLotsCount.text = _model.GlobalMarketLotsCount.ToString();
      }

      if (_localLotsCount != null)
      {
        _localLotsCount.text = _model.LocalMarketLotsCount.ToString();
      }

      if (_sellingLotsCount != null)
      {
        _sellingLotsCount.text = string.Format("{0}/{1}{2}",
          _model.SellingSlotsCount,
          _model.InitialLotsLimit,
          _model.AvailiableExtraLots > 0 ? "+" + _model.AvailiableExtraLots : string.Empty);
      }

      if (_autopurchaseLotsCount != null)
      {
        _autopurchaseLotsCount.text = string.Format("{0}/{1}",
          _model.AutoSlotsCount,
          _model.AutoSlotsLimit);
      }
    }

    #endregion Methods
  }
}
