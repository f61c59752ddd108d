/*
 * Whose mission it is: own, an incoming attack, or a union mission.
 */
namespace AstroLords.Domain.Missions
{
	[global::Beebyte.Obfuscator.Skip]
	public enum MissionAccessory
	{
		OWN,
		INCOMING_ATTACK,
		UNION
	}
}
