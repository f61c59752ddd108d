/*
 * Three end states for a starbase, with SURVIVED as the default zero.
 */
namespace AstroLords.Domain.Missions.Result
{
	public enum StarbaseState
	{
		SURVIVED,
		RETREATED,
		DESTROYED
	}
}
