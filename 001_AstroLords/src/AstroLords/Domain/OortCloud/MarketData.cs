/*
 * Holds a market snapshot built from a server command: purchase, selling and auto-purchase lots
 * with a few counters. ApplyCommandData resets the object in place and rebuilds it, so one
 * instance can be refreshed many times while its readonly maps keep their identity. The lots,
 * sellingLots and autoPurchaseSlots arrays are grouped by resource type into the three maps. The
 * local and global views filter the flat purchaseLots list each time they are read.
 */
using System.Collections.Generic;
using AstroLords.Commands;
using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    public sealed class MarketData : ICommandAdapter
    {
        public List<PurchaseTradeLotInfo> purchaseLots;
        public List<SellingTradeLotInfo> sellingLots;
        public List<AutoTradeLotInfo> autoLots;
        public int extraLots;
        public int MarketLevel;
        public int MarketCapacity;
        public int baseId;

        /// <summary>
        /// Keyed by resource type; a key exists only for types that have at least one lot, so
        /// callers need ContainsKey before indexing.
        /// </summary>
        public readonly Dictionary<EntityType, List<PurchaseTradeLotInfo>> purchaseLotsMap;
        public readonly Dictionary<EntityType, List<SellingTradeLotInfo>> sellingLotsMap;
        public readonly Dictionary<EntityType, List<AutoTradeLotInfo>> autoLotsMap;

        /// <summary>
        /// Builds a new list on each read and keeps the order of purchaseLots; changing the
        /// returned list leaves purchaseLots as it was.
        /// </summary>
        public List<PurchaseTradeLotInfo> purchaseLotsLocal
        {
            get
            {
                List<PurchaseTradeLotInfo> ret = new List<PurchaseTradeLotInfo>();
                foreach (var v in purchaseLots)
                {
                    if (v.IsLocal)
                        ret.Add(v);
                }
                return ret;
            }
        }

        /// <summary>
        /// The complement of purchaseLotsLocal, so the two split purchaseLots with no overlap; lots
        /// whose data had no global flag appear here, because IsLocal then stays false.
        /// </summary>
        public List<PurchaseTradeLotInfo> purchaseLotsGlobal
        {
            get
            {
                List<PurchaseTradeLotInfo> ret = new List<PurchaseTradeLotInfo>();
                foreach (var v in purchaseLots)
                {
                    if (!v.IsLocal)
                        ret.Add(v);
                }
                return ret;
            }
        }

        /// <summary>
        /// Creates empty maps and lists, so every member can be read before any data is applied.
        /// </summary>
        public MarketData()
        {
            purchaseLotsMap = new Dictionary<EntityType, List<PurchaseTradeLotInfo>>();
            sellingLotsMap = new Dictionary<EntityType, List<SellingTradeLotInfo>>();
            autoLotsMap = new Dictionary<EntityType, List<AutoTradeLotInfo>>();

            purchaseLots = new List<PurchaseTradeLotInfo>();
            sellingLots = new List<SellingTradeLotInfo>();
            autoLots = new List<AutoTradeLotInfo>();
        }
        
        public MarketData(CommandData data)
            : this()
        {
            ApplyCommandData(data);
        }

        public void ApplyCommandData(CommandData data)
        {
            // Clearing instead of replacing keeps the readonly maps and any outside references to
            // the lists pointing at the current data.
            purchaseLotsMap.Clear();
            sellingLotsMap.Clear();
            autoLotsMap.Clear();

            purchaseLots.Clear();
            sellingLots.Clear();
            autoLots.Clear();

            extraLots = data.GetInt("extraLots");
            baseId = data.GetInt("baseId");

            // Each entry becomes one lot, and lots of one type keep server order: entries of types
            // A, B, A put the first and third under A and the second under B.
            foreach (CommandData currData in data.GetArray("lots"))
            {
                var newLot = new PurchaseTradeLotInfo(currData);
                if (!purchaseLotsMap.ContainsKey(newLot.type))
                {
                    purchaseLotsMap.Add(newLot.type, new List<PurchaseTradeLotInfo>());
                }
                purchaseLotsMap[newLot.type].Add(newLot);
            }

            foreach (CommandData currData in data.GetArray("sellingLots"))
            {
                var newLot = new SellingTradeLotInfo(currData);
                if (!sellingLotsMap.ContainsKey(newLot.type))
                {
                    sellingLotsMap.Add(newLot.type, new List<SellingTradeLotInfo>());
                }
                sellingLotsMap[newLot.type].Add(newLot);
            }

            // Slots are parsed as AutoTradeLotInfo, whose constructor also runs the selling-lot
            // and base-lot parsing.
            foreach (CommandData currData in data.GetArray("autoPurchaseSlots"))
            {
                var newLot = new AutoTradeLotInfo(currData);
                if (!autoLotsMap.ContainsKey(newLot.type))
                {
                    autoLotsMap.Add(newLot.type, new List<AutoTradeLotInfo>());
                }
                autoLotsMap[newLot.type].Add(newLot);
            }
        }
    }
}
