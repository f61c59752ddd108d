/*
 * Map base filter bits from 1 to 0x1000. No member is 0, and All is its own bit.
 */
using System;
namespace AstroLords.UI
{
	[Flags]
	public enum FilterOortBasesFlags
	{
		Own = 1,
		Enemy = 2,
		Ally = 4,
		Agression = 8,
		Clan = 0x10,
		AsteroidNames = 0x20,
		AstrlordNames = 0x40,
		Coordinates = 0x80,
		Ai = 0x100,
		All = 0x200,
		Neutral = 0x400,
		Grid = 0x800,
		LinkedNpc = 0x1000
	}
}
