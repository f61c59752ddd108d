/*
 * Three stages count up from 0, and NONE is -1 to mean no stage.
 */
namespace AstroLords.Domain.Missions
{
	public enum ExplorationMissionStatus
	{
		NONE = -1,
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
