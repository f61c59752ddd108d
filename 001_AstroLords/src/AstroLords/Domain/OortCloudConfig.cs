/*
 * Parses the Oort cloud settings node into read-only values for asteroid movement, maneuver prices
 * and intervals, the client radar refresh and the nebulas, and publishes the newest instance
 * through the static Instance property. Optional keys keep their field-initializer defaults when
 * absent, while nodes such as "asteroidMovement", its "maneuver" child, "scienceRequirement" and
 * "nebulas" are read directly. Helper members turn the stored millisecond intervals into minutes,
 * pick the Kuiper cloud limit by the current resource quality, and build the popup data for paying
 * to accelerate a maneuver.
 */
namespace AstroLords.Domain
{
    using Astrolords.Datatypes;
    using AstroLords.Configs;
    using AstroLords.UI.Premium;
    using System.Collections.Generic;
    using UnityEngine;

    public sealed class OortCloudConfig : BaseDataConfigInfo
    {
        public readonly ScienceInfo scienceRequirementForAsteroidMovement;
        public readonly TreeScienceType scienceCategoryRequirementForAsteroidMovement;
        public readonly int initialAsteroidSpeed;
        public readonly int maneuverSpeedChangingPricePerUnitInMinerals;
        public readonly int maneuverSpeedChangingPricePerUnitInEnergy;
        public readonly int maneuverDegreeChangingPricePerUnitInMinerals;
        public readonly int maneuverDegreeChangingPricePerUnitInEnergy;
        public readonly int maxAsteroidSpeed;
        public readonly float speedChangingValue;
        public readonly long speedChangingTimeInterval;
        public readonly float degreeChangingValue;
        public readonly long degreeChangingTimeInterval;
        public readonly int maneuverAccelerationPriceInDeuterium;
        public readonly long acceleratedManeuverSpeedChangingTimeInterval;
        public readonly long acceleratedManeuverDegreeChangingTimeInterval;
        public readonly int oortCloudRadius;
        public readonly float driftSpeedInSpeedUnit;
        public readonly int daysSpentInDriftNeededForFullTurnAroundCloud;
        /// <summary>
        /// Holds one NebulaConfigInfo for each key of the "nebulas" node, keyed by that same
        /// string.
        /// </summary>
        public readonly Dictionary<string, NebulaConfigInfo> nebulasMapConfig = new Dictionary<string, NebulaConfigInfo>();
        /// <summary>
        /// The 600 second default is used when "clientOortUpdateTimeInSeconds" is missing;
        /// RadarUpdateDuration converts this value to milliseconds.
        /// </summary>
        public readonly float oortUpdateTimeInSeconds = 600f;
        /// <summary>
        /// These are the high and low quality limits for Kuiper cloud entries; optional keys can
        /// override both defaults, and MaxNubesInKuiper chooses between them.
        /// </summary>
        private readonly int _maxNubesInKuiperHighQuality = 40;
        private readonly int _maxNubesInKuiperLowQuality = 15;
        public const float OortCloudVisualRadiusDefault = 15f;
        public const float OortCloudVisualRadiusThickness = 0.1f;
        public const float OortCloudVisualRadiusMin = 14.9f;
        public const float KuiperMinRadius = 4f;
        public const float KuiperMaxRadius = 8f;
        public const float KuiperMinHeight = -1f;
        public const float KuiperMaxHeight = 1f;
        public const float RadarDistFromSun = 14.9f;

        public OortCloudConfig(CommandData commandData) : base(commandData)
        {
            // Instance is assigned before any parsing, so it already points at this object even if
            // a later read throws.
            Instance = this;
            if (commandData.ContainsKey("clientOortUpdateTimeInSeconds"))
            {
                // The value is read as a long and widened to float, so only whole seconds come
                // from the config.
                this.oortUpdateTimeInSeconds = commandData.GetLong("clientOortUpdateTimeInSeconds");
            }
            CommandData asteroidMovementData = commandData.GetCommandData("asteroidMovement");
            CommandData maneuverData = asteroidMovementData.GetCommandData("maneuver");
            this.maneuverSpeedChangingPricePerUnitInMinerals = maneuverData.GetInt("speedChangingPricePerUnitInMinerals");
            this.maneuverSpeedChangingPricePerUnitInEnergy = maneuverData.GetInt("speedChangingPricePerUnitInEnergy");
            this.maneuverDegreeChangingPricePerUnitInMinerals = maneuverData.GetInt("degreeChangingPricePerUnitInMinerals");
            this.maneuverDegreeChangingPricePerUnitInEnergy = maneuverData.GetInt("degreeChangingPricePerUnitInEnergy");
            this.acceleratedManeuverSpeedChangingTimeInterval = maneuverData.GetLong("acceleratedSpeedChangingTimeInterval");
            this.acceleratedManeuverDegreeChangingTimeInterval = maneuverData.GetLong("acceleratedDegreeChangingTimeInterval");
            this.maneuverAccelerationPriceInDeuterium = maneuverData.GetInt("accelerationPriceInDeuterium");
            this.oortCloudRadius = commandData.GetInt("oortCloudRadius");
            this.maxAsteroidSpeed = asteroidMovementData.GetInt("maxSpeed");
            // The speed and degree changing values are read with GetInt and stored in float
            // fields.
            this.speedChangingValue = maneuverData.GetInt("speedChangingValue");
            this.speedChangingTimeInterval = maneuverData.GetLong("speedChangingTimeInterval");
            this.degreeChangingValue = maneuverData.GetInt("degreeChangingValue");
            this.degreeChangingTimeInterval = maneuverData.GetLong("degreeChangingTimeInterval");
            if (commandData.ContainsKey("MaxNubesInKuiper"))
            {
                this._maxNubesInKuiperHighQuality = commandData.GetInt("MaxNubesInKuiper");
            }
            if (commandData.ContainsKey("MaxNubesInKuiperLowQuality"))
            {
                this._maxNubesInKuiperLowQuality = commandData.GetInt("MaxNubesInKuiperLowQuality");
            }
            this.driftSpeedInSpeedUnit = asteroidMovementData.GetFloat("driftSpeedInSpeedUnit");
            this.initialAsteroidSpeed = asteroidMovementData.GetInt("initialSpeed");
            this.daysSpentInDriftNeededForFullTurnAroundCloud = asteroidMovementData.GetInt("daysSpentInDriftNeededForFullTurnAroundCloud");
            // The same scienceRequirement node feeds both the ScienceInfo and the tree category
            // taken from its "category" string.
            CommandData scienceRequirementData = asteroidMovementData.GetCommandData("scienceRequirement");
            this.scienceRequirementForAsteroidMovement = new ScienceInfo(scienceRequirementData);
            this.scienceCategoryRequirementForAsteroidMovement = EnumUtils.parse<TreeScienceType>(scienceRequirementData.GetString("category"));
            // The parameter is reassigned to the nebulas node; every value from the top-level node
            // has been read by this point.
            commandData = commandData.GetCommandData("nebulas");
            foreach (string str in commandData.GetKeys())
            {
                this.nebulasMapConfig.Add(str, new NebulaConfigInfo(commandData.GetCommandData(str)));
            }
        }

        /// <summary>
        /// Picks the accelerated or the normal degree interval, both held in milliseconds, and
        /// converts it with DateUtils; for example, a 120000 ms interval gives 2 minutes.
        /// </summary>
        public double getManeuverDegreeChangingTimeIntervalInMinutes(bool isAccelerated)
        {
            long milliseconds = isAccelerated ? this.acceleratedManeuverDegreeChangingTimeInterval : this.degreeChangingTimeInterval;
            return DateUtils.totalMinutesFromMilliseconds(milliseconds);
        }

        /// <summary>
        /// Makes the same accelerated-or-normal choice as the degree version, but for the speed
        /// intervals.
        /// </summary>
        public double getManeuverSpeedChangingTimeIntervalInMinutes(bool isAccelerated)
        {
            long milliseconds = isAccelerated ? this.acceleratedManeuverSpeedChangingTimeInterval : this.speedChangingTimeInterval;
            return DateUtils.totalMinutesFromMilliseconds(milliseconds);
        }

        /// <summary>
        /// Wraps the deuterium acceleration price in a one-time premium popup of type
        /// ACCELERATE_MANEUVER; receiver and data are handed to the popup constructor as given.
        /// </summary>
        public OneTimePremiumPopUpData accelerateAsteroidManeuverPremiumService(object data, GameObject receiver = null)
        {
            return new OneTimePremiumPopUpData(OneTimePremiumType.ACCELERATE_MANEUVER, this.maneuverAccelerationPriceInDeuterium, receiver, data);
        }

        /// <summary>
        /// Each constructor run sets this, so it refers to the most recently parsed config.
        /// </summary>
        public static OortCloudConfig Instance { get; private set; }

        public int MaxNubesInKuiper
        {
            get
            {
                // Quality index 0 selects the low quality limit (15 by default); every other index
                // selects the high quality limit (40 by default).
                return (QualityResourcesController.GetCurrResourceQualityInd() != 0 ? this._maxNubesInKuiperHighQuality : this._maxNubesInKuiperLowQuality);
            }
        }

        public long RadarUpdateDuration
        {
            get
            {
                // The float seconds are truncated to a whole number before the multiplication; for
                // example, 600 seconds gives 600000 ms.
                return (((long) this.oortUpdateTimeInSeconds) * 1000L);
            }
        }
    }
}
