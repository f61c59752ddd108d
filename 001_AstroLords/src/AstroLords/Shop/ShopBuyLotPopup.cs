/*
 * Shows a popup for buying one shop lot. Show opens the prefab and calls Init, which fills the
 * currency combobox, the prices, an item preview, the name, the description and any card buffs.
 * UpdatePrices reads three prices in the currency picked in _currencySelection and tints the
 * confirm button, and OnCurrencyChanged reruns it. OnOkPressed checks card capacity and passes the
 * discounted price to SpendingConfirmationPopup. That popup answers through BuyLot, which closes
 * this popup and sends the purchase for the asteroid ShopView2 shows. Every method reads _lot, so
 * Init must run first.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Shop
{
    public class ShopBuyLotPopup : BaseDataTypeObserverBehaviour<ShopLot>
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;
        [SerializeField] private UILabel _buffs;
        [SerializeField] private UIDraggablePanel _descriptionDraggable;
        [SerializeField] private GameObject _itemPrefabParent;
        [SerializeField] private UILabel _nominalPrice;
        [SerializeField] private UILabel _buffedPrice;
        [SerializeField] private GameObject _buffedParent;
        [SerializeField] private UILabel _discount;
        [SerializeField] private UILabel _priceWithDiscount;
        [SerializeField] private CurrencySelectionCombobox _currencySelection;
        [SerializeField] private UISprite _currencyIcon;
        [SerializeField] private UISprite _currencyIcon2;
        [SerializeField] private UISprite _confirmBack;
        [SerializeField] private StorageSlotView _countableItemPrefab;
        [SerializeField] private StorageSlotView _identifiableItemPrefab;

        /// <summary>
        /// Root transform of the preview slot under _itemPrefabParent, kept so AddItemSlot can
        /// destroy the old preview before it builds a new one.
        /// </summary>
        private Transform _itemInfo;
        private ShopLot _lot;

        /// <summary>
        /// Opens the buy popup prefab through PopUpController and fills it with the given lot; this
        /// is the only shown path that calls Init.
        /// </summary>
        public static void Show(ShopLot lot)
        {
            ShopBuyLotPopup popup = PopUpController.Instance.showPopUp("Shop/BuyItemFromShopPopup").GetComponent<ShopBuyLotPopup>();
            popup.Init(lot);
        }

        private void Init(ShopLot lot)
        {
            _lot = lot;
            if (_currencySelection != null)
            {
                // The combobox starts on the currency selected in the shop view and offers only
                // the currencies this lot can be bought with.
                _currencySelection.Init(ShopView2.Instance.SelectedCurrency, _lot.GetBuyFromShopAvailableCurrencies());
            }
            UpdatePrices();
            AddItemSlot();
            _title.text = _lot.GetLocalizedName();
            _description.text = _lot.GetLocalizedDescription();
            // Only card lots carry buffs text; for any other lot the label is cleared so text from
            // an earlier lot does not linger.
            var card = _lot as ShopCardLot;
            if (card != null)
            {
                _buffs.text = card.GetLocalizedBuffs();
            }
            else
            {
                _buffs.text = string.Empty;
            }
            if (_descriptionDraggable != null)
            {
                // Scrolls the description back to its start, since the panel may still be scrolled
                // from an earlier lot.
                _descriptionDraggable.ResetPosition();
            }
        }

        private void AddItemSlot()
        {
            // Destroys the previous preview so repeated Init calls leave a single slot under the
            // parent.
            if (_itemInfo != null)
            {
                Destroy(_itemInfo.gameObject);
            }
            var countableLot = _lot as ShopCountableLot;
            // Countable lots use the countable slot prefab, and every other lot uses the
            // identifiable one.
            var itemViewInShopSlot = ClassUtils.Instantiate(countableLot != null ? _countableItemPrefab : _identifiableItemPrefab, false) as StorageSlotView;
            itemViewInShopSlot.transform.parent = _itemPrefabParent.transform;
            itemViewInShopSlot.transform.localScale = Vector3.one;
            itemViewInShopSlot.transform.localPosition = Vector3.zero;
            itemViewInShopSlot.Init(_lot, false, null);
            // With its collider off, the preview takes no clicks and only displays the lot.
            itemViewInShopSlot.gameObject.collider.enabled = false;
            _itemInfo = itemViewInShopSlot.transform;
            var slotView = itemViewInShopSlot as ShopSlotView;
            if (slotView != null)
            {
                // Only slots that are ShopSlotView get ShowSellingInShop with CurrencyType.NONE;
                // other StorageSlotView kinds skip this step.
                slotView.ShowSellingInShop(CurrencyType.NONE);
            }
        }

        private void UpdatePrices()
        {
            int buyDiscount;
            int priceInSelectedCurrencyWithDiscount;
            // Three figures in the selected currency: the price without buffs, the price with
            // buffs, and, through GetBuyPriceAndDiscountWithCurrency, the discount and the
            // discounted price.
            int priceInSelectedCurrency = _lot.GetBuyFromShopPriceNoBuffs().GetPriceInCurrency(_currencySelection.SelectedCurrency);
            int priceInSelectedCurrencyWithBuffs = _lot.GetBuyFromShopPrice().GetPriceInCurrency(_currencySelection.SelectedCurrency);
            _lot.GetBuyPriceAndDiscountWithCurrency(_currencySelection.SelectedCurrency, out buyDiscount, out priceInSelectedCurrencyWithDiscount);
            if (_nominalPrice != null)
            {
                _nominalPrice.text = priceInSelectedCurrency.ToString();
            }
            if (_buffedParent != null)
            {
                // The buffed row appears only when buffs change the price: a nominal 100 with a
                // buffed 90 shows the row, while 100 and 100 hides it.
                _buffedParent.SetActive(priceInSelectedCurrency != priceInSelectedCurrencyWithBuffs);
            }
            if (_buffedPrice != null)
            {
                _buffedPrice.text = priceInSelectedCurrencyWithBuffs.ToString();
            }
            _discount.text = buyDiscount.ToString();
            _priceWithDiscount.text = priceInSelectedCurrencyWithDiscount.ToString();
            _currencyIcon.spriteName = AtlasManager.GetCurrencyPicName(_currencySelection.SelectedCurrency);
            _currencyIcon.MakePixelPerfect();
            if (_currencyIcon2 != null)
            {
                _currencyIcon2.spriteName = AtlasManager.GetCurrencyPicName(_currencySelection.SelectedCurrency);
                _currencyIcon2.MakePixelPerfect();
            }
            // Tints the confirm background by currency; a currency not listed here keeps whatever
            // colour the sprite already had.
            switch (_currencySelection.SelectedCurrency)
            {
                case CurrencyType.DEUTERIUM:
                    _confirmBack.color = AppGlobalConstants.DeuteriumColor;
                    break;

                case CurrencyType.CREDITS:
                    _confirmBack.color = Color.green;
                    break;

                case CurrencyType.TRITIUM:
                    _confirmBack.color = AppGlobalConstants.TritiumColor;
                    break;
            }
        }

        /// <summary>
        /// Called when the combobox changes; only the price labels, the icons and the confirm
        /// colour are refreshed, not the preview or the texts.
        /// </summary>
        public void OnCurrencyChanged()
        {
            UpdatePrices();
        }

        public void OnOkPressed()
        {
            // A card lot cannot be bought once the player's inventory count has reached card
            // capacity; the alert is shown and no confirmation opens.
            if (_lot is ShopCardLot && PlayerModel.CurrPlayer.CurrInventoryItemsCount >= PlayerModel.CurrPlayer.CurrCardsCapacity)
            {
                PopUpController.Instance.showAlertWithMessageKey("SHOP_IDENTIFIABLES_CAPACITY_FULL");
                return;
            }
            int priceInSelectedCurrency, priceInSelectedCurrencyWithDiscount;
            // The second out value, the one UpdatePrices shows as the discounted price, is the
            // amount put into the confirmation.
            _lot.GetBuyPriceAndDiscountWithCurrency(_currencySelection.SelectedCurrency, out priceInSelectedCurrencyWithDiscount, out priceInSelectedCurrency);
            // SpendingConfirmationPopup later calls BuyLot with the player's answer.
            SpendingConfirmationPopup.Show(BuyLot, string.Format(AstroLordsLocalization.getValue("SHOP_CONFIRMAION_QUESTION_BUY"), _lot.GetLocalizedName()), 
                priceInSelectedCurrency, _currencySelection.SelectedCurrency);
        }

        public void BuyLot(bool confirm)
        {
            // A declined confirmation leaves the popup open and sends nothing.
            if (!confirm)
            {
                return;
            }
            // The popup is closed before the request is sent, and the request goes out with no
            // callback.
            Close();
            ShopController2.Instance.SendBuyFromShopItemRequest(_lot, ShopView2.Instance.ShownAsteroidId, _currencySelection.SelectedCurrency, null );
        }

        public void Close()
        {
            PopUpController.Instance.closePopup();
            // After the popup is gone, the shop view is refreshed through UpdateAfterDragging.
            ShopView2.Instance.UpdateAfterDragging();
        }

        public void ShowDiscountInfoPopup()
        {
            ShopView2.ShowDiscountInfoPopupStatic();
        }
    }
}
