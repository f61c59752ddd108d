/*
 * Parses a spy mission result: the access level gained, the spies left and whether the mission
 * succeeded, each read directly from the command data.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	public class SpionMissionResult : BaseMissionResult
	{
		public readonly int obtainedAccessLevel;
		public readonly int remainingSpies;
		public readonly bool success;

		public SpionMissionResult(CommandData data) : base(data)
		{
			obtainedAccessLevel = data.GetInt("obtainedAccessLevel");
			remainingSpies = data.GetInt("remainingSpies");
			success = data.GetBool("success");
		}
	}
}
