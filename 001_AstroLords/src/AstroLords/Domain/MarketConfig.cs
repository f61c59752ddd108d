/*
 * Holds market capacities, deuterium prices, tax and per-entity lot settings read from server
 * config data, and publishes the data-built object through the static Instance. The parameterless
 * constructor only creates the empty lot dictionary. The data constructor relies on that
 * dictionary through its this() chain before filling it.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public sealed class MarketConfig : BaseDataConfigInfo
    {
        public readonly int initialMarketCapacity;
        public readonly int initialLotCapacity;
        public readonly int initialLotsLimit;
        public readonly float tax;
        public readonly int increasingAutoPurchaseSlotLimitPriceInDeuterium;
        public readonly int increasingExtraLotsQuantityPriceInDeuterium;
        public readonly int extraLotsLimit;
        public readonly int disableTimeIntervalBeforeAttack;
        public readonly Dictionary<EntityType, MarketLotConfigInfo> lotConfigs;
        public readonly int GlobalMarketUpdatePrice;

        public MarketConfig()
        {
            lotConfigs = new Dictionary<EntityType, MarketLotConfigInfo>();
        }

        public MarketConfig(CommandData commandData)
            : this()
        {
            Instance = this;
            initialMarketCapacity = commandData.GetInt("initialCapacity");
            // Optional key, so the field stays 0 when absent. GlobalMarketUpdatePrice below
            // behaves the same way.
            if (commandData.ContainsKey("initialLotCapacity"))
            {
                initialLotCapacity = commandData.GetInt("initialLotCapacity");
            }
            initialLotsLimit = commandData.GetInt("initialLotsLimit");
            tax = commandData.GetFloat("tax");
            increasingAutoPurchaseSlotLimitPriceInDeuterium = commandData.GetInt("increasingAutoPurchaseSlotLimitPriceInDeuterium");
            increasingExtraLotsQuantityPriceInDeuterium = commandData.GetInt("increasingExtraLotsQuantityPriceInDeuterium");
            extraLotsLimit = commandData.GetInt("extraLotsLimit");
            if (commandData.ContainsKey("globalLotsUpdatePrice"))
            {
                // Only the deuterium amount of the price container is kept; any other resources in
                // it are ignored.
                GlobalMarketUpdatePrice = (new EntityContainer(commandData.GetCommandData("globalLotsUpdatePrice"))).Deuterium;
            }
            disableTimeIntervalBeforeAttack = commandData.GetInt("disableTimeIntervalBeforeAttack");
            var rawLotData = commandData.GetCommandData("lots");
            var lotsDic = rawLotData.GetCopyOfDictonary();
            // Each key of lots is an entity name converted with Entity.NameToEntityType, and each
            // value must be an object for MarketLotConfigInfo. Dictionary.Add throws if two names
            // map to the same type.
            foreach (var lotConfig in lotsDic)
            {
                lotConfigs.Add(Entity.NameToEntityType(lotConfig.Key),
                    new MarketLotConfigInfo((CommandData) lotConfig.Value));
            }
        }

        public static MarketConfig Instance { get; private set; }
    }
}
