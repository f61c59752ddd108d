/*
 * Mission kinds with fixed numbers: NONE is -1, the first eight run 0 to 7, and later kinds
 * restart at 10 and 14.
 */
namespace AstroLords.Domain.Missions
{
	[global::Beebyte.Obfuscator.Skip]
	public enum MissionType
	{
		NONE = -1,
		PIRATE_RAID,
		ESPIONAGE,
		ROBBERY,
		CAPTURE,
		ATTACK_ASSISTANCE,
		SUPPORT,
		COUNTER_ESPIONAGE_ON_ALLY,
		CAPTURE_EMPTY_ASTEROID,
		/// <summary>
		/// No member takes the values 8, 9 or 13.
		/// </summary>
		EXPLORATION = 10,
		CYBORGS_TRANSPORTATION,
		LORDS_RELOCATION,
		SPIES_EVACUATION = 14,
		ESCAPE,
		COUNTER_ESPIONAGE_SELF
	}
}
