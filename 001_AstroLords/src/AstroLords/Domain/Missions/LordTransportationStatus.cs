/*
 * Three stages numbered 0 to 2: outbound, returning and finished.
 */
namespace AstroLords.Domain.Missions
{
	public enum LordTransportationStatus
	{
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
