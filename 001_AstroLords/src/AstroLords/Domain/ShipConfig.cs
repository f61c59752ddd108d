/*
 * Loads the stats of each ship type from the "shipConfigs" node into a dictionary keyed by
 * ShipType, and exposes the last built instance statically. ShipsConfig walks the node's keys,
 * skips any name that is not a ShipType, and parses each remaining entry into the nested
 * ShipConfig. ShipConfig reads every stat only when its key is present, so an absent stat stays 0.
 * Card slot capacities come from a nested object. Static helpers classify premium ships against a
 * fixed list, whose order also defines each premium ship's index.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Core.Utility;

namespace AstroLords.Domain
{
    public class ShipsConfig : BaseDataConfigInfo
    {
        public readonly Dictionary<ShipType, ShipConfig> Ships;

        public ShipsConfig(CommandData commandData)
            : base(commandData)
        {
            // Instance is assigned before parsing, so it points to this object even if parsing
            // later throws.
            Instance = this;

            CommandData shipData = commandData.GetCommandData("shipConfigs");
            Ships = new Dictionary<ShipType, ShipConfig>();

            foreach (string shipName in shipData.GetKeys())
            {
                // Enum.IsDefined matches exact, case-sensitive names, so an entry whose name is
                // not a ShipType member is skipped without any log.
                if (!Enum.IsDefined(typeof(ShipType), shipName))
                {
                    continue;
                }
                ShipType ship = (ShipType)Enum.Parse(typeof(ShipType), shipName);
                ShipConfig config = new ShipConfig(shipData.GetCommandData(shipName), ship);
                Ships.Add(ship, config);
            }
        }

        public static ShipsConfig Instance { get; private set; }

        /// <summary>
        /// A missing type logs an error and returns null, so callers must handle null.
        /// </summary>
        public ShipConfig GetShipConfig(ShipType ship)
        {
            if (Ships.ContainsKey(ship))
            {
                return Ships[ship];
            }
            UnityEngine.Debug.LogError("Ship config not found for ship = " + ship.ToString());
            return null;
        }

        public class ShipConfig
        {
            public readonly ShipType Type;

            public readonly long EffectResistanceTime;
            public readonly int ShipSize;
            public readonly int Health;
            public readonly int HealthOverlimit;
            public readonly int EnergyRestoringSpeed;
            public readonly int Energy;
            public readonly int Shield;
            public readonly int WeaponLimit;
            public readonly int Damage;
            public readonly int DroneLimit;
            public readonly int Resistance;
            public readonly int ShieldResistance;
            public readonly int artefactCapacity;
            public readonly int improveCapacity;
            public readonly int officerCapacity;


            public ShipConfig(CommandData data, ShipType type)
            {
                Type = type;

                // Every stat is optional. Each missing key leaves its field at the default value
                // 0.
                if (data.ContainsKey("effectResistanceTime"))
                {
                    EffectResistanceTime = data.GetLong("effectResistanceTime");
                }
                if (data.ContainsKey("shipSize"))
                {
                    ShipSize = data.GetInt("shipSize");
                }
                if (data.ContainsKey("health"))
                {
                    Health = data.GetInt("health");
                }
                if (data.ContainsKey("overHealth"))
                {
                    HealthOverlimit = data.GetInt("overHealth");
                }
                if (data.ContainsKey("energyRestoringSpeed"))
                {
                    EnergyRestoringSpeed = data.GetInt("energyRestoringSpeed");
                }
                if (data.ContainsKey("energy"))
                {
                    Energy = data.GetInt("energy");
                }
                if (data.ContainsKey("shield"))
                {
                    Shield = data.GetInt("shield");
                }
                if (data.ContainsKey("weaponLimit"))
                {
                    WeaponLimit = data.GetInt("weaponLimit");
                }
                if (data.ContainsKey("damage"))
                {
                    Damage = data.GetInt("damage");
                }
                if (data.ContainsKey("droneLimit"))
                {
                    DroneLimit = data.GetInt("droneLimit");
                }
                if (data.ContainsKey("resistance"))
                {
                    Resistance = data.GetInt("resistance");
                }
                if (data.ContainsKey("shieldResistance"))
                {
                    ShieldResistance = data.GetInt("shieldResistance");
                }
                // When "cardSlotsLimit" is present, ARTIFACT, IMPROVE and OFFICER are each read
                // without a presence check. When it is absent, all three capacities stay 0.
                if (data.ContainsKey("cardSlotsLimit"))
                {
                    CommandData cardSlotsLimitData = data.GetCommandData("cardSlotsLimit");
                    artefactCapacity = cardSlotsLimitData.GetInt("ARTIFACT");
                    improveCapacity = cardSlotsLimitData.GetInt("IMPROVE");
                    officerCapacity = cardSlotsLimitData.GetInt("OFFICER");
                }
            }

            /// <summary>
            /// The order of this list defines PremiumShipInd: PREMIUM_SCOUT is 0, PREMIUM_CRUISER
            /// is 3, PREMIUM_USER_SHIP_0 is 7 and PREMIUM_USER_SHIP_9 is 16.
            /// </summary>
            private static readonly List<ShipType> _allPremiumShips = new List<ShipType>()
            {
                ShipType.PREMIUM_SCOUT,
                ShipType.PREMIUM_FRIGATE,
                ShipType.PREMIUM_DESTROYER,
                ShipType.PREMIUM_CRUISER,
                ShipType.PREMIUM_BATTLESHIP,
                ShipType.PREMIUM_TITAN,
                ShipType.PREMIUM_ATLANTIS,
                ShipType.PREMIUM_USER_SHIP_0,
                ShipType.PREMIUM_USER_SHIP_1,
                ShipType.PREMIUM_USER_SHIP_2,
                ShipType.PREMIUM_USER_SHIP_3,
                ShipType.PREMIUM_USER_SHIP_4,
                ShipType.PREMIUM_USER_SHIP_5,
                ShipType.PREMIUM_USER_SHIP_6,
                ShipType.PREMIUM_USER_SHIP_7,
                ShipType.PREMIUM_USER_SHIP_8,
                ShipType.PREMIUM_USER_SHIP_9,
            };
            /// <summary>
            /// An instance property that exposes the shared static list, so every ShipConfig
            /// returns the same sequence.
            /// </summary>
            public IEnumerable<ShipType> AllPremiumShips
            {
                get { return _allPremiumShips; }
            }

            /// <summary>
            /// A linear scan over the 17 premium types. It gives the same answer as checking
            /// membership in the list.
            /// </summary>
            public static bool IsShipPremium(ShipType ship)
            {
                foreach (ShipType premiumShip in _allPremiumShips)
                { 
                    if (premiumShip == ship)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// List.IndexOf returns -1 for a ship that is not premium. For example, PREMIUM_CRUISER
            /// gives 3.
            /// </summary>
            public static int PremiumShipInd(ShipType type)
            {
                return _allPremiumShips.IndexOf(type);
            }
        }
    }
}
