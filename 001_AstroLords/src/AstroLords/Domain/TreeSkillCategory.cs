/*
 * Three skill categories, with WEAPON as the default zero.
 */
namespace AstroLords.Domain
{
	[global::Beebyte.Obfuscator.Skip]
	public enum TreeSkillCategory
	{
		WEAPON,
		LEADERSHIP,
		PILOT
	}
}
