/*
 * Remembers the last sell price per player name, base and product in PlayerPrefs. Without a stored
 * value, GetDefaultPrice falls back to the product's recommendedPrice from MarketConfig.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public static class MarketDefaultPricesManager
{
    private static string GetKey(long baseId,EntityType type)
    {
        // The type is stored by its numeric value.
        return string.Format("MarketPrice_{0}_{1}_{2}",PlayerModel.CurrPlayerName,baseId,(int)type);
    }

    public static int GetDefaultPrice(long baseId,EntityType type)
    {
        var key = GetKey(baseId, type);
        if (PlayerPrefs.HasKey(key)) return PlayerPrefs.GetInt(key);

        return MarketConfig.Instance.lotConfigs[type].recommendedPrice;
    }

    public static void SetDefaultPrice(long baseId, EntityType type,int price)
    {
        var key = GetKey(baseId, type);
        PlayerPrefs.SetInt(key,price);
    }
}
