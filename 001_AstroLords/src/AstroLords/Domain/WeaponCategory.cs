/*
 * Weapon categories, where NONE (0) is the default for an unset value.
 */
namespace AstroLords.Domain
{
	[global::Beebyte.Obfuscator.Skip]
	public enum WeaponCategory
	{
		NONE,
		ROCKETS,
		LASERS,
		CONSTRUCTIONS,
		EXTRICATION
	}
}
