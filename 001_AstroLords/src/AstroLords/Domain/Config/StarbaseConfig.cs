/*
 * Reads the starbase section of the game config from a CommandData tree and answers level, slot,
 * price and collider queries from it. The constructor fills every field in one pass and publishes
 * itself as Instance, so the static accessor returns the most recently built config. Levels, radar
 * slots and cannon slots are each read from a dictionary keyed by integer strings, and the level
 * lists refer to slots by those same keys. Collider lists are parsed last and indexed by weapon
 * count, and both instant-repair price methods share one proportional pricing helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain.Hangar.Starbase;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Config
{
    public class StarbaseConfig : BaseDataConfigInfo
    {
        #region Singleton

        public static StarbaseConfig Instance { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Sums the rounded range of every radar slot whose key is at or below level; e.g. slots
        /// 1→2.4, 2→3.6, 3→5.0 with level 2 give 2 + 4 = 6. A level below every key gives 0.
        /// </summary>
        public int GetRadarRadius(int level)
        {
            var radius = 0;
            foreach (var s in radarSlots)
            {
                if (s.Key > level)
                    continue;

                radius += Mathf.RoundToInt(s.Value.range);
            }

            return radius;
        }

        public int GetRadarInstantRepairingPrice(long interval)
        {
            return GetPricePerInterval(interval, _radarInstantRepairingInterval, _radarInstantRepairingPrice);
        }

        public int GetCannonInstantRepairingPrice(long interval)
        {
            return GetPricePerInterval(interval, _cannonInstantRepairingInterval, _cannonInstantRepairingPrice);
        }

        /// <summary>
        /// Charges pricePerInterval for each interval, counting a partial interval proportionally
        /// and rounding the total up: duration 90, interval 60, price 10 gives 1.5 × 10 = 15, while
        /// duration 61 gives about 10.17, rounded up to 11.
        /// </summary>
        private int GetPricePerInterval(long duration, long interval, int pricePerInterval)
        {
            var intervalsCount = duration/(float)interval;
            return Mathf.CeilToInt(pricePerInterval*intervalsCount);
        }

        public List<StarbaseLevelInfo> Levels
        {
            get { return _levels; }
        }

        /// <summary>
        /// index is a cannonSlots key, not a position; a missing key makes the Dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public int GetSectorByIndex(int index)
        {
            return (int) cannonSlots[index].weaponSector;
        }

        /// <summary>
        /// Returns the accessLevel of the first entry in _levels whose cannonsIndexes lists index,
        /// scanning in list order; a slot that no level lists is treated as available from level 1.
        /// </summary>
        public int GetCannonAccessibleLevel(int index)
        {
            for (var i = 0; i < _levels.Count; i++)
            {
                for (var j = 0; j < _levels[i].cannonsIndexes.Count; j++)
                {
                    if (_levels[i].cannonsIndexes[j] == index)
                        return _levels[i].accessLevel;
                }
            }

            return 1;
        }

        /// <summary>
        /// Same scan as GetCannonAccessibleLevel but over radarSlotsIndexes, also defaulting to
        /// level 1.
        /// </summary>
        public int GetAccessibleRadarLevel(int index)
        {
            for (var i = 0; i < _levels.Count; i++)
            {
                for (var j = 0; j < _levels[i].radarSlotsIndexes.Count; j++)
                {
                    if (_levels[i].radarSlotsIndexes[j] == index)
                        return _levels[i].accessLevel;
                }
            }

            return 1;
        }

        public int CannonSlotsCount
        {
            get { return cannonSlots.Keys.Count; }
        }

        public int RadarSlotsCount
        {
            get { return radarSlots.Keys.Count; }
        }

        public long RepairEquipmentPerformance { get; private set; }

        #endregion

        #region Fields

        public readonly float radarSectorRadiusInKm;
        public readonly Dictionary<int, StarbaseRadarSlotInfo> radarSlots;
        public readonly Dictionary<int, StarbaseCannonSlotInfo> cannonSlots;

        public readonly long disablingTime;
        public readonly long acceleratedDisablingTime;
        public readonly long enablingTime;
        public EntityContainer disablingAccelerationPrice;

        private List<StarbaseLevelInfo> _levels;

        private long _radarInstantRepairingInterval;
        private int _radarInstantRepairingPrice;

        private long _cannonInstantRepairingInterval;
        private int _cannonInstantRepairingPrice;

        /// <summary>
        /// Entry i holds the colliders for a starbase with i + 1 weapons; filled by ParseColliders.
        /// </summary>
        private List<List<StarbaseView.StarbaseCollider>> _starbaseCollidersByWeaponsCount;

        #endregion

        #region Methods

        public StarbaseConfig(CommandData data) : base(data)
        {
            Instance = this;
            RepairEquipmentPerformance = data.GetLong("repairEquipmentPerformance");
            disablingAccelerationPrice = new EntityContainer(data.GetCommandData("disablingAccelerationPrice"));
            disablingTime = data.GetLong("disablingTime");
            acceleratedDisablingTime = data.GetLong("acceleratedDisablingTime");
            enablingTime = data.GetLong("enablingTime");
            radarSectorRadiusInKm = data.GetFloat("radarSectorRadiusInKm");

            // Level keys arrive as strings; each is converted to int for the level's accessLevel
            // and turned back into a string for the lookup, so only keys written in plain integer
            // form such as "3" are found again.
            var allLevelsData = data.GetCommandData("levels").GetCopyOfDictonary();
            var levels = from q in allLevelsData.Keys.ToList()
                         select Convert.ToInt32(q);

            _levels = new List<StarbaseLevelInfo>();

            foreach (var lvlKey in levels)
            {
                _levels.Add(new StarbaseLevelInfo((CommandData) allLevelsData[lvlKey.ToString()], lvlKey));
            }

            radarSlots = new Dictionary<int, StarbaseRadarSlotInfo>();
            var radarSlotsData = data.GetCommandData("radarSlots").GetCopyOfDictonary();
            levels = from q in radarSlotsData.Keys.ToList()
                         select Convert.ToInt32(q);

            foreach (var level in levels)
            {
                radarSlots.Add(level, new StarbaseRadarSlotInfo((CommandData) radarSlotsData[level.ToString()]));
            }

            cannonSlots = new Dictionary<int, StarbaseCannonSlotInfo>();
            var cannonSlotsData = data.GetCommandData("cannons").GetCopyOfDictonary();
            levels = from q in cannonSlotsData.Keys.ToList()
                         select Convert.ToInt32(q);

            foreach (var level in levels)
            {
                cannonSlots.Add(level, new StarbaseCannonSlotInfo((CommandData) cannonSlotsData[level.ToString()]));
            }

            // Only the Deuterium amount of each instant-repair price is kept, and duration becomes
            // the interval length fed to GetPricePerInterval.
            var cannonPricePerIntervalInstantCompletionRepairingData = data.GetCommandData("cannonPricePerIntervalInstantCompletionRepairing");
            _cannonInstantRepairingInterval = cannonPricePerIntervalInstantCompletionRepairingData.GetLong("duration");
            _cannonInstantRepairingPrice = new EntityContainer(cannonPricePerIntervalInstantCompletionRepairingData.GetCommandData("price")).Deuterium;

            var radarSlotPricePerIntervalInstantCompletionRepairingData = data.GetCommandData("radarSlotPricePerIntervalInstantCompletionRepairing");
            _radarInstantRepairingInterval = radarSlotPricePerIntervalInstantCompletionRepairingData.GetLong("duration");
            _radarInstantRepairingPrice = new EntityContainer(radarSlotPricePerIntervalInstantCompletionRepairingData.GetCommandData("price")).Deuterium;

            ParseColliders(data);
        }

        /// <summary>
        /// weaponsCount is 1-based: 1 reads the first parsed list, and values outside 1 to the
        /// number of lists throw ArgumentOutOfRangeException.
        /// </summary>
        public IEnumerable<global::StarbaseView.StarbaseCollider> GetStarbaseColliders(int weaponsCount)
        {
            return _starbaseCollidersByWeaponsCount[weaponsCount - 1];
        }

        /// <summary>
        /// Expects starbaseColliders to be an array of arrays, one inner array per weapon count in
        /// order. Only entries of type CIRCLE become colliders and any other type is skipped, so an
        /// inner list may end up empty, but the outer list still gets one entry per inner array,
        /// which keeps the weapon-count indexing aligned.
        /// </summary>
        private void ParseColliders(CommandData data)
        {
            _starbaseCollidersByWeaponsCount = new List<List<global::StarbaseView.StarbaseCollider>>();

            var allColliders = data.GetArray("starbaseColliders");
            foreach (ArrayList collidersData in allColliders)
            {
                var colliders = new List<global::StarbaseView.StarbaseCollider>();

                foreach (CommandData collider in collidersData)
                {
                    global::StarbaseView.StarbaseCollider col = null;
                    var type = collider.GetString("type");

                    if (type == "CIRCLE")
                    {
                        var center = collider.GetVector2("center");
                        var radius = collider.GetInt("radius");

                        col = new global::StarbaseView.StarbaseCircleCollider(center, radius);
                    }

                    if (col != null)
                    {
                        colliders.Add(col);
                    }
                }

                _starbaseCollidersByWeaponsCount.Add(colliders);
            }
        }

        #endregion
    }
}
