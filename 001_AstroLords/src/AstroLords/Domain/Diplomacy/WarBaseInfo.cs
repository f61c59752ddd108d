/*
 * A base record for a war relation that adds espionage and sabotage data read from the server:
 * access level, sabotage type, spies per source base and spy losses. Its access level and hangar
 * ban come from the level obtained, not from the relation.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain.Missions.Result;
using UnityEngine;
using AstroLords.Services;

namespace AstroLords.Domain.Diplomacy
{
	public class WarBaseInfo : AgressionBaseInfo
	{
		public long expireAt;
		public SabotageType sabotageType;
		public Dictionary<long, int> sourceBaseIdToSpies;
		public ObtainedAccessLevel obtainedAccessLevel;
		public int attemptsCath;
		public int spiesLost;
		public int enemySpiesKilled;
		public long lastEspionageDate;
		private int _spies;

		public WarBaseInfo(int baseId) : base(baseId)
		{
		}

		public WarBaseInfo(CommandData data) : base(data)
		{
		}

		public override ObtainedAccessLevel AccessLevel
		{
			get
			{
				return obtainedAccessLevel;
			}
		}

		public int CalcSabotagePercentage()
		{
			if (sabotageType == SabotageType.NONE || Owner == null)
			{
				return 0;
			}

			// Both values are scaled to percent and rounded, and the result is the absolute spy
			// effect capped at maxSabotage. For example, maxSabotage 0.5 gives a cap of 50. A
			// multiplier of 0.05 with 4 spies gives 20, and with 12 spies the 60 is cut to 50.
			var maxSpyConst = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().maxSabotage * 100);			
			var spySabotageConst = Mathf.RoundToInt(ConfigController.Instance.getConfig<MissionConfig>().sabotageMultiplierMap[sabotageType] * BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(id,Owner.Name)*100);

			spySabotageConst = Mathf.Min(Mathf.Abs(spySabotageConst), maxSpyConst);
			return spySabotageConst;
		}

		public override void ApplyCommandData(CommandData data)
		{
			base.ApplyCommandData(data);

			// The spy map, spy total, expiry, sabotage type and last espionage date are reset on
			// every call. The access level and the attempt and loss counters keep their old values
			// when their keys are missing.
			sourceBaseIdToSpies = new Dictionary<long, int>();
			_spies = 0;
			expireAt = 0;
			sabotageType = SabotageType.NONE;
			if(data.ContainsKey("expireAt"))
			{
				expireAt = data.GetLong("expireAt");
			}

			if(data.ContainsKey("accessLevelId"))
			{
				obtainedAccessLevel = EnumUtils.parse<ObtainedAccessLevel>(data.GetInt("accessLevelId"));
			}

			if(data.ContainsKey("sabotageType"))
			{
				sabotageType = EnumUtils.parse<SabotageType>(data.GetInt("sabotageType"));
			}

			if(data.ContainsKey("banishAttempts"))
			{
				attemptsCath = data.GetInt("banishAttempts");
			}

			if(data.ContainsKey("lostedSpies"))
			{
				spiesLost = data.GetInt("lostedSpies");
			}

			if(data.ContainsKey("defeatedSpies"))
			{
				enemySpiesKilled = data.GetInt("defeatedSpies");
			}

			lastEspionageDate = 0;
			if(data.ContainsKey("lastEspionageDate"))
			{
				lastEspionageDate = data.GetLong("lastEspionageDate");
			}

			if(!data.ContainsKey("spies"))
			{
				return;
			}

			int count = 0;
			foreach(CommandData spyData in data.GetArray("spies"))
			{
				count = spyData.GetInt("quantity");
				// Totals the spies across source bases; for example, entries of 3 and 4 spies give
				// 7. A repeated sourceBaseId makes Dictionary.Add throw.
				sourceBaseIdToSpies.Add(spyData.GetInt("sourceBaseId"), count);
				_spies += count;
			}
		}

		public override int spies
		{
			get
			{
				return _spies;
			}
		}

		public string nameEnemy
		{
			get
			{
				return relationship.userName;
			}
		}

		public int accessLevel
		{
			get
			{
				return (int)obtainedAccessLevel;
			}
		}

		public override bool BanToAccessHangar
		{
			get
			{
				// Relies on the enum order: any level below HANGAR_AND_RESOURCES bans hangar
				// access.
				return obtainedAccessLevel < ObtainedAccessLevel.HANGAR_AND_RESOURCES;
			}
		}

		public override void setSpies(int quantity)
		{
			_spies = quantity;
		}
	}
}
