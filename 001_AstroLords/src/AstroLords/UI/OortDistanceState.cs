/*
 * Combinable bits for what the map shows and how near the camera is.
 */
using System;
namespace AstroLords.UI
{
	[Flags]
	public enum OortDistanceState
	{
		ShowOort = 1,
		ShowRadar = 2,
		ShowSector = 4,
		ShowZoomedPrefab = 8,
		IsCameraNearLocation = 0x10,
		IsCameraNearZoomedLocation = 0x20
	}
}
