/*
 * Access levels numbered from NONE (0) up to FULL_CONTROLL (5).
 */
namespace AstroLords.Domain.Missions.Result
{
	public enum ObtainedAccessLevel
	{
		NONE,
		BUILDINGS,
		HANGAR_AND_RESOURCES,
		MISSIONS,
		SECONDARY_ASTEROIDS,
		FULL_CONTROLL
	}
}
