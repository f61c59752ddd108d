/*
 * Currency kinds numbered by position: NONE 0, CREDITS 1, DEUTERIUM 2, TRITIUM 3, so an unset
 * CurrencyType reads as NONE.
 */
using Beebyte.Obfuscator;

[Skip]
public enum CurrencyType
{
	NONE,
	CREDITS,
	DEUTERIUM,
	TRITIUM
}
