/*
 * Collects mission settings from server config data. These cover slot and storage limits, arrival
 * time bounds per mission type, acceleration prices and multipliers, and pirate raid, exploration,
 * espionage, sabotage and assist values. The constructor moves between the root object and nested
 * sections, so the order and source of each read matter. Lookups return fixed defaults for
 * unconfigured mission types, and helpers build premium popup data from the stored deuterium
 * prices. Instance is fetched from ConfigController on each access.
 */
using System;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Astrolords.Datatypes;
using AstroLords.Configs;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain.Interfaces;
using AstroLords.UI;
using AstroLords.UI.Premium;
using UnityEngine;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI.Popups;
using AstroLords.Utilities;

public class MissionConfig : AstroLords.Domain.BaseDataConfigInfo
{
    public readonly float transportationTax;
    public readonly int missionSlotsLimit;
    public readonly int missionStorageLimit;
    public readonly int pirateRaidMissionArrivalTimeInMinutes;
    public readonly int maxItemsInPage;
    public readonly int defaultRetreatHPInPercentageForLordShipInAttackingMission;
    public readonly Dictionary<MissionType, int> missionTypeToAccelerationPriceInDeuterium;
    public readonly Dictionary<MissionType, float> missionTypeToArrivalTimeAccelerationMultiplier;
    public readonly int mineralsCapacityPerExplorer;
    public readonly int microchipsCapacityPerExplorer;
    public readonly int maxLostPilots;
    public readonly long ExplorationDuration;
    public readonly long PirateRaidDuration;
    public readonly long AssistAttackBorderTime;
    public readonly long AssistAttackIncreaseTime;
    public readonly float EspionageArrivalTimeMultiplier;
    public readonly float InitialMissionSpeed;
    public readonly float ArrivalTimeMultiplierForAlliedDestination;
    public readonly float DeniedTimeIntervalInPercentageForAssistMission;
    /// <summary>
    /// Per-type arrival time bounds. Types without an entry get 0 and long.MaxValue from the
    /// getters.
    /// </summary>
    private Dictionary<AstroLords.Domain.Missions.MissionType, long> _minArrivalTimes;
    private Dictionary<AstroLords.Domain.Missions.MissionType, long> _maxArrivalTimes;

    public readonly float spiesLossInPercentage;

    public readonly Dictionary<SabotageType, float> sabotageMultiplierMap;

    public readonly long supportMaxAssistanceTime;

    public readonly int involvedLordsLimit;

    public readonly long espionageMissionCooldownInterval;

    public readonly EntityContainer espionageMissionSendOutRadarRangePrice;

    public readonly float maxSabotage;

    public readonly int surpriceActivatePrice;

    public readonly float microchipMultiplierForShipLevel;

    public readonly float microchipMultiplierForLordPerHour;

    public readonly int improvedResourcesTransportationPriceInDeuterium;

    public readonly int improvedCyborgsTransportationPriceInDeuterium;

    /// <summary>
    /// Fixed table, not read from config. ATTACK_ASSISTANCE, CYBORGS_TRANSPORTATION and ESCAPE are
    /// set to false, and a type missing from the table makes IsAcceleratable throw
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<MissionType, bool> _isAcceleratable = new Dictionary<MissionType, bool>()
    {
	    {AstroLords.Domain.Missions.MissionType.PIRATE_RAID, true},
        {AstroLords.Domain.Missions.MissionType.ESPIONAGE, true},
        {AstroLords.Domain.Missions.MissionType.ROBBERY, true},
        {AstroLords.Domain.Missions.MissionType.CAPTURE, true},
        {AstroLords.Domain.Missions.MissionType.ATTACK_ASSISTANCE, false},
        {AstroLords.Domain.Missions.MissionType.SUPPORT, true},
        {AstroLords.Domain.Missions.MissionType.COUNTER_ESPIONAGE_ON_ALLY, true},
        {AstroLords.Domain.Missions.MissionType.CAPTURE_EMPTY_ASTEROID, true},
        {AstroLords.Domain.Missions.MissionType.EXPLORATION, true},
		{AstroLords.Domain.Missions.MissionType.CYBORGS_TRANSPORTATION, false},
        {AstroLords.Domain.Missions.MissionType.LORDS_RELOCATION, true},
        {AstroLords.Domain.Missions.MissionType.SPIES_EVACUATION, true},
	    {AstroLords.Domain.Missions.MissionType.ESCAPE, false}
    };

    public MissionConfig(CommandData data) : base(data)
    {
        // Keeps the root object because data is later reassigned to nested sections. Root-level
        // reads after that reassignment must go through rawMissionData.
        CommandData rawMissionData = data;

        missionSlotsLimit = data.GetInt("missionSlotsLimit");
        missionStorageLimit = data.GetInt("missionStorageSizeLimit");
        transportationTax = data.GetFloat("transportationTax");
        InitialMissionSpeed = data.GetFloat("initialSpeed");
        ArrivalTimeMultiplierForAlliedDestination = data.GetFloat("arrivalTimeMultiplierForAlliedDestination");
        DeniedTimeIntervalInPercentageForAssistMission = data.GetFloat("deniedTimeIntervalInPercentageForAssistMission");

        this._minArrivalTimes = new Dictionary<MissionType, long>();
        this._maxArrivalTimes = new Dictionary<MissionType, long>();
        CommandData arrivalTime = data.GetCommandData("arrivalTime");
        // Each key must be a MissionType member name, since Enum.Parse throws on anything else.
        // Every entry is read for both minArrivalTime and maxArrivalTime.
        foreach (string currentMissionString in arrivalTime.GetKeys())
        {
            AstroLords.Domain.Missions.MissionType currentMissionType = (AstroLords.Domain.Missions.MissionType)Enum.Parse(typeof(AstroLords.Domain.Missions.MissionType), currentMissionString);
            CommandData currentMissionArrivalTime = arrivalTime.GetCommandData(currentMissionString);
            _minArrivalTimes.Add(currentMissionType, currentMissionArrivalTime.GetLong("minArrivalTime"));
            _maxArrivalTimes.Add(currentMissionType, currentMissionArrivalTime.GetLong("maxArrivalTime"));
        }

        improvedResourcesTransportationPriceInDeuterium = data.GetInt("improvedResourcesTransportationPriceInDeuterium");
        improvedCyborgsTransportationPriceInDeuterium = data.GetInt("improvedCyborgsTransportationPriceInDeuterium");

        CommandData pirateRaidData = data.GetCommandData("pirateRaid");
        // The raid arrival time is kept in whole minutes, and the duration is rebuilt from them in
        // int arithmetic. For example, 30 minutes gives 30 * 60 * 1000 = 1,800,000 ms; the product
        // fits an int only up to 35,791 minutes.
        pirateRaidMissionArrivalTimeInMinutes =
            (int) DateUtils.totalMinutesFromMilliseconds(pirateRaidData.GetLong("arrivalTime"));
        PirateRaidDuration = pirateRaidMissionArrivalTimeInMinutes * 60 * 1000;

        CommandData assistAttackData = data.GetCommandData("assistAttackMission");
        AssistAttackBorderTime = assistAttackData.GetLong("borderTime");
        AssistAttackIncreaseTime = assistAttackData.GetLong("increaseTime");

        // Keys are mission type names parsed with EnumUtils.parse. Types missing here get -1 from
        // GetAcceleratePrice and int.MaxValue from GetMissionAccelerationPrice.
        CommandData rawMissionTypeToAccelerationPriceInDeuterium = data.GetCommandData("missionTypeToAccelerationPriceInDeuterium");
        missionTypeToAccelerationPriceInDeuterium = new Dictionary<MissionType, int>();
        foreach (var missionTypeName in rawMissionTypeToAccelerationPriceInDeuterium.GetKeys())
        {
            missionTypeToAccelerationPriceInDeuterium.Add(EnumUtils.parse<MissionType>(missionTypeName), rawMissionTypeToAccelerationPriceInDeuterium.GetInt(missionTypeName));
        }

        CommandData rawMissionTypeToArrivalTimeAccelerationMultiplier = data.GetCommandData("missionTypeToArrivalTimeAccelerationMultiplier");
        missionTypeToArrivalTimeAccelerationMultiplier = new Dictionary<MissionType, float>();
        foreach (var missionTypeName in rawMissionTypeToArrivalTimeAccelerationMultiplier.GetKeys())
        {
            missionTypeToArrivalTimeAccelerationMultiplier.Add(EnumUtils.parse<MissionType>(missionTypeName), rawMissionTypeToArrivalTimeAccelerationMultiplier.GetFloat(missionTypeName));
        }

        maxItemsInPage = data.GetInt("maxItemsInPage");
        defaultRetreatHPInPercentageForLordShipInAttackingMission = data.GetInt("defaultRetreatHPInPercentageForLordShipInAttackingMission");

        supportMaxAssistanceTime = data.GetLong("supportMaxAssistanceTime");

	    // travellingPrice, surprise, espionage, sabotage and attack sections are all read from the
	    // root through rawMissionData.
	    CommandData travellingPriceData = rawMissionData.GetCommandData("travellingPrice");
        microchipMultiplierForShipLevel = travellingPriceData.GetFloat("microchipMultiplierForShipLevel");
        microchipMultiplierForLordPerHour = travellingPriceData.GetFloat("microchipMultiplierForLordPerHour");

        // data now points at explorationMission, so the next reads and the later
        // resourceCapacityPerExplorer lookup are relative to that section.
        data = data.GetCommandData("explorationMission");
        maxLostPilots = data.GetInt("maxLostPilots");
        // Minutes are converted to milliseconds in long arithmetic; for example, 60 gives
        // 3,600,000.
        ExplorationDuration = data.GetLong("arrivalTimeInMinutes")*60*1000;

        CommandData surpriceData = rawMissionData.GetCommandData("surprise");
        EntityContainer adventurePricesEntityContainer = new EntityContainer(surpriceData.GetCommandData("price"));
        // Only the deuterium amount of the surprise price is kept.
        surpriceActivatePrice = adventurePricesEntityContainer.GetQuantityInEntityType(EntityType.Deuterium);

        data = data.GetCommandData("resourceCapacityPerExplorer");
        // Keys are the upper-cased ResourceType member names; for example, Mineral becomes
        // MINERAL.
        mineralsCapacityPerExplorer = data.GetInt(AstroLords.Domain.Resources.ResourceType.Mineral.ToString().ToUpper());
        microchipsCapacityPerExplorer = data.GetInt(AstroLords.Domain.Resources.ResourceType.Microchip.ToString().ToUpper()); 

        CommandData espionageMissionData = rawMissionData.GetCommandData("espionageMission");
        espionageMissionCooldownInterval = espionageMissionData.GetLong("cooldownInterval");
        espionageMissionSendOutRadarRangePrice = new EntityContainer(espionageMissionData.GetCommandData("sendOutRadarRangePrice"));
        EspionageArrivalTimeMultiplier = espionageMissionData.GetFloat("arrivalTimeMultiplier");

        CommandData sabotationData = rawMissionData.GetCommandData("sabotage");
        spiesLossInPercentage = sabotationData.GetFloat("spiesLoss");
        maxSabotage = sabotationData.GetFloat("maxSabotage");

        involvedLordsLimit = rawMissionData.GetCommandData("attackMission").GetInt("involvedLordsLimit");

        sabotageMultiplierMap = new Dictionary<SabotageType, float>();
        // Each sabotage type name maps to an object holding its multiplier. Dictionary.Add throws
        // on a repeated type.
        var sabotageTypesData = sabotationData.GetCommandData("types").GetCopyOfDictonary();
        foreach (string nameSabotageType in sabotageTypesData.Keys)
        {
            var sabotageType = EnumUtils.parse<SabotageType>(nameSabotageType);
            var multiplier = ((CommandData)sabotageTypesData[nameSabotageType]).GetFloat("multiplier");
            sabotageMultiplierMap.Add(sabotageType, multiplier);
        }
    }

    public static MissionConfig Instance
    {
        // Looked up through ConfigController on every access rather than cached here.
        get { return ConfigController.Instance.getConfig<MissionConfig>(); }
    }

    public static int GetAcceleratePrice(MissionType mission)
    {
        // -1 marks an unpriced mission type here, whereas GetMissionAccelerationPrice returns
        // int.MaxValue for the same case.
        if (!Instance.missionTypeToAccelerationPriceInDeuterium.ContainsKey(mission))
            return -1;
        return Instance.missionTypeToAccelerationPriceInDeuterium[mission];
    }

    public long GetMinArrivalTime(AstroLords.Domain.Missions.MissionType Type)
    {
        // Unconfigured types are bounded by 0 from below and long.MaxValue from above, which
        // leaves them unconstrained.
        if (_minArrivalTimes.ContainsKey(Type))
            return _minArrivalTimes[Type];
        return 0;
    }

    public long GetMaxArrivalTime(AstroLords.Domain.Missions.MissionType Type)
    {
        if (_maxArrivalTimes.ContainsKey(Type))
            return _maxArrivalTimes[Type];
        return long.MaxValue;
    }

    public bool IsAcceleratable(MissionType type)
    {
        // Indexes the fixed table directly, so an unlisted type throws KeyNotFoundException.
        return _isAcceleratable[type];
    }

    //premium services
    public OneTimePremiumPopUpData accelerateMissionPremiumService(MissionType missionType, object data, GameObject receiver)
    {
        // Indexes the price map directly, so a type without an acceleration price throws
        // KeyNotFoundException.
        return new OneTimePremiumPopUpData(OneTimePremiumType.ACCELERATE_MISSION, missionTypeToAccelerationPriceInDeuterium[missionType], receiver, data);
    }

    public OneTimePremiumPopUpData accelerateTransportationCyborgsPremiumService(object data, GameObject receiver = null)
    {
        return new OneTimePremiumPopUpData(OneTimePremiumType.ACCELERATE_TRANSPORTATION_CYBORGS, improvedCyborgsTransportationPriceInDeuterium, receiver, data);
    }

    public OneTimePremiumPopUpData accelerateTransportationResourcesPremiumService(object data, GameObject receiver = null)
    {
        return new OneTimePremiumPopUpData(OneTimePremiumType.ACCELERATE_TRANSPORTATION_RESOURCES, improvedResourcesTransportationPriceInDeuterium, receiver, data);
    }

    public static int GetMissionAccelerationPrice(MissionType missionType)
    {
        // Unlike GetAcceleratePrice, an unpriced type yields int.MaxValue here.
        return Instance.missionTypeToAccelerationPriceInDeuterium.ContainsKey(missionType) ? Instance.missionTypeToAccelerationPriceInDeuterium[missionType] : int.MaxValue; 
    }

    public static string LocalizedMissionType(MissionType type)
    {
        // Builds the localization key from the enum name; for example, ESPIONAGE looks up
        // MISSION_TYPE_TITLE_ESPIONAGE.
        return AstroLordsLocalization.getValue("MISSION_TYPE_TITLE_" + type);
    }
}
