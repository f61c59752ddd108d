/*
 * Three end states for a lord, with SURVIVED as the default zero.
 */
namespace AstroLords.Domain.Missions.Result
{
	public enum MissionLordState
	{
		SURVIVED,
		RETREATED,
		DESTROYED
	}
}
