/*
 * Shows a shop lot either for sale in the shop, with a price in a chosen currency, or in the
 * player's storage, with a sell label for lot types the shop buys. Both public modes end in the
 * two-argument ShowSellingInShop. It stores the currency and may swap it for one the lot is
 * actually priced in. It then toggles the price view, the sell label and quest-card activation.
 */
using UnityEngine;
using AstroLords.Shop;
using System;
using AstroLords.Domain;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.UI2Utils;
using AstroLords.Cards;
using ShopOperation = AstroLords.Shop.ShopController2.ShopOperation;
using AstroLords.Tutorial;

namespace AstroLords.Shop
{
    public class ShopSlotView : StorageSlotView
    {
        private const int _minCountBackgroundWidth = 50;

        [SerializeField]
        private SlotPriceView _priceView;

        [SerializeField]
        private UILabel _sellItemText;

        private CurrencyType _priceCurrency;

        public override void Init(ShopLot lot, bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop, Action<ShopLot> onClick)
        {
            base.Init(lot, draggingEnabled, onDragDrop, onClick);
            ShowInUserStorage();
            // Hides the sell label even if ShowInUserStorage has just shown it.
            if (_sellItemText != null)
            {
                _sellItemText.gameObject.SetActive(false);
            }
        }

        public void ShowSellingInShop(CurrencyType currency)
        {
            ShowSellingInShop(true, currency);
            // Only the shop-selling path hides the surprise overlay.
            if (_surprizeRoot != null)
            {
                _surprizeRoot.SetActive(false);
            }
        }

        public void ShowInUserStorage()
        {
            ShowSellingInShop(false, CurrencyType.NONE);
        }

        public void ShowSellingInShop(bool isSellingOrInPlayerStorage, CurrencyType currency)
        {
            // A fallback may replace this currency, yet the branch below follows the argument, so
            // passing NONE always hides the price.
            _priceCurrency = currency;
            if (isSellingOrInPlayerStorage)
            {
                FindExistingCurrencyIfNotExists();
            }

            if (currency != CurrencyType.NONE)
            {
                if (_priceView != null)
                {
                    _priceView.gameObject.SetActive(true);
                    // Asked for DEUTERIUM on a lot priced only in credits, this shows the credit
                    // price, passing both the buffed and the unbuffed amount.
                    _priceView.ShowPrice(_priceCurrency, _lot.GetBuyFromShopPrice().GetPriceInCurrency(_priceCurrency), _lot.GetBuyFromShopPriceNoBuffs().GetPriceInCurrency(_priceCurrency));
                }
                if (_sellItemText != null)
                {
                    _sellItemText.gameObject.SetActive(false);
                }
            }
            else
            {
                if (_sellItemText != null)
                {
                    _sellItemText.gameObject.SetActive(ShopController2.CanBeSoldInShop(_lot.Type));
                }
                if (_priceView != null)
                {
                    _priceView.gameObject.SetActive(false);
                }
            }

            if (_lot.Type == EntityType.QuestCard && _questCardView != null)
            {
                // Quest cards can be activated only in storage mode and only when the lot id is
                // not -1.
                _questCardView.SetActivateEnabled(!isSellingOrInPlayerStorage && _lot.Id != -1);
            }
        }

        /// <summary>
        /// Width is the label's relative x size times its x scale, truncated, plus 10, and never
        /// below 50. A size of 3 at scale 12 gives 46, so 50 is used; at scale 20 it gives 70.
        /// </summary>
        public static void ScaleCountBackground(UILabel countLabel, UISprite countBackground)
        {
            if (countBackground != null)
            {
                int requiredWidth = (int)(countLabel.relativeSize.x * countLabel.transform.localScale.x) + 10;
                countBackground.transform.localScale = new Vector3(Mathf.Max(_minCountBackgroundWidth, requiredWidth), countBackground.transform.localScale.y, 1);
            }
        }

        /// <summary>
        /// Falls back to credits, then deuterium, then tritium when the buffed buy price lacks the
        /// requested currency. If none of them has a price, the currency stays as it was.
        /// </summary>
        private void FindExistingCurrencyIfNotExists()
        {
            bool priceFound = _lot.GetBuyFromShopPrice().PriceInCurrencyExists(_priceCurrency);
            if (priceFound) return;

            if (SetCurrencyIfExists(CurrencyType.CREDITS)) return;
            if (SetCurrencyIfExists(CurrencyType.DEUTERIUM)) return;
            SetCurrencyIfExists(CurrencyType.TRITIUM);     
        }

        private bool SetCurrencyIfExists(CurrencyType currency)
        {
            bool priceExists = _lot.GetBuyFromShopPrice().PriceInCurrencyExists(currency);
            if (priceExists)
            {
                _priceCurrency = currency;
                return true;
            }
            return false;
        }
    }
}
