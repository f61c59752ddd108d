/*
 * Loads the per-category prices for refreshing the shop assortment and serves them by
 * ProductCategory through the static Instance, which the constructor sets. Categories missing from
 * "updatePrice" are skipped, so GetUpdateShopItemsPrice throws KeyNotFoundException for them. The
 * refresh interval is fixed in code rather than read from the config.
 */
using System;
using Astrolords.Datatypes;
using System.Collections.Generic;
using UnityEngine;
using Astrolords.ConfigMisc;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Shop;


public class ShopConfig : BaseDataConfigInfo
{
    public static ShopConfig Instance;

    public ShopConfig(CommandData data)
        : base(data)
    {
        Instance = this;
        _data = data;
        updatePrices = new Dictionary<ProductCategory, EntityContainer>();

        CommandData updatePriceCommandData = data.GetCommandData("updatePrice");
        foreach (ProductCategory category in Enum.GetValues(typeof (ProductCategory)))
        {
            if (!updatePriceCommandData.ContainsKey(category.ToString()))
            {
                continue;
            }
            var entityCommandData = updatePriceCommandData.GetCommandData(category.ToString());
            var priceContainer = new EntityContainer(entityCommandData);
            updatePrices.Add(category, priceContainer);
        }

        // One day in milliseconds: 24 * 3600 * 1000 = 86,400,000.
        AssortmentUpdateInterval = 24 * 3600 * 1000;
    }

    private CommandData _data;
    public readonly long AssortmentUpdateInterval;
    private Dictionary<ProductCategory, EntityContainer> updatePrices;


    public EntityContainer GetUpdateShopItemsPrice(ProductCategory category)
    {
        return updatePrices[category];
    }
}
