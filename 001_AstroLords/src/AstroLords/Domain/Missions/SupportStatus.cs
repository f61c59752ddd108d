/*
 * Seven support-mission stages numbered 0 to 6, from moving out to finished.
 */
namespace AstroLords.Domain.Missions
{
	public enum SupportStatus
	{
		MOVING_TO_DESTINATION,
		STAY_AT_DESTINATION,
		WAITING_IN_BATTLE_QUEUE,
		JOINING_TO_BATTLE,
		WAITING_FOR_BATTLE_RESULTS,
		RETURNING,
		FINISHED
	}
}
