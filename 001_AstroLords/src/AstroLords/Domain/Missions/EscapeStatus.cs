/*
 * Two stages, moving to the destination and then finished, with no return leg.
 */
namespace AstroLords.Domain.Missions
{
	public enum EscapeStatus
	{
		MOVING_TO_DESTINATION,
		FINISHED
	}
}
