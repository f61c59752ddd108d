/*
 * Drives the market sell popup and also holds the static product-list helpers that the
 * auto-purchase popup reuses. Show opens the prefab, and Init stores a SalePopUpData, fills the
 * combobox and calls OnProductChanged. That sizes the count slider for the product before
 * UpdateView copies the data to the widgets. Quantity handlers move in whole packs and price
 * handlers by the raw delta, and the SalePopUpData setters clamp both. A product picked from the
 * combobox, the mobile window or OnSelectNewProduct replaces GetData with a new object for the
 * same base and reruns OnProductChanged. OnSellClick reads the inputs, remembers the price as the
 * default and sends the lot through TradeController behind a waiting overlay.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Shop;
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords.UI.Oort {
public sealed class MakeSalePopUpObserver : MonoBehaviour {
    private SalePopUpData GetData { get; set; }

    [SerializeField] private WaitingArrowWithBlackout _buySellWaiting;
    [SerializeField] private PlusMinusBehaviourWithAcceleration _incdecCount;
    [SerializeField] private PlusMinusBehaviourWithAcceleration _incdecPrizePerPack;
    [SerializeField] private UIInput _quantityInput;
    [SerializeField] private UIInput _priceInput;
    [SerializeField] private UILabel _priceTotal;
    [SerializeField] private UILabel _taxCount;
    [SerializeField] private UILabel _lotLimit;
    [SerializeField] private UILabel _packSize;
    [SerializeField] private StorageSlotView _resourceView;
    [SerializeField] private EntityTypeView _taxView;
    [SerializeField] private UISlider _countSlider;
    [SerializeField] private PopupListWithIcons _productsSelection;

    public static void Show(SalePopUpData data) {
        var popup = PopUpController.Instance.showPopUp("Market/MarketSellPopup").GetComponent<MakeSalePopUpObserver>();
        popup.Init(data);
        if(global::Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI) {
            popup.OpenResourceSelectionWindow();
        }
    }

    private void Init(SalePopUpData data) {
        GetData = data;
        if(_productsSelection != null) {
            InitProductsSelection(_productsSelection, data.baseInfo.id);
        }
        OnProductChanged();
    }

    private void OnProductChanged() {
        if (_packSize != null) {
            _packSize.text = GetData.packSize.ToString();
        }
        if(_countSlider != null) {
            // The slider covers 0 up to the packs that fit both stock and lot limit. With
            // getMinLimitQuantity 35 and packSize 10 there are 4 steps, and the handle starts on
            // 3, the largest sale.
            _countSlider.numberOfSteps = GetData.getMinLimitQuantity / GetData.packSize + 1;
            _countSlider.SetIntValue(GetData.getMinLimitQuantity / GetData.packSize);
        }
        UpdateView();
    }

    void Start() {
        if (_incdecCount != null) {
            _incdecCount.Subscribe(OnIncreaseQuantity, OnDecreaseQuantity, OnSetQuantity);
        }
        if(_incdecPrizePerPack != null) {
            _incdecPrizePerPack.Subscribe(OnIncreasePrice, OnDecreasePrice, OnSetPrice);
        }
    }

    private void UpdateView() {
        if(_quantityInput != null && !_quantityInput.selected)
            _quantityInput.text = GetData.currentQuantity.ToString();
        if(_resourceView != null)
            _resourceView.Init(new ShopCountableLot(GetData.type, GetData.currentQuantity, false), false, null, null);
        if(_lotLimit != null)
            _lotLimit.text = GetData.getLotLimit.ToString();
        if(_priceInput != null && !_priceInput.selected)
            _priceInput.text = GetData.currentPrice.ToString();
        if(_priceTotal != null)
            _priceTotal.text = GetData.totalPrice.ToString();
        if(_taxCount != null)
            _taxCount.text = GetData.tax.ToString();
        if(_taxView != null)
            _taxView.Init(GetData.type);
    }

    private void OnIncreaseQuantity(int delta) {
        GetData.currentQuantity += GetData.packSize * delta;
        UpdateView();
    }

    private void OnDecreaseQuantity(int delta) {
        GetData.currentQuantity -= GetData.packSize*delta;
        UpdateView();
    }

    /// <summary>
    /// Rounds down to whole packs: 27 with packSize 10 becomes 20 before the setter clamps it.
    /// </summary>
    private void OnSetQuantity(int quantity) {
        GetData.currentQuantity = GetData.packSize * (quantity / GetData.packSize);
        UpdateView();
    }

    public void OnIncreasePrice(int delta) {
        GetData.currentPrice += delta;
        UpdateView();
    }

    public void OnDecreasePrice(int delta) {
        GetData.currentPrice -= delta;
        UpdateView();
    }

    public void OnSetPrice(int price) {
        GetData.currentPrice = price;
        UpdateView();
    }

    public void OnSelectNewProduct(TradeProductInfo product) {
        GetData = new SalePopUpData(product.type, GetData.baseInfo);
        OnProductChanged();
    }
    
    public void OnProductComboboxSelectionChanged() {
        OnProductIndSelected(_productsSelection.SelectedInd,prod => {
            GetData = new SalePopUpData(prod, GetData.baseInfo);
            OnProductChanged();
        });
    }

    public void OnCountSliderChanged() {
        GetData.currentQuantity = _countSlider.IntValue()*GetData.packSize;
        UpdateView();
    }
    
    private void onPurchaseSuccess(AstroLords.Services.Response response) {
        _buySellWaiting.Hide();
        PopUpController.Instance.closePopup();
    }

    public void OnSellClick() {
        // int.Parse throws on text that is not a whole number. The parsed values still pass
        // through the clamping setters before use.
        GetData.currentPrice = int.Parse(_priceInput.text);
        GetData.currentQuantity = int.Parse(_quantityInput.text);
        // Saving before the request means the next SalePopUpData for the shown base and this
        // product starts from this price.
        MarketDefaultPricesManager.SetDefaultPrice(AstroLords.Player.BaseView2.ShownBaseId, GetData.type, GetData.currentPrice);
        // The overlay stays until OnCreateSellingLotCreated runs, which hides it whether or not
        // the lot was created.
        _buySellWaiting.ShowWaiting();
        TradeController.Instance.OnSellClick(GetData, OnCreateSellingLotCreated);
    }

    private void OnCreateSellingLotCreated(bool success)
    {
        _buySellWaiting.Hide();
    }
    
    public void OpenResourceSelectionWindow() {
        OpenTradeProductSelection(delegate(EntityType product) {
            // EntityType.None comes back when the picked index matches no product, and it leaves
            // the current product in place.
            if(product == EntityType.None) return;
            var _newProductInfo = new TradeProductInfo(product);
            OnSelectNewProduct(_newProductInfo);
        }, GetData.baseInfo.id);
    }

    #region Products selection

    /// <summary>
    /// Fills the combobox in the same product order that OnProductIndSelected walks, and preselects
    /// index 0.
    /// </summary>
    public static void InitProductsSelection(PopupListWithIcons combobox, long baseId) {
        List<string> icons;
        List<string> shellBubbles;
        List<string> texts;
        List<Func<string>> counts;
        GetTradeProductSelectionData(baseId, out icons, out shellBubbles, out texts, out counts);
        combobox.SetItems(icons, shellBubbles, texts, counts, 0);
    }

    private static void GetTradeProductSelectionData(long baseId,out List<string> icons, out List<string> shellBubbles,
                                                    out List<string> texts, out List<Func<string>> counts) {
        // The four lists are parallel: entry i of each one describes the i-th key of lotConfigs.
        icons = new List<string>();
        shellBubbles = new List<string>();
        texts = new List<string>();
        counts = new List<Func<string>>();
        var DisplayProductsList = AstroLords.Domain.MarketConfig.Instance.lotConfigs.Keys;
        foreach (var product in DisplayProductsList)
        {
            icons.Add(AtlasManager.GetEntityPicName(product));
            shellBubbles.Add(AtlasManager.GetWeaponBubblePicName(product));
            texts.Add(AstroLordsLocalization.GetCountableTitle(product));
            // The values are copied into loop locals so each count delegate captures its own base
            // and product. The delegates run later, so counts are read from the base model when
            // they are displayed.
            var currBaseId = baseId;
            var currProduct = product;
            counts.Add(delegate { return AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(currBaseId).EntitiesCountOnBase(currProduct).ToString(); });
        }
    }

    public static void OpenTradeProductSelection(Action<EntityType> selectedProduct, long baseId) {
        List<string> icons;
        List<string> shellBubbles;
        List<string> texts;
        List<Func<string>> counts;
        GetTradeProductSelectionData(baseId,out icons, out shellBubbles, out texts, out counts);
        var selectInd = -1;
        // The chosen index goes through OnProductIndSelected, so the caller's callback receives an
        // EntityType, not an index.
        ElementSelectionPopup.Show(icons, shellBubbles, texts, counts, null, selectInd, delegate(int ind){ OnProductIndSelected(ind, selectedProduct); }, true, "MobileIconsAtlas");
    }

    /// <summary>
    /// Maps an index back to a product by walking the lotConfigs keys in the same order used to
    /// build the lists. A negative index or one past the end yields EntityType.None, which is still
    /// passed to the callback.
    /// </summary>
    public static void OnProductIndSelected(int selectedInd, Action<EntityType> selectedProduct) {
        var type = EntityType.None;
        var i = 0;
        var DisplayProductsList = AstroLords.Domain.MarketConfig.Instance.lotConfigs.Keys;
        foreach (var product in DisplayProductsList) {
            if(i==selectedInd) {
                type = product;
                break;
            }
            i++;
        }
        selectedProduct(type);
    }
    #endregion Products selection
}
}
