// Stand-in for the Soomla store (Soomla.Store): the asset classes that AstroLordsSoomlaAssets
// builds and the IStoreAssets interface it implements. Plain holders; no
// store is reached and nothing here buys anything.
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>What a store offers: currencies, goods, currency packs and categories.</summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualCurrency
    {
        public readonly string Name;
        public readonly string Description;
        public readonly string ItemId;

        public VirtualCurrency(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    /// <summary>Paid through the platform's market under its product id.</summary>
    public class PurchaseWithMarket
    {
        public readonly double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            Price = price;
        }
    }

    /// <summary>A pack that gives an amount of one currency.</summary>
    public class VirtualCurrencyPack
    {
        public readonly string Name;
        public readonly string Description;
        public readonly string ItemId;
        public readonly PurchaseWithMarket Purchase;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchase)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
            Purchase = purchase;
        }
    }

    /// <summary>A store good; the client lists none.</summary>
    public abstract class VirtualGood
    {
    }

    /// <summary>A named group of item ids.</summary>
    public class VirtualCategory
    {
        public readonly string Name;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
        }
    }
}
