/*
 * Reads the mission id from the nested "data" object of a command payload. The data-taking
 * constructor fills it straight away.
 */
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Missions
{
  public class BaseMissionInfo : ICommandAdapter
  {
    public string missionId;

    public BaseMissionInfo()
    {
      
    }

    public BaseMissionInfo(CommandData data)
    {
      ApplyCommandData(data);
    }

    public void ApplyCommandData(CommandData data)
    {
      // The parameter is replaced by its nested "data" object, so the id is looked up there and
      // not in the outer payload.
      data = data.GetCommandData("data");
      // A missing key leaves missionId null rather than failing.
      missionId = (!data.ContainsKey("missionId")) ? null : data.GetString("missionId");
    }
  }
}
