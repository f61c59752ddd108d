/*
 * Reports building upgrade starts to analytics; only the main building's upgrade to level 2 is
 * sent.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Science;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Astrolords.Datatypes;

public class StatisticsTrackingController : MonoBehaviour 
{  
    public static void OnBuildingUpgradeStarted(int level, EntityType buildingType)
    {        
        // Turns the current level into the target level of the upgrade.
        level++;

        if (buildingType == EntityType.MainBuilding && level == 2)
        {
            Debug.Log("GoogleAnalytics.Instance.SendUpgradeMainBuidingToLevel " + level);
            GoogleAnalytics.Instance.SendUpgradeMainBuidingToLevel(level);
        }
    }
}
