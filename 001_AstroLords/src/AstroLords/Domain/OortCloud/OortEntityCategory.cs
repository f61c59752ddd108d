/*
 * Three entity categories, with LOCAL as the default zero.
 */
namespace AstroLords.Domain.OortCloud
{
	public enum OortEntityCategory
	{
		LOCAL,
		GLOBAL,
		BASE
	}
}
