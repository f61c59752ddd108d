/*
 * Meant to be called repeatedly. It picks at most one in-progress robbery mission of the current
 * player that fights soon or is already waiting in a battle, and joins the same balancer for that
 * mission. It does nothing while a battle is joined or entered or while balancers are changing.
 */
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public static class MissionBattleAtSameBalancerController
{
  /// <summary>
  /// Ten seconds in milliseconds.
  /// </summary>
  private const long SoonBattleTimeout = 10 * 1000;

  public static void Update()
  {
    if (ArenaModel.JoinedBattle != null) // joined battle already
      return;

    if (BattleClient.BattleEntered) // BattleClient already entered
      return;

    if (ALNetwork.IsChangingBalancers)
      return;

    List<RobberyMissionInfo> missions = null;
    foreach (var mission in PlayerModel.CurrPlayer.Missions.getMissions)
    {
      if (!mission.isInProgress)
        continue;

      var rmi = mission as RobberyMissionInfo;
      if (rmi == null)
        continue;

      // Soon means the next update is less than ten seconds past the current server tick. Example:
      // nextUpdateDate 100000, tick 91000 gives 90000 < 91000, so it is soon.
      bool isSoon = (rmi.status == RobberyMissionStatus.MOVING_TO_DESTINATION) && (rmi.nextUpdateDate - SoonBattleTimeout < AppGlobalVariables.ServerTick);
      bool isInBattle = rmi.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE || rmi.status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE;
      if (!isSoon && !isInBattle)
        continue;

      if (missions == null)
        missions = new List<RobberyMissionInfo>();
      missions.Add(rmi);
    }

    if (missions == null)
      return;

    // selecting mission
    RobberyMissionInfo missionInfo = null;
    // WAITING_TO_JOIN_BATTLE is picked first, then WAITING_IN_BATTLE_QUEUE, then the earliest
    // nextUpdateDate. Within each status the first mission found is kept.
    foreach (var m in missions)
    {
      if (missionInfo == null)
      {
        missionInfo = m;
        continue;
      }

      if (missionInfo.status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE)
        continue;

      if (m.status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE)
      {
        missionInfo = m;
        continue;
      }

      if (missionInfo.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
        continue;

      if (m.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
      {
        missionInfo = m;
        continue;
      }

      if (missionInfo.nextUpdateDate > m.nextUpdateDate)
        missionInfo = m;
    }

    if (AppGlobalVariables.ExtensiveLogging)
      Debug.Log("Connecting to same balancer for mission id = " + missionInfo.id);

    SameBalancerJoiner.Join(missionInfo.id, null, true);
  }
}
