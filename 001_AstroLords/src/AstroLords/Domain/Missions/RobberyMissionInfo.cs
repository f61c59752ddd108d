/*
 * Represents a raid mission built from a command payload: a robbery status, an optional battle
 * result and the lords taking part. ApplyCommandData takes the user name from the player currently
 * being parsed and lets the base parse its fields. It then builds the lord list from the result's
 * attacker lords when there is a result, and from the payload's "lords" array otherwise. The
 * status drives the result, battle and progress properties, and finishing the mission sends a
 * fraction update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
  public class RobberyMissionInfo : MissionWithResult
  {
    public RobberyMissionStatus status;
    public bool isLordContainsResults;
    /// <summary>
    /// Filled from the result's attacker lords, or by ParseLords; _caps mirrors only the entries
    /// ParseLords creates.
    /// </summary>
    private IList _lords;

    private List<LordInfo> _caps;

    public RobberyMissionInfo(CommandData data) : base(data) {}

    public static void SetDebugMissionPosition(IEnumerable<MissionResutLordInfo> caps, string missionId)
    {
      foreach (var cap in caps)
        SetDebugMissionPosition(cap, missionId);
    }

    /// <summary>
    /// Lords already placed on a mission or in a mission defending battle keep their position; any
    /// other lord is marked as being on this mission.
    /// </summary>
    public static void SetDebugMissionPosition(LordInfo cap, string missionId)
    {
      if (cap.position.Type == BaseLordLocation.LordsPositionType.MISSION || cap.position.Type == BaseLordLocation.LordsPositionType.MISSION_DEFENDING_BATTLE) 
        return;

      cap.SetHackMissionPosition(missionId);
    }

    public override void ApplyCommandData(CommandData data)
    {
      // Set before base parsing and before ParseLords, which both rely on userName for statistics
      // and lord owners.
      if (!string.IsNullOrEmpty(MissionsModel.CurrentlyParsedPlayerName))
        userName = MissionsModel.CurrentlyParsedPlayerName;

      base.ApplyCommandData(data);

      status = EnumUtils.parse<RobberyMissionStatus>(data.GetInt("status"));

      // Statistics are computed for this mission's accessory and user, then every lord list in the
      // result gets this mission's position.
      if (result != null)
      {
        result.calculateStatisticsForAccessory(accessory, userName);
        
        if (result.attacker != null && result.attacker.lords != null)
          SetDebugMissionPosition(result.attacker.lords, id);

        if (result.defender != null && result.defender.lords != null)
          SetDebugMissionPosition(result.defender.lords, id);

        if (result.attackers != null)
        {
          foreach (var a in result.attackers)
            SetDebugMissionPosition(a.lords, id);
        }

        if (result.defenders != null)
        {
          foreach (var a in result.defenders)
            SetDebugMissionPosition(a.lords, id);
        }
      }

      if (result != null)
      {
        // This branch expects result.attacker and its lords to be present. The list holds the
        // single attacker's lords plus every extra attacker's lords; defenders are not added.
        var array = new MissionResutLordInfo[result.attacker.lords.Count];
        result.attacker.lords.CopyTo(array);
        var list = ListUtils.convertArrayListToList<MissionResutLordInfo>(array);
        if (result.attackers != null)
        {
          foreach(var attackers in result.attackers)
            list.AddRange(attackers.lords);
        }
        _lords = list;
        // Marks the lord entries as result-bearing; resultStatus treats a false flag like a
        // missing result.
        isLordContainsResults = true;
      }
      else
      {
        ParseLords(data);
      }
    }

    public DateTime GetBattleTime
    {
      get
      {
        if (result != null)
        {
          return AppUtils.localDateByTimestamp(result.BattleStartTime);
        }
        // Without a result the default DateTime is returned.
        return new DateTime();
      }
    }

    public override string LocalizedStatus
    {
      get
      {
        switch (status)
        {
          case RobberyMissionStatus.RETURNING:
            return AstroLordsLocalization.getValue("RETURNING");

          case RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE:
          case RobberyMissionStatus.WAITING_TO_JOIN_BATTLE:
            return AstroLordsLocalization.getValue("WAITING_BATTLE");

          case RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS:
            return AstroLordsLocalization.getValue("WAITING_BATTLE_RESULT");

          default:
            return base.LocalizedStatus;
        }
      }
    }

    public string GetFormatedType
    {
      get { return AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", type.ToString()); }
    }

    /// <summary>
    /// Checks run in order: canceled, then finished without a result reads as canceled. While
    /// returning, the result is read from this side's point of view: for an incoming attack that
    /// the attacker won, this yields RESULT_FAULT. Moving or waiting in battle is in progress;
    /// anything else falls to the base.
    /// </summary>
    public override MissionResultStatus resultStatus
    {
      get
      {
        if (canceled)
          return MissionResultStatus.CANCELED;

        if (status == RobberyMissionStatus.FINISHED)
        {
          if (!isLordContainsResults || result == null)
            return MissionResultStatus.CANCELED;
        }

        if (status == RobberyMissionStatus.RETURNING)
        {
          if (!isLordContainsResults || result == null)
            return MissionResultStatus.IN_PROGRESS;
          if (accessory == MissionAccessory.INCOMING_ATTACK)
            return isAttackerWin ? MissionResultStatus.RESULT_FAULT : MissionResultStatus.RESULT_SUCCESS;
          else
            return isAttackerWin ? MissionResultStatus.RESULT_SUCCESS : MissionResultStatus.RESULT_FAULT;
        }
        if (status == RobberyMissionStatus.MOVING_TO_DESTINATION || isInBattle)
        {
          return MissionResultStatus.IN_PROGRESS;
        } 
        
        return base.resultStatus;
      }
    }


    public override bool isReturning
    {
      get { return this.status == RobberyMissionStatus.RETURNING; }
    }

    public override float FlightProgress
    {
      get
      {
        // In any of the three waiting states the fleet has arrived, so flight progress is reported
        // as complete.
        if (status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS || status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE ||
            status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE)
          return 1.0f;

        return base.FlightProgress;
      }
    }

    public override bool IsFinished
    {
      get { return this.status == RobberyMissionStatus.FINISHED; }
    }

    /// <summary>
    /// Needs a result; result.attacker is dereferenced without a check.
    /// </summary>
    protected override bool isAttackerWin { get { return result != null && result.attacker.isWin; } }

    public override bool isInProgress
    {
      get { return this.status != RobberyMissionStatus.FINISHED; }
    }

    /// <summary>
    /// Covers all three waiting states, while IsInBattle and CanJoinBattle accept only
    /// WAITING_FOR_BATTLE_RESULTS.
    /// </summary>
    public bool isInBattle
    {
      get
      {
        return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS ||
          status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE || status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE;
      }
    }

    public bool CanJoinBattle
    {
      get
      {
        return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS;
      }
    }

    /// <summary>
    /// A single list is reused: each read of Lords clears and refills it, so a list returned
    /// earlier changes as well.
    /// </summary>
    private List<LordInfo> _cachedLords = new List<LordInfo>();
    public IList getLords
    {
      get { return _lords; }
      set { _lords = value; }
    }

    public override List<LordInfo> Lords
    {
      get
      {
        _cachedLords.Clear();
        // Each entry is cast to ExtendedLordInfo, which covers the MissionResutLordInfo entries
        // too.
        foreach (ExtendedLordInfo info in _lords)
          _cachedLords.Add(info);
        return _cachedLords;
      }
    }

    public bool isNeedLords
    {
      // && binds before ||, so a canceled mission always needs lords. Otherwise lords are needed
      // unless the mission is finished or returning with a result; for example, returning with a
      // result and not canceled gives false.
      get { return status != RobberyMissionStatus.FINISHED && (!(isReturning && result != null)) || canceled; }
    }

    protected virtual void ParseLords(CommandData data)
    {
      if (_lords == null)
        _lords = new List<ExtendedLordInfo>();
      if (_caps == null)
        _caps = new List<LordInfo>();
      _lords.Clear();
      _caps.Clear();
      var captains = data.GetArray("lords");
      // The first entry decides the type for all of them: if it has a "spent" key, every entry
      // becomes a result lord. An empty array gives false and plain extended lords.
      isLordContainsResults = captains.Count > 0 ? (captains[0] as CommandData).ContainsKey("spent") : false;
      var typeOfCap = isLordContainsResults ? typeof(MissionResutLordInfo) : typeof(ExtendedLordInfo);
      // The owner defaults to this user, created if unknown. For missions that are not the
      // player's own, a missing player is added with the alien flag taken from the name.
      var ownerId = PlayerModel.GetPlayerAddIfNotExists(userName).Id;

      if (accessory != MissionAccessory.OWN)
      {
        var player = PlayerModel.GetPlayer(userName);
        if(player == null)
          player = PlayerModel.AddPlayer(userName, (DiplomacyService.GetPlayerTypeFromName(userName) == Diplomacy.PlayerType.ALIEN), false);
        ownerId = player.Id;
      }
        
      foreach (CommandData cap in captains)
      {
        CommandData emptyData;
        // With the debug flag on, each lord is built from empty data instead of its payload.
        if (DebugPanel.DebugFailToShowRobberyMissionCaptains)
          emptyData = new CommandData();
        else
          emptyData = cap;

        var obj = new object[] {emptyData, ownerId};
        // Created by reflection with the payload and owner id as constructor arguments.
        var newInfo = (ExtendedLordInfo) ClassUtils.createInstance(typeOfCap, obj);
        newInfo.SetUseOnlyCaptainCalculatedBuffs();
        SetDebugMissionPosition(newInfo, id);
        _lords.Add(newInfo);
        _caps.Add(newInfo);
      }
    }


    protected override object customStatus
    {
      get { return this.status; }
    }

    public override bool isMovingToDestination
    {
      get { return this.status == RobberyMissionStatus.MOVING_TO_DESTINATION; }
    }

    public override bool UpdatesGenerals
    {
      get
      {
        // Missions other than union missions always update generals; union missions do so only
        // when the current player has their own assistance on this mission.
        if (accessory != MissionAccessory.UNION)
          return true;
        if (PlayerModel.CurrPlayer == null || PlayerModel.CurrPlayer.Missions == null)
          return false;
        return PlayerModel.CurrPlayer.Missions.MyAssistanceExists(this);
      }
    }

    public override bool UpdatesDiplomacy
    {
      get { return true; }
    }

    public override List<LordInfo> GetLords()
    {
      // Without a result, only the lords parsed from the payload are returned.
      if (result == null)
        return _caps;
      return base.GetLords();
    }

    public void ShowRobbedShellsWindow()
    {
      UsedWeaponsPopup.Show(result.robbed.Container, false);
    }

    public void ShowSpentWeaponWindow()
    {
      // The spent-weapons window opens only when some shells were spent.
      if (result.spent.SpentContainer.GetQuantityByCategory(EntityCategory.Shell) != 0)
        UsedWeaponsPopup.Show(result.spent.SpentContainer, true);
    }

    public override bool IsInBattle
    {
      get { return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS; }
    }

    public override void OnMissionFinished()
    {
      base.OnMissionFinished();
      // Sends a fraction update once base finishing has run.
      SyncCommand.SendUpdateFraction(null);
    }
  }
}
