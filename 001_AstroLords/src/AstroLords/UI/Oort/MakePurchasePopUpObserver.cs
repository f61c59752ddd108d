/*
 * Drives the market buy popup for an existing lot. Show opens the prefab, and Init stores a
 * PurchasePopUpData, sets currentQuantity to the whole lot and fills the static labels and avatars
 * once. Plus/minus controls, typed amounts and the slider all change currentQuantity in whole
 * packs, and UpdateView writes it back to the input, total and slider. The
 * _programmaticalChangeEnabled flag stops the slider move made by UpdateView from being read back
 * as a player move. The purchase itself is handed to TradeController.
 */
using System;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords.UI.Oort {
public sealed class MakePurchasePopUpObserver : MonoBehaviour {
    private PurchasePopUpData GetData { get; set; }

    [SerializeField] private UIInput _input;
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private AvatarView _seller;
    [SerializeField] private UILabel _sellerAsterName;
    [SerializeField] private AvatarView _buyer;
    [SerializeField] private UILabel _buyerAsterName;
    [SerializeField] private UILabel _totalPrice;
    [SerializeField] private StorageSlotView _item;
    [SerializeField] private PlusMinusBehaviourWithAcceleration _incDecCount;
    [SerializeField] private UISlider _slider;
    private bool _programmaticalChangeEnabled;

    public static void Show(PurchasePopUpData data) {
        var popup = PopUpController.Instance.showPopUp("Market/MarketBuyPopup").GetComponent<MakePurchasePopUpObserver>();
        popup.Init(data);
    }

    void Awake() {
        if (_incDecCount != null) {
            _incDecCount.Subscribe(OnIncreaseQuantity, OnDecreaseQuantity, OnSetQuantity);
        }
    }

    private void Init(PurchasePopUpData data) {
        GetData = data;
        GetData.currentQuantity = GetData.info.quantity;
        if (_slider != null) {
            // The slider has one step per pack plus one for zero: a lot of 50 with packSize 10
            // gives 6 steps, 0 to 5 packs.
            _slider.numberOfSteps = (int)(GetData.info.quantity / GetData.packSize) + 1;
        }
        if(_titleLabel != null)
            _titleLabel.text = AstroLordsLocalization.getValue(data.info.IsLocal ? "OORT_TRADE_PURCHASE_LABEL" : "OORT_TRADE_GLOBAL_PURCHASE_LABEL");
        if(_item != null)
            _item.Init(new ShopCountableLot(data.info.type, (int)data.currentQuantity, false), false, null, null);
        if(_seller != null)
            _seller.SetUser(data.info.username);
        if(_sellerAsterName != null)
            _sellerAsterName.text = data.info.baseInfo.name;
        if(_buyer != null)
            _buyer.SetUser(PlayerModel.CurrPlayerName);
        if(_buyerAsterName != null)
            _buyerAsterName.text = data.buyerBaseName;
        UpdateView();
    }

    public void OnIncreaseQuantity(int delta) {
        GetData.currentQuantity += GetData.packSize * delta;
        UpdateView();
    }

    public void OnDecreaseQuantity(int delta) {
        GetData.currentQuantity -= GetData.packSize * delta;
        UpdateView();
    }

    public void OnSetQuantity(int quantity) {
        GetData.currentQuantity = GetData.packSize * (quantity / GetData.packSize);
        UpdateView();
    }

    public void OnSliderChanged()
    {
        // The flag is set only while UpdateView moves the slider, so the echo from that move is
        // ignored.
        if(_programmaticalChangeEnabled) return;
        // The step index counts packs, so step 3 with packSize 10 asks for 30 units.
        GetData.currentQuantity = _slider.IntValue()*GetData.packSize;
        UpdateView();
    }

    /// <summary>
    /// _input, _totalPrice and _slider are used without null checks here, so each must be assigned
    /// on the prefab.
    /// </summary>
    private void UpdateView() {
        _programmaticalChangeEnabled = true;
        if(!_input.selected) {
            _input.text = GetData.currentQuantity.ToString();
        }
        _totalPrice.text = GetData.totalPrice.ToString();
        // The slider takes a 0..1 fraction of the whole lot: 30 of 50 gives 0.6.
        _slider.sliderValue = (float)GetData.currentQuantity/ GetData.info.quantity;
        _programmaticalChangeEnabled = false;
    }

    public void OnProcessPurchase() {
        TradeController.Instance.OnProcessPurchase(GetData);
    }

    private void onPurchaseSuccess(Response response) {
        PopUpController.Instance.closePopup();
    }
}
}
