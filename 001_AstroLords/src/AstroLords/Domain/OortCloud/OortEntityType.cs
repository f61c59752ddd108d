/*
 * Map entity kinds: UNKNOWN is -1, the rest count up from 0, and NOTHING jumps to 14, so no member
 * takes 13.
 */
namespace AstroLords.Domain.OortCloud
{
	[global::Beebyte.Obfuscator.Skip]
	public enum OortEntityType
	{
		UNKNOWN = -1,
		UNDEFINED_OBJECT,
		EMPTY_ASTEROID,
		USER_ASTEROID,
		ALIEN_ASTEROID,
		NEBULA,
		TRADE_STATION,
		ASTEROID_FRAGMENTS,
		SHIP_FRAGMENTS,
		SPECIAL_FRAGMENTS,
		TRITIUM_BOSS,
		ENEMY_ASTEROID,
		ALLY_ASTEROID,
		NEUTRAL_ASTEROID,
		NOTHING = 14,
		MISSION,
		STARBASE
	}
}
