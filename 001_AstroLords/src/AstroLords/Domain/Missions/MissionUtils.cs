/*
 * Static helpers that branch on the concrete mission type. They answer where a mission is going or
 * located, whether its fleet is in motion, which colour marks it, and which user name it carries.
 */
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
  public static class MissionUtils
  {
    public static MissionDestinationBaseInfo getDestinationByMission(MissionInfo mission)
    {
      if (mission is MissionWithDestination)
      {
        return (mission as MissionWithDestination).destination;
      }
      if (mission is MissionWithBaseDestination)
      {
        // A base-destination mission only holds the base, so each call wraps it in a new
        // destination info together with the mission owner's name.
        return new MissionDestinationBaseInfo(mission.userName, (mission as MissionWithBaseDestination).destination);
      }
      return null;
    }

    public static bool isMovingMissionStatus(MissionInfo mission)
    {
      if (mission is RobberyMissionInfo)
      {
        // Robbery and support missions count as moving only while in progress and not sitting in
        // battle or on the target base.
        return !(mission as RobberyMissionInfo).isInBattle && mission.isInProgress;
      }
      if (mission is SupportMissionInfo)
      {
        return !(mission as SupportMissionInfo).isOnTargetBase && mission.isInProgress;
      }
      return mission.isInProgress; 
    }

    public static Base.BaseLocationInfo getLocationByMission(MissionInfo mission)
    {
      if (mission is ExplorationMissionInfo)
      {
        // Exploration is checked first because its destination carries the location directly.
        return (mission as ExplorationMissionInfo).destination.location;
      }
      var missionDestinationBaseInfo = getDestinationByMission(mission);
      if (missionDestinationBaseInfo != null)
      {
        return missionDestinationBaseInfo.destinationBase.ShownLocationInfo;
      }
      return null;
    }

    public static Color colorByMission(MissionInfo mission)
    {
      if (mission is AttackMissionInfo)
      {
        // The player's own attacks get a darker red than other attacks.
        return mission.accessory == MissionAccessory.OWN ? new Color(0.7058824f, 0.11764706f, 0f) : Color.red;
      }
      if (mission is EspionageMissionInfo)
      {
        return Color.red;
      }
      if (mission is ExplorationMissionInfo)
      {
        return Color.blue;
      }
      return Color.white;
    }

    public static void applyOwnUserName(MissionInfo mission, string playerName)
    {
      // Only the player's own missions are renamed; others keep the name they were parsed with.
      if (mission.accessory != MissionAccessory.OWN)
        return;
      
      mission.userName = playerName;
    }
  }
}
