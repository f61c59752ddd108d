/*
 * Holds a support mission that sends lords to a target base, parsed from a command payload. For
 * the player's own missions only the lord ids are kept. For others, the payload's lord objects are
 * built into lord infos owned by the mission's user. An optional result gets support statistics
 * for that user. Staying, queueing, joining or waiting for results all count as sitting on the
 * target base.
 */
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Missions
{
  public class SupportMissionInfo : MissionWithResult
  {
    /// <summary>
    /// Filled only for the player's own missions; Lords and GetLords return _caps, which come from
    /// SetCaps or ParseLords.
    /// </summary>
    public int[] lordIds;

    public SupportStatus status;
    public int retreatPercentage;
    public long assistanceTime;

    public SupportMissionInfo(CommandData data)
      : base(data) {}

    private List<LordInfo> _caps;

    /// <summary>
    /// Stores the given list reference as is; later changes to it show through Lords.
    /// </summary>
    public void SetCaps(List<LordInfo> caps)
    {
      _caps = caps;
    }

    public override void ApplyCommandData(CommandData data)
    {
      base.ApplyCommandData(data);
      status = EnumUtils.parse<SupportStatus>(data.GetInt("status"));
      if (accessory != MissionAccessory.OWN)
      {
        ParseLords(data);
      }
      else
      {
        lordIds = ArrayUtils.convertArrayListTo<int>(data.GetArray("lords"));
      }
      retreatPercentage = data.GetInt("retreatPercentage");
      assistanceTime = data.GetLong("assistanceTime");

      // Read as a RobberyMissionResult, or null when the key is absent.
      result = CommandDataUtils.getTypeOrNull<RobberyMissionResult>(data, "result");
      if (result != null)
      {
        result.calculateStatisticsForSupport(userName);
      }
    }

    public override string LocalizedStatus
    {
      get
      {
        // Order matters: staying and returning texts win over the union text, which wins over the
        // base text.
        if (status == SupportStatus.STAY_AT_DESTINATION)
          return AstroLordsLocalization.getValue("STAY_ON_UNION_TITLE");
        if (status == SupportStatus.RETURNING)
          return AstroLordsLocalization.getValue("RETURNING");
        if (accessory == MissionAccessory.UNION)
          return AstroLordsLocalization.getValue("MISSION_STATUS_UNION");
        
        return base.LocalizedStatus;
      }
    }

    public override FilterMissionFlags filterType
    {
      get { return handleFilter(FilterMissionFlags.Helps); }
    }

    public override MissionResultStatus resultStatus
    {
      get
      {
        if (status == SupportStatus.MOVING_TO_DESTINATION)
          return MissionResultStatus.IN_PROGRESS;

        if (status == SupportStatus.RETURNING)
          return MissionResultStatus.IN_PROGRESS;

        // Sitting at the target base still counts as in progress; only the remaining statuses read
        // as success.
        if (isOnTargetBase)
        {
          return MissionResultStatus.IN_PROGRESS;
        }
        return MissionResultStatus.RESULT_SUCCESS;
      }
    }

    public override List<LordInfo> Lords
    {
      get { return _caps; }
    }

    public override bool isInProgress
    {
      get { return this.status != SupportStatus.FINISHED; }
    }

    public bool isOnTargetBase
    {
      get
      {
        return status == SupportStatus.STAY_AT_DESTINATION || status == SupportStatus.WAITING_FOR_BATTLE_RESULTS
          || status == SupportStatus.WAITING_IN_BATTLE_QUEUE || status == SupportStatus.JOINING_TO_BATTLE;
      }
    }

    public bool CanJoinBattle
    {
      get
      {
        return status == SupportStatus.WAITING_FOR_BATTLE_RESULTS;
      }
    }

    public override bool CanBeCanceled
    {
      get
      {
        // Besides the base rule, a mission staying at its destination can also be canceled.
        return base.CanBeCanceled || status == SupportStatus.STAY_AT_DESTINATION;
      }
    }

    private void ParseLords(CommandData data)
    {
      if (_caps == null)
        _caps = new List<LordInfo>();
      _caps.Clear();
      var captains = data.GetArray("lords");
      foreach (CommandData cap in captains)
      {
        // The player is looked up, or added, for each lord. The owner's name is written into that
        // lord's data before it is built.
        var player = PlayerModel.GetPlayer(userName);
        if(player == null)
          player = PlayerModel.AddPlayer(userName, false, false);
        LordUtils.HackAddLordOwnerName(cap, player.Name);
        var newInfo = new ExtendedLordInfo(cap, PlayerModel.GetPlayer(userName).Id);
        RobberyMissionInfo.SetDebugMissionPosition(newInfo, id);
        _caps.Add(newInfo);
      }
    }

    protected override object customStatus
    {
      get { return this.status; }
    }

    public override bool isMovingToDestination
    {
      get { return this.status == SupportStatus.MOVING_TO_DESTINATION; }
    }

    public override bool isReturning
    {
      get { return this.status == SupportStatus.RETURNING; }
    }

    public override bool UpdatesGenerals
    {
      get { return true; }
    }

    public override bool UpdatesDiplomacy
    {
      get { return true; }
    }

    public override List<LordInfo> GetLords()
    {
      return _caps;
    }

    public override bool IsFinished
    {
      get { return status == SupportStatus.FINISHED; }
    }

    public override bool IsInBattle
    {
      get { return status == SupportStatus.WAITING_FOR_BATTLE_RESULTS; }
    }

    protected override bool isAttackerWin
    {
      // Checks both the result and its attacker, so a missing result or attacker reads as a loss.
      get { return result != null && result.attacker != null && result.attacker.isWin; }
    }
  }
}
