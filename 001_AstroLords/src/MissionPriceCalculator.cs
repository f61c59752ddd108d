/*
 * Works out a mission's travel duration, and a separate duration that feeds microchip cost, from
 * the mission type and the source and destination positions. GetMissionPrice picks a fixed time,
 * the distance-based Calculate or, for attack assistance, the time left until the joined attack
 * lands. It then applies acceleration, the type's minimum arrival time and round-trip doubling.
 * CalcMicrochipsConsumptionInMission turns a lord and a duration in milliseconds into a microchip
 * count of at least one.
 */
using AstroLords.Base;
using AstroLords.Base.DynamicModels;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class MissionPriceCalculator
{
    public static void GetMissionPrice(long sourceBaseId,
        IReadonlyOortLocationModel destination,
        MissionType missionType,
        MissionInfo attackToJoinTo,
        bool accelerated,
        out long duration,
        out long durationForMicrochips)
    {
        IReadonlyBaseModel source = PlayerModel.CurrPlayer.GetBaseModel(sourceBaseId);
        switch (missionType)
        {
            case MissionType.EXPLORATION:
                duration = MissionConfig.Instance.ExplorationDuration;
                durationForMicrochips = -1;
                break;
            case MissionType.PIRATE_RAID:
                duration = MissionConfig.Instance.PirateRaidDuration;
                durationForMicrochips = -1;
                break;
            case MissionType.ESPIONAGE:
                duration = Calculate(source.Location, destination, missionType, source.MissionSpeed);
                // The multiplier is cast to long first, so a setting of 2.5 divides by 2.
                duration /= (long)MissionConfig.Instance.EspionageArrivalTimeMultiplier;
                durationForMicrochips = -1;
                break;
            case MissionType.SUPPORT:
            case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
            case MissionType.CYBORGS_TRANSPORTATION:
            case MissionType.LORDS_RELOCATION:
                // A larger multiplier lowers the speed and so lengthens the trip.
                duration = Calculate(source.Location, destination, missionType, source.MissionSpeed / MissionConfig.Instance.ArrivalTimeMultiplierForAlliedDestination);
                durationForMicrochips = duration;
                break;
            case MissionType.ROBBERY:
            case MissionType.CAPTURE:
            case MissionType.CAPTURE_EMPTY_ASTEROID:
                duration = Calculate(source.Location, destination, missionType, source.MissionSpeed);
                durationForMicrochips = duration;
                break;
            case MissionType.ATTACK_ASSISTANCE:
                long durationFromSource = attackToJoinTo.nextUpdateDate - AppGlobalVariables.ServerTick;
                // Acceleration is switched off for assistance, and duration is the time left until
                // the joined attack's nextUpdateDate.
                accelerated = false;
                long durationFromAssistAttackDestinationToAsteroid =
                    Calculate(source.Location, destination, missionType, source.MissionSpeed);
                durationForMicrochips = durationFromAssistAttackDestinationToAsteroid;
                duration = durationFromSource;
                // Long trips get extra time, capped so the total stays within the attack type's
                // maximum: with 50 left, an increase of 30 and a maximum of 70, only 20 is added.
                if (durationFromAssistAttackDestinationToAsteroid >= MissionConfig.Instance.AssistAttackBorderTime)
                {
                    // Завышаем прилет: подлететь точно не получится, ибо задержка рассчитывает со времени от отлета из базы
                    long maximumArrivalTime = MissionConfig.Instance.GetMaxArrivalTime(attackToJoinTo.type);
                    long increaseTime = MissionConfig.Instance.AssistAttackIncreaseTime;
                    long timeTakenIntoAccount = durationFromSource + increaseTime > maximumArrivalTime
                        ? maximumArrivalTime - durationFromSource
                        : increaseTime;
                    duration = duration + timeTakenIntoAccount;
                }
                break;
            default:
                duration = -1;
                durationForMicrochips = -1;
                break;
        }
        if (accelerated)
        {
            // If acceleration is requested for a type that cannot accelerate, duration becomes
            // long.MaxValue, which the minimum below leaves unchanged. durationForMicrochips is
            // never accelerated.
            long accTime = MissionConfig.Instance.IsAcceleratable(missionType)
                ? (long)(duration * MissionConfig.Instance.missionTypeToArrivalTimeAccelerationMultiplier[missionType])
                : long.MaxValue; //Trick
            duration = accTime;
        }

        // Applies to every type, so the default -1 is raised to that type's minimum.
        duration = MathHlp.Max(duration, MissionConfig.Instance.GetMinArrivalTime(missionType));

        if (missionType == MissionType.ROBBERY || missionType == MissionType.CAPTURE ||
            missionType == MissionType.SUPPORT || missionType == MissionType.ATTACK_ASSISTANCE)
        {
            durationForMicrochips *= 2; //round trip lasts twice as long
        }
    }

    /// <summary>
    /// Speed is scaled so that missionSpeed 1 covers half the cloud's circumference (pi times
    /// radius) in the type's maximum arrival time. With radius 100 and a maximum of 1000, one unit
    /// covers 0.314 per tick, so speed 2 over distance 157 takes 250, which is then clamped to the
    /// type's minimum and maximum.
    /// </summary>
    private static long Calculate(IReadonlyOortLocationModel source, IReadonlyOortLocationModel destination,
                                  MissionType missionType, float missionSpeed)
    {
        float oortCloudCircle = Mathf.PI * OortCloudConfig.Instance.oortCloudRadius;
        float serverlet = oortCloudCircle / MissionConfig.Instance.GetMaxArrivalTime(missionType);
        float speed = missionSpeed * serverlet;
        float dist = GeometryUtils.distanceBetweenLocations(source, destination, (float)OortCloudConfig.Instance.oortCloudRadius);
        long missionDuration = (long)(dist / speed);
        missionDuration = MathHlp.Clamp(missionDuration, MissionConfig.Instance.GetMinArrivalTime(missionType),
                                        MissionConfig.Instance.GetMaxArrivalTime(missionType));
        return missionDuration;
    }

    /// <summary>
    /// Adds a ship-level term to a per-hour lord-level term, floors the sum and keeps it at least
    /// 1. Multipliers 0.5 and 0.1, ship level 4, lord level 10 and 7,200,000 ms (two hours) give 2
    /// + 2 = 4.
    /// </summary>
    public static int CalcMicrochipsConsumptionInMission(LordInfo lord, long travellingDuration)
    {
        return Mathf.Max(1,
                         Mathf.FloorToInt
                                 (MissionConfig.Instance.microchipMultiplierForShipLevel * lord.ShipLevel +
                                  MissionConfig.Instance.microchipMultiplierForLordPerHour * lord.level * travellingDuration / (1000 * 60 * 60.0f)));
    }
}
