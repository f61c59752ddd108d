/*
 * ALL is 0, the default, ahead of the eight specific advisors.
 */
namespace AstroLords.Quests
{
	[global::Beebyte.Obfuscator.Skip]
	public enum Advisors
	{
		ALL,
		MAIN,
		SPY,
		EXPLORER,
		SCIENTIST,
		BUILDER,
		MILITARIST,
		DIPLOMAT,
		PRODUCER
	}
}
