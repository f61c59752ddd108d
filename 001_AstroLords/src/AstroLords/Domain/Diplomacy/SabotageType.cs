/*
 * Four sabotage targets numbered 0 to 3, with NONE set apart at 10.
 */
namespace AstroLords.Domain.Diplomacy
{
	[global::Beebyte.Obfuscator.Skip]
	public enum SabotageType
	{
		HABITAT,
		SHELL_PRODUCTION,
		STARBASE_REPAIR,
		MINERALS_PRODUCTION,
		NONE = 10
	}
}
