/*
 * Six robbery stages numbered 0 to 5, with three battle waits before RETURNING.
 */
namespace AstroLords.Domain.Missions
{
	[global::Beebyte.Obfuscator.Skip]
	public enum RobberyMissionStatus
	{
		MOVING_TO_DESTINATION,
		WAITING_IN_BATTLE_QUEUE,
		WAITING_TO_JOIN_BATTLE,
		WAITING_FOR_BATTLE_RESULTS,
		RETURNING,
		FINISHED
	}
}
