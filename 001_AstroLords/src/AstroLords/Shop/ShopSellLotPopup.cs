/*
 * Lets the player sell a shop lot back for the currency selected in ShopView2. Show opens the
 * prefab, and Init sorts the lot into _countable or _identifyable. Card lots sell as one item at a
 * fixed price, while countable lots take a quantity from a slider, plus/minus buttons or typed
 * input. Every quantity source writes _quantityToSell and goes through UpdateSellCount, which
 * clamps the quantity, syncs the label, the slider and the preview count, and reprices.
 * OnOkPressed asks SpendingConfirmationPopup, which calls SellLot with the answer to send the
 * sale.
 */
using System;
using System.Linq;
using AstroLords.Cards;
using AstroLords.Buffs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

namespace AstroLords.Shop
{
    public class ShopSellLotPopup : MonoBehaviour
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;
        [SerializeField] private UILabel _buffs;
        [SerializeField] private GameObject _itemPrefabParent;
        [SerializeField] private GameObject _buffInfoParent;
        [SerializeField] private UILabel _price;
        [SerializeField] private UISprite _priceCurrency;
        [SerializeField] private UILabel _countToSell;
        [SerializeField] private GameObject _countableParent;
		[SerializeField] private UISlider _quantitySlider;
		[SerializeField] private PlusMinusBehaviourWithAcceleration _plusMinusButtons;
        [SerializeField] private StorageSlotView _countableItemPrefab;
        [SerializeField] private StorageSlotView _identifiableItemPrefab;
        
        /// <summary>
        /// At most one of _countable and _identifyable is non-null, and whichever is set picks the
        /// branch taken in later methods.
        /// </summary>
        private ShopCountableLot _countable;
        private ShopCardLot _identifyable;
        private ShopLot _lot;
		private StorageSlotView _itemView;
		/// <summary>
		/// Raised while UpdateSellCount writes the slider, so that OnCountChanged ignores the
		/// change this causes.
		/// </summary>
		private bool _programaticalChangesEnabled;
		/// <summary>
		/// The quantity the sale will use; for countable lots UpdateSellCount keeps it between 1
		/// and the lot's Count.
		/// </summary>
		private int _quantityToSell;

        public static void Show(ShopLot lot)
        {
            var popup = PopUpController.Instance.showPopUp("Shop/SellToShopPopup").GetComponent<ShopSellLotPopup>();
            popup.Init(lot);
        }

        public void Init(ShopLot lot)
        {
            _lot = lot;
			_countable = lot as ShopCountableLot;
            _identifyable = lot as ShopCardLot;
            _title.text = _lot.GetLocalizedName();
            _description.text = _lot.GetLocalizedDescription();
			AddItemSlot();
            // Countable lots hook up the plus/minus buttons and take their first quantity from the
            // slider, which also sets the price; card lots only compute the price.
            if (_countable != null)
            {
                _plusMinusButtons.Subscribe(OnCountIncrease, OnCountDecrease, null);
                _quantitySlider.ForceUpdate();
				OnCountChanged();
                _countableParent.SetActive(true);
            }
            else
            {
                UpdatePrices();
                _countableParent.SetActive(false);
            }
            if (_identifyable != null)
            {
                _buffs.text = _identifyable.GetLocalizedBuffs();
            }
            else
            {
                _buffs.text = string.Empty;
            }
            if (_buffInfoParent != null)
            {
                // The buff info row appears only when buffs make the sell price differ from the
                // unbuffed one in the selected currency.
                _buffInfoParent.SetActive(PriceIsBuffed(_lot));
            }
        }

		/// <summary>
		/// Compares the sell prices with and without buffs in ShopView2's selected currency; this
		/// is public and static, so it needs no popup instance.
		/// </summary>
		public static bool PriceIsBuffed(ShopLot lot)
        {
            return lot.GetSellToShopPriceNoBuffs().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency) !=
                lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
        }

        public void OnBuffsInfoClick()
        {
            // Shows the unbuffed and buffed sell prices side by side as text.
            BuffableView.ShowInitialAndBuffedValue(
                _lot.GetSellToShopPriceNoBuffs().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency).ToString(),
                _lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency).ToString());
        }

        private void AddItemSlot()
        {
            // Destroys any earlier preview so a repeated Init leaves a single slot.
            if (_itemView != null)
            {
                Destroy(_itemView.gameObject);
            }
            var itemViewInShopSlot = ClassUtils.Instantiate(_countable != null ? _countableItemPrefab : _identifiableItemPrefab, false) as StorageSlotView;
            itemViewInShopSlot.transform.parent = _itemPrefabParent.transform;
            itemViewInShopSlot.transform.localScale = Vector3.one;
            itemViewInShopSlot.transform.localPosition = Vector3.zero;
            itemViewInShopSlot.Init(_lot, false, null);
            itemViewInShopSlot.gameObject.collider.enabled = false;
            _itemView = itemViewInShopSlot;
        }

		private void UpdatePrices()
		{
            int priceInSelectedCurrencyWithDiscount;
            if (_countable != null)
            {
                // Countable lots price the chosen quantity; card lots use the lot's single sell
                // price.
                priceInSelectedCurrencyWithDiscount = _countable.GetSellToShopShopPrice(_quantityToSell).GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
            }
            else
            {
                priceInSelectedCurrencyWithDiscount =
                    _lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
            }
            _price.text = priceInSelectedCurrencyWithDiscount.ToString();
            _priceCurrency.spriteName = AtlasManager.GetCurrencyPicName(ShopView2.Instance.SelectedCurrency);
            _priceCurrency.MakePixelPerfect();
		}

        public void OnInputSellCount(string sellCount)
        {
            // Typed input is ignored until Init has made the preview.
            if (_itemView == null)
            {
                return;
            }
            // Unparseable text leaves 0 here, which UpdateSellCount raises to 1, so typing "abc"
            // sells one item.
            int.TryParse(sellCount, out _quantityToSell);
            UpdateSellCount();
        }
        
        public void OnCountChanged()
        {
            if (_programaticalChangesEnabled)
            {
                return;
            }
            // Maps the slider fraction onto the stack: with Count 10, a value of 0.5 gives
            // RoundToInt(5) = 5.
            _quantityToSell = Mathf.RoundToInt(_quantitySlider.sliderValue * _countable.Count);
            UpdateSellCount();
        }

        public void OnCountIncrease(int delta)
        {
            // The change may overshoot either end of the stack; UpdateSellCount clamps it.
            _quantityToSell += delta;
            UpdateSellCount();
        }
        
        public void OnCountDecrease(int delta)
        {
            _quantityToSell -= delta;
            UpdateSellCount();
        }
        
        private void UpdateSellCount()
        {
            if (_itemView == null)
            {
                return;
            }
            // Keeps the sale between 1 and the whole stack: 15 on a stack of 10 becomes 10, and 0
            // becomes 1.
            _quantityToSell = Mathf.Clamp(_quantityToSell, 1, _countable.Count);
            var input = _countToSell.GetComponent<UIInput>();
            if (input != null)
            {
                // Deselects the label's input field, if it has one, before its text is replaced.
                input.selected = false;
            }
            _countToSell.text = _quantityToSell.ToString();
			// The preview shows what would remain after the sale, for example 10 - 4 = 6.
			_itemView.SetCount(_countable.Count - _quantityToSell);
            _programaticalChangesEnabled = true;
            // The slider maps 1..Count onto 0..1, so 4 of 10 gives (4 - 1) / 9 ≈ 0.33; a stack of
            // one is skipped because the divisor would be zero.
            if (_countable.Count > 1)
            {
                _quantitySlider.sliderValue = (float)(_quantityToSell - 1) / (_countable.Count - 1);
            }
            _programaticalChangesEnabled = false;
            UpdatePrices();
        }

        public void OnSellAllPressed()
        {
            _quantitySlider.sliderValue = _countable.Count;
        }
        
		public void OnOkPressed()
		{
            // The confirmed price is computed again from the current quantity, in the same way
            // UpdatePrices computes the shown price.
            var priceInSelectedCurrency =
                (_countable != null ?
                    _countable.GetSellToShopShopPrice(_quantityToSell) :
                    _lot.GetSellToShopPrice());
			SpendingConfirmationPopup.Show(SellLot, string.Format(AstroLordsLocalization.getValue("SHOP_CONFIRMAION_QUESTION_SELL"), _lot.GetLocalizedName()),
                priceInSelectedCurrency.GetPriceInCurrency(ShopView2.Instance.SelectedCurrency), ShopView2.Instance.SelectedCurrency);
		}

        public void SellLot(bool confirmed)
		{
            if (!confirmed)
            {
                return;
            }
            Close();
            // A countable sale sends the type and the quantity with no id or name, and reports any
            // server error through OnSellResponse; a card sale sends one item with its id and name
            // and no callback.
            if (_countable != null)
            {
                ShopController2.Instance.SendSellToShopItemRequest(ShopView2.Instance.ShownAsteroidId, _lot.Type, _quantityToSell, 0, string.Empty, ShopView2.Instance.SelectedCurrency,
                    OnSellResponse);
            }
            else
            {
                ShopController2.Instance.SendSellToShopItemRequest(ShopView2.Instance.ShownAsteroidId, _lot.Type, 1, _lot.Id, _identifyable.Name, ShopView2.Instance.SelectedCurrency, null);
            }
		}

        private void OnSellResponse(CommandData responseData, CommandData requestData)
        {
            // Only reports an error from the response, if there is one; nothing else is done with
            // the result.
            NetworkCommandsProcessor.ShowErrorIfExists(responseData);
        }

        public void Close()
		{
			PopUpController.Instance.closePopup();
		}

        public void ShowDiscountInfoPopup()
        {
            ShopView2.ShowDiscountInfoPopupStatic();
        }
    }
}
