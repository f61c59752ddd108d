/*
 * Holds in-app purchase product descriptions and answers lookups by product id. The constructor
 * reads the google, ios and steam sections into static dictionaries, keeping only ios keys that
 * start with the app's bundle id, and builds a fixed list of five mac store products. Products,
 * and every lookup that goes through it, returns that fixed mac list.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using UnityEngine;

public class ConfigMobileInApp : AstroLords.Domain.BaseDataConfigInfo
{
    public ConfigMobileInApp(Astrolords.Datatypes.CommandData data) : base(data)
    {
        // Instance and the static dictionaries are replaced on every construction, so readers see
        // the latest config.
        Instance = this;
        GoogleProducts = ReadProducts("google", data);
        AppleProducts = ReadProducts("ios", data, AppGlobalVariables.BundleId);
        SteamProducts = ReadProducts("steam", data);
        MacStoreProducts = CreateMacStoreProductsStub();
    }

    public static ConfigMobileInApp Instance { get; private set; }
    private static Dictionary<string,ProductDescription> StubProducts = new Dictionary<string, ProductDescription>();

    #region MacProducts
    private static Dictionary<string, ProductDescription> GoogleProducts;
    private static Dictionary<string, ProductDescription> AppleProducts;
    private static Dictionary<string, ProductDescription> SteamProducts;
    private static Dictionary<string, ProductDescription> MacStoreProducts;

    public static Dictionary<string, ProductDescription> Products
    {
        get
        {
            var resProducts = MacStoreProducts;
            return resProducts;
        }
    }

    /// <summary>
    /// Each key of the named section becomes a product id whose sub-section ProductDescription
    /// parses; a missing section gives an empty dictionary. A null or empty filter keeps every key,
    /// otherwise only keys starting with it, so filter "com.game" keeps "com.game.gems" and drops
    /// "com.other.gems".
    /// </summary>
    private static Dictionary<string,ProductDescription> ReadProducts(string name, Astrolords.Datatypes.CommandData data, string filter=null)
    {
        var resProducts = new Dictionary<string, ProductDescription>();
        var products = data.GetCommandDataOrNull(name);
        if (products != null)
            foreach (string productKey in products.GetKeys())
            {
                if (string.IsNullOrEmpty(filter) || productKey.StartsWith(filter))
                    resProducts.Add(productKey, new ProductDescription(productKey, products.GetCommandData(productKey)));
            }
        return resProducts;
    }
    #endregion


	/// <summary>
	/// Copies the keys of Products into a string array, in the dictionary's enumeration order.
	/// </summary>
	public string[] GetProductIds()
	{
		return Products.Keys.ToArrayList().ToArray(typeof(string)) as string[];
	}

	/// <summary>
	/// Indexes Products directly, so an id outside it throws KeyNotFoundException;
	/// GetPriceInDollars behaves the same way.
	/// </summary>
	public int GetDeuteriumAmount(string product_id)
	{
		return Products[product_id].DeuteriumCount;
	}

	public float GetPriceInDollars(string product_id)
	{
		return Products[product_id].Price;
	}


    /// <summary>
    /// Five fixed products with deuterium amounts from 50 to 8000 and prices from 0.99 to 99.99,
    /// each with an empty quest name and its own id as BundleId.
    /// </summary>
    private static Dictionary<string, ProductDescription> CreateMacStoreProductsStub()
    {
        var resProducts = new Dictionary<string, ProductDescription>();
        resProducts.Add("com.pelnetix.astrolords.mac.deuterium_beaker", new ProductDescription("com.pelnetix.astrolords.mac.deuterium_beaker", 50, string.Empty, 0.99f));
        resProducts.Add("com.pelnetix.astrolords.mac.deuterium_flask", new ProductDescription("com.pelnetix.astrolords.mac.deuterium_flask", 600, string.Empty, 9.99f));
        resProducts.Add("com.pelnetix.astrolords.mac.deuterium_container", new ProductDescription("com.pelnetix.astrolords.mac.deuterium_container", 1200, string.Empty, 19.99f));
        resProducts.Add("com.pelnetix.astrolords.mac.deuterium_barrel", new ProductDescription("com.pelnetix.astrolords.mac.deuterium_barrel", 3500, string.Empty, 49.99f));
        resProducts.Add("com.pelnetix.astrolords.mac.deuterium_tank", new ProductDescription("com.pelnetix.astrolords.mac.deuterium_tank", 8000, string.Empty, 99.99f));
        return resProducts;
    }
}

public class ProductDescription
{
	public readonly int DeuteriumCount;
	public readonly string QuestName;
	public readonly float Price;
	public readonly string BundleId;

	public ProductDescription(string bundleId, int deuteriumCount, string questName, float price)
	{
        BundleId = bundleId;
		DeuteriumCount = deuteriumCount;
		Price = price;
		QuestName = questName;
	}

	/// <summary>
	/// Missing deuterium, quest and price keys fall back to 0, an empty string and 0.
	/// </summary>
	public ProductDescription(string bundleId, Astrolords.Datatypes.CommandData data)
        : this(bundleId, data.GetInt("deuterium", 0), data.GetString("quest", string.Empty), data.GetFloat("price", 0))
	{
	}
}
