/*
 * Five product categories, with BASIC as the default zero.
 */
namespace AstroLords.Shop
{
	[global::Beebyte.Obfuscator.Skip]
	public enum ProductCategory
	{
		BASIC,
		UNIQUE,
		ALL_SHELLS,
		IMPROVE,
		ALL_COUNTABLES
	}
}
