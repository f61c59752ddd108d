/*
 * Holds the state shared by all market lots: the price rounded to four decimals, the quantity, the
 * resource type, a price per pack when the market config has a lot config for that type, a rounded
 * total and the sprite name for the type.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Configs;
using UnityEngine;

namespace AstroLords.Domain.OortCloud
{
    public class BaseTradeLotInfo
    {
        public long quantity;
        public int totalPrice;
        
        public readonly long id;
        public readonly double price;
        public readonly float pricePerPack;
        public readonly EntityType type;
        public readonly string spriteName;

        protected BaseTradeLotInfo(long id, double price, long quantity, EntityType type)
        {
            this.id = id;
            // Halves round away from zero, and 12.345678 becomes 12.3457; pricePerPack and
            // totalPrice below use the parameter price, not this rounded field.
            this.price = Math.Round(price, 4, MidpointRounding.AwayFromZero);
            this.quantity = quantity;
            this.type = type;
            // If the market config has no entry for the type, pricePerPack stays 0.
            if (ConfigController.Instance.getConfig<MarketConfig>().lotConfigs.ContainsKey(type))
            {
                var packSize = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[type].packSize;
                pricePerPack = (float)price / packSize;
            }
            // With price 2.5 and quantity 3 the product is 7.5, which Mathf.RoundToInt turns into
            // 8.
            totalPrice = Mathf.RoundToInt((float)price * quantity);
            spriteName = AtlasManager.GetEntityPicName(type);
        }

        public BaseTradeLotInfo(CommandData commandData)
        {
            id = commandData.GetLong("id");
            price = Math.Round(commandData.GetFloat("price"), 4, MidpointRounding.AwayFromZero);
            quantity = commandData.GetLong("quantity");
            type = (EntityType)commandData.GetInt("type");
            if (ConfigController.Instance.getConfig<MarketConfig>().lotConfigs.ContainsKey(type))
            {
                var packSize = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[type].packSize;
                // Here price names the field, so the pack price and the total below use the
                // rounded value.
                pricePerPack = (float)price / packSize;
            }
            totalPrice = Mathf.RoundToInt((float)price * quantity);
            spriteName = AtlasManager.GetEntityPicName(type);
        }

        /// <summary>
        /// True when the runtime type is T or derives from or implements it;
        /// Is&lt;SellingTradeLotInfo&gt;() is true for an AutoTradeLotInfo.
        /// </summary>
        public bool Is<T>()
        {
            return this is T;
        }
    }
}
