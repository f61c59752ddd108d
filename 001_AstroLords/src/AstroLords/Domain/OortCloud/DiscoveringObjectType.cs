/*
 * Discoverable object kinds are numbered from 1, so the default 0 matches no member.
 */
namespace AstroLords.Domain.OortCloud
{
	[global::Beebyte.Obfuscator.Skip]
	public enum DiscoveringObjectType
	{
		UNDEFINED_OBJECT = 1,
		EMPTY_ASTEROID,
		ALIEN_ASTEROID,
		MINERAL,
		MICROCHIP,
		BOSS,
		ARTIFACT,
		OFFICER,
		IMPROVE,
		QUEST,
		SURPRISE,
		CREDIT,
		TRITIUM
	}
}
