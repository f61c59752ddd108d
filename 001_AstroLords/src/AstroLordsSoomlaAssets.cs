/*
 * Describes the store catalog for the Soomla store. It has one premium currency, one currency pack
 * per entry of ConfigMobileInApp.Products, one category holding all pack ids, and no goods. The
 * constructor fills the static _currencyPacks and GENERAL_CATEGORY fields, so the getters return
 * whatever the most recently built instance produced. Pack order follows the enumeration order of
 * Products.Values.
 */
using System.Collections.Generic;
using Soomla.Store;

public class AstroLordsSoomlaAssets : IStoreAssets {
    public const string REFUNDED_PRODUCT_ID = "android.test.refunded";
    public const string CANCELLED_PRODUCT_ID = "android.test.canceled";
    public const string PURCHASED_PRODUCT_ID = "android.test.purchased";
    public const string DEUTERIUM_CURRENCY_ITEM_ID = "deuterium";
    private static VirtualCurrencyPack[] _currencyPacks;
    private List<string> _bundleIds;

    public static VirtualCurrency DEUTERIUM_CURRENCY = new VirtualCurrency(
        "Deuterium",    // name
        "Main premium currency in AstroLords", // description
        DEUTERIUM_CURRENCY_ITEM_ID   // itemId
    );

    public static VirtualCategory GENERAL_CATEGORY;

    public AstroLordsSoomlaAssets () {
        _currencyPacks = new VirtualCurrencyPack[ConfigMobileInApp.Products.Count];
        _bundleIds = new List<string>();

        int index = 0;
        foreach (var product in ConfigMobileInApp.Products.Values) {
            // The pack has an empty name and description. Its BundleId serves both as the pack's
            // item id and as the market product id, and buying it grants DeuteriumCount units of
            // deuterium at product.Price.
            _currencyPacks[index] = new VirtualCurrencyPack(
                string.Empty,
                string.Empty,
                product.BundleId,
                product.DeuteriumCount,
                DEUTERIUM_CURRENCY_ITEM_ID,
                new PurchaseWithMarket(product.BundleId, product.Price)
                );
            _bundleIds.Add(product.BundleId);
            index++;
        }

        GENERAL_CATEGORY = new VirtualCategory("General", _bundleIds);
    }

    public int GetVersion () {
        // Reports a fixed catalog version of 0.
        return 0;
    }

    public VirtualCurrency[] GetCurrencies () {
        return new VirtualCurrency[] {
            DEUTERIUM_CURRENCY
        };
    }

    public VirtualGood[] GetGoods () {
        return new VirtualGood[] {
        };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks () {
        return _currencyPacks;
    }

    public VirtualCategory[] GetCategories () {
        return new[] { GENERAL_CATEGORY };
    }
}
