/*
 * Holds the state of one sell offer for a product on a base and enforces its limits through its
 * setters. Quantity is kept to whole packs, no more than the base's stock or the lot capacity.
 * Price is kept between the buffed minimum and maximum from TradeController. Tax, total and limits
 * are recomputed from live player and config data on every read.
 */
using System;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public sealed class SalePopUpData
    {
        public readonly EntityType type;
        public readonly string resourceSpriteName;
        public readonly string resourceName;
        public readonly BaseInfo baseInfo;
        private int _currentQuantity;
        private int _currentPrice;
        private float _tax;
        private int _limit;

        public SalePopUpData(EntityType type, BaseInfo baseInfo)
        {
            this.type = type;
            this.baseInfo = baseInfo;

            resourceSpriteName = AtlasManager.GetEntityPicName(type);
            resourceName = AstroLordsLocalization.getValue("weapons_" + Entity.EntityTypeToName(type) + "_TITLE");
            // type and baseInfo must already be set at this point, since these setters read
            // packSize, stock and limits through them.
            currentPrice = MarketDefaultPricesManager.GetDefaultPrice(BaseView2.ShownBaseId, type);
            // int.MaxValue is clamped down to the largest sellable full-pack amount.
            currentQuantity = int.MaxValue;
        }

        public int sourceQuantity { get { return PlayerModel.CurrPlayer.EntitiesCount(type, baseInfo.id); } }
        public int currentQuantity
        {
            get { return _currentQuantity; }
            // Example with packSize 10, stock 35 and lot limit 100: the cap is 35 minus 35%10, so
            // 30. A value of 23 becomes 20 and int.MaxValue becomes 30. A value of 7 becomes 10,
            // or 0 if stock were below 10. Zero and negative values end at 0.
            set { _currentQuantity = value <= packSize && value > 0 ? (packSize <= sourceQuantity ? packSize : 0) : Mathf.Clamp(value - value%packSize,0,getMinLimitQuantity - getMinLimitQuantity % packSize); }
        } // Нельзя продать больше, чем есть, или 0, если не наберется полный пак.
        public int currentSourceQuantity { get { return Mathf.Clamp(sourceQuantity - _currentQuantity, 0, sourceQuantity); } }
        /// <summary>
        /// Tax rounds up: 30 units at a rate of 0.05 give 1.5, shown as 2.
        /// </summary>
        public int tax { get { return Mathf.CeilToInt(currentQuantity * getBuffedTax); } }
        public int currentPrice // Значение поля в комнате в #ECoin, должно быть в пределах (MinPrice, MaxPrice)
        {
            get { return _currentPrice; }
            set { _currentPrice = Mathf.Clamp(value,getBuffedMinPrice,getBuffedMaxPrice); }
        }
        /// <summary>
        /// Price is per pack: 30 units at 12 with packSize 10 total 36.
        /// </summary>
        public int totalPrice { get { return _currentQuantity * _currentPrice / packSize; } }
        public int getBuffedMinPrice { get { return TradeController.GetMinPrice(BaseView2.ShownPlayer.Id, baseInfo.id, type); } }
        public int getBuffedMaxPrice { get { return TradeController.GetMaxPrice(BaseView2.ShownPlayer.Id, baseInfo.id, type); } }
        public float getBuffedTax {
            get
            {
                return TradeController.GetTax(BaseView2.ShownPlayer.Id, baseInfo.id);
            }
        }

        public int packSize { get { return ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[type].packSize; } }
        public int scrollbarSteps { get { return Mathf.FloorToInt(sourceQuantity / packSize) + 1; } } // На каждом шагу передвигает ползунок на 1 пак. От нуля до количества паков включительно.

        public int getLotLimit
        {
            get
            {
                return TradeController.GetLotCapacity(BaseView2.ShownPlayer.Id, baseInfo.id, Entity.EntityTypeToCategory(type));
            }
        }
        public int getMinLimitQuantity { get { return Math.Min(sourceQuantity,getLotLimit); } }

        private PredicatesCollection GetMacrosByEntityCategory()
        {
            return new PredicatesCollection().AddBaseId(baseInfo.id).AddCategory(Entity.EntityTypeToCategory(type));
        }
    }
}
