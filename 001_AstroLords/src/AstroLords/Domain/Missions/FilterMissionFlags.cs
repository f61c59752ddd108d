/*
 * Bit flags for filtering missions: each member is a distinct power of two, so several combine
 * with bitwise OR, and Unknown (0) sets none.
 */
using System;
namespace AstroLords.Domain.Missions
{
	[Flags]
	public enum FilterMissionFlags
	{
		Unknown = 0,
		Current = 1,
		Finished = 2,
		Saved = 4,
		Allies = 8,
		Exploration = 16,
		IncomingAttacks = 32,
		MyAttacks = 64,
		Espionage = 128,
		PirateRaid = 256,
		AlliesIncomingAttacks = 512,
		CyborgTransportation = 1024,
		/// <summary>
		/// All is its own bit (2048), not the OR of the other flags, so it has to be tested on its
		/// own.
		/// </summary>
		All = 2048,
		Helps = 4096,
		SpyEvacuation = 8192,
		LordTransportation = 16384,
		CaptureEmptyAsteroid = 32768,
		CounterEspionageOnAlly = 65536
	}
}
