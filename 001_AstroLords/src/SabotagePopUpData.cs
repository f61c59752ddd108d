/*
 * Precomputes the sabotage pop-up values. These are the spies that survive the mission's loss
 * fraction, an access level lowered by one, and four effect percentages. Each percentage is the
 * type's multiplier times the surviving spies times 100, rounded, made positive and capped at
 * maxSabotage.
 */
using UnityEngine;
using AstroLords.Configs;
using AstroLords.Domain.Diplomacy;

public class SabotagePopUpData
{
    public readonly WarBaseInfo destinationBaseInfo;
    public readonly string userName;
    public readonly int mySpies;
    public readonly int spiesAfter;
    public readonly int accessLevel;
    public readonly int habitatPercanteg;
    public readonly int productionPercanteg;
    public readonly int repairPercanteg;
    public readonly int mineralsPercanteg;

    public SabotagePopUpData(string userName, WarBaseInfo destinationBaseInfo, int spiesOnEnemyBase, int accessLevel)
    {
        this.userName = userName;
        this.destinationBaseInfo = destinationBaseInfo;
        this.mySpies = spiesOnEnemyBase;
        // Surviving spies: spies minus the loss fraction times spies, truncated toward zero. With 10 spies and
        // 0.3 the result is 7.
        this.spiesAfter = mySpies - (int)(ConfigController.Instance.getConfig<MissionConfig>().spiesLossInPercentage * mySpies);
        // Lowered by one with a floor of 0: 3 gives 2, while 1 and 0 both give 0.
        this.accessLevel = Mathf.Max(0, accessLevel - 1);

        // The cap is turned from a fraction into a percent: 0.5 gives 50.
        int maxSabotage = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().maxSabotage * 100);

        // Example: multiplier -0.02 with 7 spies gives -14, then 14, then min(14, 50) = 14. With
        // 30 spies it gives 60, capped to 50. Abs drops the sign.
        habitatPercanteg = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().sabotageMultiplierMap[SabotageType.HABITAT] * spiesAfter * 100);
        habitatPercanteg = Mathf.Min(Mathf.Abs(habitatPercanteg), maxSabotage);

        productionPercanteg = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().sabotageMultiplierMap[SabotageType.SHELL_PRODUCTION] * spiesAfter * 100);
        productionPercanteg = Mathf.Min(Mathf.Abs(productionPercanteg), maxSabotage);

        repairPercanteg = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().sabotageMultiplierMap[SabotageType.STARBASE_REPAIR] * spiesAfter * 100);
        repairPercanteg = Mathf.Min(Mathf.Abs(repairPercanteg), maxSabotage);

        mineralsPercanteg = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().sabotageMultiplierMap[SabotageType.MINERALS_PRODUCTION] * spiesAfter * 100);
        mineralsPercanteg = Mathf.Min(Mathf.Abs(mineralsPercanteg), maxSabotage);
    }
}
