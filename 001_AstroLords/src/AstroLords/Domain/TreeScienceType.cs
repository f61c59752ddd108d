/*
 * Four science branches, with ATTACK as the default zero.
 */
namespace AstroLords.Domain
{
	[global::Beebyte.Obfuscator.Skip]
	public enum TreeScienceType
	{
		ATTACK,
		PROTECTION,
		CONSTRUCTION,
		LEADERSHIP
	}
}
