/*
 * Read-only spy figures for one user. EspionageActivityStorage keys its dictionary by this
 * upper-cased username and uses accessLevelId to decide whether the entry is hidden from its
 * lookups.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Espionage
{
	/// <summary>
	/// Information about spy activity in one target base.
	/// </summary>
	public class EspionageActivityInfo
	{
		public readonly string username;
		public readonly int spies;
		public readonly int accessLevelId;
		public readonly int banishAttempts;
		public readonly int lostedSpies;
		public readonly int defeatedSpies;
		
		public EspionageActivityInfo (CommandData data)
		{
			username = data.GetString ("username").ToUpper ();
			spies = data.GetInt ("spies");
			accessLevelId = data.GetInt ("accessLevelId");
			banishAttempts = data.GetInt ("banishAttempts");
			lostedSpies = data.GetInt ("lostedSpies");
			defeatedSpies = data.GetInt ("defeatedSpies");
		}
	}
}
