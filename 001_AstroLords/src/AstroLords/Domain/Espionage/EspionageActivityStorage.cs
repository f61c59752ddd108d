/*
 * Parses the espionage summary from server data and indexes each activity by username. Entries
 * whose accessLevelId is at least MinHiddenAccessLevelId (4) stay in the dictionary, but
 * totalEnemySpies, GetActivityByName and getFirstActivityUserName leave them out.
 * IsExistActivityByName does not filter them. Lookups are case-sensitive against the upper-cased
 * names.
 */
using System.Collections.Generic;
using AstroLords.Domain.Missions.Result;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Espionage
{
	/// <summary>
	/// Represents all information about spy activity in all target enemy bases.
	/// </summary>
	public class EspionageActivityStorage
	{
        private const int MinHiddenAccessLevelId = 4;

        public readonly int totalSpies;
        public readonly int totalEnemySpies;
        public readonly long banishAttemptDate;
        private Dictionary<string, EspionageActivityInfo> _activities;

        public EspionageActivityStorage(CommandData data)
        {
            totalSpies = data.GetInt("totalSpies");
            _activities = new Dictionary<string, EspionageActivityInfo>();
            totalEnemySpies = 0;

			// Without the nested block, totalEnemySpies and banishAttemptDate stay 0 and the
			// dictionary stays empty. totalSpies is still read.
			if(!data.ContainsKey("espionageActivityStorage")) 
				return;

			CommandData espionageActivityStorage = data.GetCommandData("espionageActivityStorage");
            if (espionageActivityStorage.ContainsKey("banishAttemptDate"))
            {
                banishAttemptDate = espionageActivityStorage.GetLong("banishAttemptDate");
            }
            else
            {
                banishAttemptDate = 0; 
            }
            foreach (CommandData cdata in espionageActivityStorage.GetArray("activities"))
            {
				var act = new EspionageActivityInfo(cdata);
				// Dictionary.Add throws ArgumentException if the same username appears twice.
				_activities.Add(act.username, act);
				// For example, activities at levels 2 and 5 with 3 and 7 spies give a
				// totalEnemySpies of 3.
				if(act.accessLevelId >= MinHiddenAccessLevelId) 
					continue;
				totalEnemySpies += act.spies;
            }
        }

		public EspionageActivityInfo GetActivityByName(string userName)
		{
			if(!_activities.ContainsKey(userName))
				return null;
			if(_activities[userName].accessLevelId >= MinHiddenAccessLevelId)
				return null;
			return _activities[userName];
		}

        public bool IsExistActivityByName(string userName)
        {
            // True only for a known name that has more spies than zero, whatever its access level.
            return _activities.ContainsKey(userName) && _activities[userName].spies > 0;
        }

		public string getFirstActivityUserName {
			get {
				// "First" means first in dictionary enumeration order among the visible entries,
				// and the result is null when none is visible.
				foreach (var username in _activities.Keys) {
					if(_activities[username].accessLevelId >= MinHiddenAccessLevelId)
						continue;
					return username;
				}
				return null;
			}
		}
	}
}
