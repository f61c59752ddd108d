/*
 * Treats a pirate raid as an espionage mission with its own filter flag. A canceled raid that is
 * still returning reports as in progress instead of taking the base result.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
  public class PirateMissionInfo : EspionageMissionInfo
  {
    public PirateMissionInfo(CommandData data) : base(data) { }
    public override FilterMissionFlags filterType
    {
      get { return handleFilter(FilterMissionFlags.PirateRaid); }
    }

    public override MissionResultStatus resultStatus
    {
      get
      {
        if (canceled)
        {
          var status = (SpionMissionStatus)customStatus;
          if (status == SpionMissionStatus.RETURNING)
            return MissionResultStatus.IN_PROGRESS;
        }
        return base.resultStatus;
      }
    }
  }
}
