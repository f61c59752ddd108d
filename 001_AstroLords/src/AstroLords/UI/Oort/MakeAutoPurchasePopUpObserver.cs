/*
 * Drives the auto-purchase market popup: Show opens the prefab with an AutoPurchasePopUpData and
 * then calls Init, which fills the product combobox and draws the view. Plus/minus steps and typed
 * values change the data object held in GetData, and product picks replace it. UpdateView then
 * copies its values back to the widgets. Quantity moves only in whole packs, while price moves by
 * the raw delta. Product lists and selection come from the static helpers on
 * MakeSalePopUpObserver, and the final order goes to TradeController.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Shop;
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords.UI.Oort {
public sealed class MakeAutoPurchasePopUpObserver : MonoBehaviour {
    private AutoPurchasePopUpData GetData { get; set; }

    [SerializeField] private StorageSlotView _selectedProduct;
    [SerializeField] private EntityTypeView _selectedProduct2;
    [SerializeField] private UIInput _pricePerUnit;
    [SerializeField] private UILabel _packSize;
    [SerializeField] private PlusMinusBehaviourWithAcceleration _pricePlusMinus;
    [SerializeField] private UIInput _count;
    [SerializeField] private PlusMinusBehaviourWithAcceleration _countPlusMinus;
    [SerializeField] private UILabel _totalPrice;
    [SerializeField] private PopupListWithIcons _productsSelection;

    /// <summary>
    /// Init must run before OpenResourceSelectionWindow, because the selection window reads the
    /// base id from GetData. On mobile UI the resource picker opens at once.
    /// </summary>
    public static void Show(AutoPurchasePopUpData data) {
        var popup = PopUpController.Instance.showPopUpWithData("Market/MarketAutopurchasePopup", data)
                .GetComponent<MakeAutoPurchasePopUpObserver>();
        popup.Init(data);
        if(AppGlobalVariables.MobileUI) {
            popup.OpenResourceSelectionWindow();
        }
    }

    /// <summary>
    /// Each control is given its increase, decrease and set handlers, in that order.
    /// </summary>
    void Awake() {
        if (_pricePlusMinus != null) {
            _pricePlusMinus.Subscribe(OnIncreasePrice, OnDecreasePrice, OnSetPrice);
        }
        if(_countPlusMinus != null) {
            _countPlusMinus.Subscribe(OnIncreaseQuantity, OnDecreaseQuantity, OnSetQuantity);
        }
    }

    private void Init(AutoPurchasePopUpData data) {
        GetData = data;
        if(_productsSelection != null) {
            MakeSalePopUpObserver.InitProductsSelection(_productsSelection, data.baseInfo.id);
        }
        UpdateView();
    }

    private void UpdateView() {
        if (_selectedProduct != null) {
            _selectedProduct.Init(new ShopCountableLot(GetData.type, -1, false), false, null, null);
        }
        if(_selectedProduct2 != null) {
            _selectedProduct2.Init(GetData.type);
        }
        // An input the player is typing into is left alone, so a redraw does not overwrite the
        // text being edited.
        if(_pricePerUnit != null && !_pricePerUnit.selected) {
            _pricePerUnit.text = GetData.currentPrice.ToString();
        }
        if(_count != null && !_count.selected)  {
            _count.text = GetData.currentQuantity.ToString();
        }
        if(_totalPrice != null) {
            _totalPrice.text = GetData.totalPrice.ToString();
        }
        if(_packSize != null) {
            _packSize.text = GetData.packSize.ToString();
        }
    }

    private void OnSetPrice(int count) {
        GetData.currentPrice = count;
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

    public void OnIncreaseQuantity(int delta) {
        // Each step of delta adds delta whole packs: with packSize 10 and delta 3 the quantity
        // grows by 30.
        GetData.currentQuantity += GetData.packSize*delta;
        UpdateView();
    } 
    
    public void OnDecreaseQuantity(int delta) {
        GetData.currentQuantity -= GetData.packSize * delta;
        UpdateView();
    }

    public void OnSetQuantity(int quantity) {
        // Integer division rounds the typed amount down to whole packs: 27 with packSize 10 gives
        // 20. packSize must not be zero here.
        GetData.currentQuantity = GetData.packSize*(quantity/ GetData.packSize);
        UpdateView();
    }

    public void OnNextResourceClick()
    {
        // Asks whatever listens on the UI message receiver to move the popup to the next resource.
        // DontRequireReceiver keeps the call silent when nothing handles the message.
        AppFacade.UiSendMessageReceiver.SendMessage("updateAutoPurchasePopUp", 1, SendMessageOptions.DontRequireReceiver);
    }

    public void OnPrevResourceClick()
    {
        AppFacade.UiSendMessageReceiver.SendMessage("updateAutoPurchasePopUp", -1, SendMessageOptions.DontRequireReceiver);
    }

    public void OnSelectNewProduct(TradeProductInfo product)
    {
        // Builds a fresh data object for the new product on the same base. Values held in the old
        // object are not carried over.
        GetData = new AutoPurchasePopUpData(product.type,GetData.baseInfo);
        UpdateView();
    }

    public void OnProductComboboxSelectionChanged() {
        MakeSalePopUpObserver.OnProductIndSelected(_productsSelection.SelectedInd,prod => {
            GetData = new AutoPurchasePopUpData(prod, GetData.baseInfo);
            UpdateView();
        });
    }
    
    public void OpenResourceSelectionWindow() {
        MakeSalePopUpObserver.OpenTradeProductSelection(delegate(EntityType product) {
            if(product == EntityType.None) return;
            var _newProductInfo = new TradeProductInfo(product);
            OnSelectNewProduct(_newProductInfo);
        }, GetData.baseInfo.id);
    }

    public void OnMakeAutoPurchaseClick() {
        TradeController.Instance.OnMakeAutoPurchaseClick(GetData);
    }
}
}
