/*
 * Mission outcome, with IN_PROGRESS (0) as the default before success, fault or cancel.
 */
namespace AstroLords.Domain.Missions
{
	[global::Beebyte.Obfuscator.Skip]
	public enum MissionResultStatus
	{
		IN_PROGRESS,
		RESULT_SUCCESS,
		RESULT_FAULT,
		CANCELED
	}
}
