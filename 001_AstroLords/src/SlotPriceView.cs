/*
 * Draws one currency price in a shop slot: the currency icon, the unbuffed amount, a blackout when
 * there is no positive price, and a separate buffed-price block when buffs change the price.
 */
using UnityEngine;
using AstroLords.Buffs;

public class SlotPriceView : MonoBehaviour
{
    [SerializeField]
    private UISprite _currencyPic;
    [SerializeField]
    private UILabel _currencyPrice;
    [SerializeField]
    private UISprite _notAvailablePriceBlackout;

    [SerializeField]
    private GameObject _buffDiscountParent;
    [SerializeField]
    private UILabel _buffDiscountLabel;
    [SerializeField]
    private UILabel _buffedPriceLabel;

    /// <summary>
    /// The main label always shows the unbuffed price, while the buffed one appears only in the
    /// discount block. With price 0 and unbuffed 40, the slot reads not-available yet the block
    /// still shows 0.
    /// </summary>
    public void ShowPrice(CurrencyType currency, int price, int priceWithoutBuffs)
    {
        _currencyPic.spriteName = AtlasManager.GetCurrencyPicName(currency);
        if (price > 0)
        {
            _currencyPrice.text = priceWithoutBuffs.ToString();
            _notAvailablePriceBlackout.gameObject.SetActive(false);
        }
        else
        {
            _currencyPrice.text = AstroLordsLocalization.getValue("SHOP_PRICE_NA");
            _notAvailablePriceBlackout.gameObject.SetActive(true);
        }
        if (_buffDiscountParent != null)
        {
            if (price == priceWithoutBuffs)
            {
                _buffDiscountParent.SetActive(false);
            }
            else
            {
                _buffDiscountParent.SetActive(true);
                if (_buffDiscountLabel != null)
                {
                    _buffDiscountLabel.text = AstroLordsLocalization.getValue("SHOP_BUFFED_PRICE") + price;
                }
                if (_buffedPriceLabel != null)
                {
                    _buffedPriceLabel.text = price.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Shows the not-available alert popup.
    /// </summary>
    public void OnNotAvailableCurrencyPressed()
    {
        PopUpController.Instance.showAlertWithMessageKey("SHOP_PRICE_NA_MESSAGE");
    }
}
