/*
 * Describes a diplomatic link with one player: the relationship kind, the player type, attack
 * counters, that player's lords and a map of their bases keyed by base id. When the relation is
 * built from server data, each base entry becomes a base object through the virtual
 * getBaseByCommandData and getBaseType, so subclasses choose the base class. Every base gets this
 * relation as its back-reference. The ApplyBases overloads bring the map in line with newer data,
 * while ApplyBase and updateLords copy this relation's lords into each base's hangar. Names must
 * not contain spaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Domain.Diplomacy
{
	public class DiplomacyRelationInfo : DomainObject
	{
		public int availableAttackLimit;
		public int currentAttackCount;
		public string userName;
		public long expireAt;
		
		private readonly Dictionary<long, DiplomacyBaseInfo> _basesMap;
		private string _name;

		public PlayerType playerType;

		public DiplomacyRelationInfo(string playerName, PlayerType playerType, DiplomacyRelationship relationship) : this(playerName)
		{
			// userName is kept in upper case, while _name keeps the casing that was passed in.
			userName = playerName.ToUpper();
			this.playerType = playerType;

			this.relationship = relationship;

			_name = playerName;
			if(_name != null)
			{
				AppUtils.Assert(!_name.Contains(" "), "name cant contain spaces");
			}
		}

		public DiplomacyRelationship relationship = DiplomacyRelationship.NEUTRAL;
		public List<LordInfo> lords = new List<LordInfo>();

		public DiplomacyRelationInfo(string name)
		{
			_basesMap = new Dictionary<long, DiplomacyBaseInfo>();

			_name = name;
			if(_name != null)
			{
				AppUtils.Assert(!_name.Contains(" "), "name cant contain spaces");
			}
		}

		public DiplomacyRelationInfo(CommandData data, ObtainedAccessLevel defaultAccessLevel) : this(data.GetString("playerName").ToUpper())
		{
			// Creates or updates the player model from the same data and returns the owner id that
			// is put on every base below.
			var ownerId = PlayerModelDeserializer.CreateOrUpdatePlayerFromDiplomacyRelations(data, defaultAccessLevel);

			playerType = EnumUtils.parse<PlayerType>(data.GetInt("playerType"));
			_basesMap = new Dictionary<long, DiplomacyBaseInfo>();
			DiplomacyBaseInfo baseInfo;
			foreach(CommandData baseData in data.GetArray("bases"))
			{
				// This is virtual and called during construction, so a subclass override runs
				// before the subclass constructor body. AgressionInfo relies on this to sum
				// attacks.
				baseInfo = getBaseByCommandData(baseData);
				baseInfo.SetOwner(ownerId);

				// The relationship setter calls SetOwner again, with the id it resolves from the
				// player model.
				baseInfo.relationship = this;
				// Bases of any player type other than USER are shown as alien bases. A repeated
				// base id in the data makes Dictionary.Add throw.
				baseInfo.Type = (playerType == PlayerType.USER) ? baseInfo.Type : Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.ALIEN;
				_basesMap.Add(baseInfo.id, baseInfo);
			}

			userName = _name.ToUpper();
			if(data.ContainsKey("expireAt"))
			{
				expireAt = data.GetLong("expireAt");
			}
		}

		public static OortEntityType GetAsteroidOotEntityTypeByRelation(DiplomacyRelationship relationship, string ownerName)
		{
			switch(relationship)
			{
			case DiplomacyRelationship.AI:
				return OortEntityType.ALIEN_ASTEROID;
			case DiplomacyRelationship.ENEMY:
				return OortEntityType.ENEMY_ASTEROID;
			case DiplomacyRelationship.NEUTRAL:
				// A neutral asteroid with no owner name counts as empty.
				if(string.IsNullOrEmpty(ownerName))
				{
					return OortEntityType.EMPTY_ASTEROID;
				}
				return OortEntityType.NEUTRAL_ASTEROID;
			case DiplomacyRelationship.OWN:
				return OortEntityType.USER_ASTEROID;
			case DiplomacyRelationship.UNION:
				return OortEntityType.ALLY_ASTEROID;
			default:
				// An unknown relation is logged and gives NOTHING.
				Debug.LogError("Cant find asteroid oort type for relation " + relationship);
				return OortEntityType.NOTHING;
			}

		}

		public virtual DiplomacyRelationshipType RelationshipType
		{
			get
			{
				return this.userName == PlayerModel.CurrPlayerName ? DiplomacyRelationshipType.Self : DiplomacyRelationshipType.Enemy;
			}
		}

		public int LordsOnBasesWithAccess
		{
			get
			{
				int count = 0;
				foreach(var lord in lords)
				{
					// Counts the lords whose base is in the map and does not ban hangar access.
					// For example, with three lords, one on an unknown base and one on a war base
					// below HANGAR_AND_RESOURCES, only one is counted.
					if(_basesMap.ContainsKey(lord.position.BaseId) && !_basesMap[lord.position.BaseId].BanToAccessHangar)
					{
						++count;
					}
				}
				return count;
			}
		}

		public long GetAsteroidIdWithMaxAccessLevel()
		{
			DiplomacyBaseInfo maxBase = null;
			int maxAccessLevel = -1;
			foreach(var basee in diplomacyBases)
			{
				int tempLevel = (int)basee.AccessLevel;
				// The strict comparison keeps the first base found at the highest level. The
				// method returns -1 when there are no bases.
				if(tempLevel > maxAccessLevel)
				{
					maxAccessLevel = tempLevel;
					maxBase = basee;
				}
			}
			return maxBase != null ? maxBase.id : -1;
		}

		public ObtainedAccessLevel GetMaxAccessLevel()
		{
			// Returns NONE when baseById finds no base for the returned id.
			var bInfo = baseById(GetAsteroidIdWithMaxAccessLevel());
			if (bInfo == null)
			{
				return ObtainedAccessLevel.NONE;
			}
			return bInfo.AccessLevel;
		}

		public void AddBasesFromRadar()
		{
			if(OortModel2.Instance != null && OortModel2.Instance.AsteroidsInRadars != null)
			{
				foreach(var baseInfo in OortModel2.Instance.AsteroidsInRadars)
				{
					// Adopts the radar asteroids owned by this user. Existing entries with the
					// same id are replaced.
					if(baseInfo.relationship.userName == userName)
					{
						ApplyBase(baseInfo);
					}
				}
			}
		}

		public DiplomacyBaseInfo baseById(long id)
		{
			if(_basesMap.ContainsKey(id))
			{
				return _basesMap[id];
			}
			return null;
		}

		public bool isExistBase(long id)
		{
			return _basesMap.ContainsKey(id);
		}

		public IEnumerable<DiplomacyBaseInfo> diplomacyBases
		{
			get
			{
				return _basesMap.Values;
			}
		}

		public List<BaseInfo> bases
		{
			get
			{
				return ListUtils.convertListTo<BaseInfo>(_basesMap.Values);
			}
		}

		public string getUserName
		{
			get
			{
				// Falls back to the upper-case userName when _name is null or empty.
				return string.IsNullOrEmpty(_name) ? userName : _name;
			}
		}

		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				if(_name != null)
				{
					AppUtils.Assert(!_name.Contains(" "), "name cant contain spaces");
				}
			}
		}

		public int basesCount
		{
			get
			{
				return _basesMap.Count;
			}
		}

		public void ApplyBase(DiplomacyBaseInfo baseInfo)
		{
			// Removing the entry first lets Add replace it without throwing on the duplicate key.
			if(isExistBase(baseInfo.id))
			{
				_basesMap.Remove(baseInfo.id);
			}
			baseInfo.relationship = this;
			baseInfo.ApplyHangar(this.lords);
			_basesMap.Add(baseInfo.id, baseInfo);
		}

		public void ApplyBases(Dictionary<long, ExtendedBaseInfo> baseInfosMap)
		{
			// Ids not met in the input stay in this list and are removed at the end. For example,
			// existing {1, 2, 3} and input {2, 4} create 4, update 2, and drop 1 and 3.
			var currentBaseIds = new List<long>(_basesMap.Keys);
			DiplomacyBaseInfo diplomacyBaseInfo;
			foreach(var baseInfo in baseInfosMap.Values)
			{
				if(!isExistBase(baseInfo.id))
				{
					// New entries are created through getBaseType, with the id as the only
					// constructor argument.
					diplomacyBaseInfo = (DiplomacyBaseInfo)ClassUtils.createInstance(getBaseType, new object[]{baseInfo.id});
					_basesMap.Add(diplomacyBaseInfo.id, diplomacyBaseInfo);
				}

				diplomacyBaseInfo = _basesMap[baseInfo.id];
				diplomacyBaseInfo.relationship = this;
				diplomacyBaseInfo.name = baseInfo.originalName;
				diplomacyBaseInfo.index = baseInfo.index;
				diplomacyBaseInfo.Type = baseInfo.Type;
				diplomacyBaseInfo.SetLocation(baseInfo);
				diplomacyBaseInfo.UpdateStarbase(baseInfo.starBase);
				diplomacyBaseInfo.movementStorage = baseInfo.movementStorage;
				diplomacyBaseInfo.entityContainer = baseInfo.entityContainer;
				diplomacyBaseInfo.ApplyHangar(this.lords);

				if(currentBaseIds.Contains(baseInfo.id))
				{
					currentBaseIds.Remove(baseInfo.id);
				}
			}

			foreach(int baseId in currentBaseIds)
			{
				_basesMap.Remove(baseId);
			}
		}

		public void ApplyBases(ArrayList basesData, bool isOnlyAppend=false)
		{
			int baseId;
			DiplomacyBaseInfo diplomacyBaseInfo;
			// Each key of a base entry is optional, and only the fields present are updated.
			// Unknown ids are created with getBaseByCommandData.
			var currentBaseIds = new List<long>(_basesMap.Keys);
			foreach(CommandData bData in basesData)
			{
				baseId = bData.GetInt("id");
				if(!isExistBase(baseId))
				{
					_basesMap.Add(baseId, getBaseByCommandData(bData));
				}

				diplomacyBaseInfo = _basesMap[baseId];
				if(bData.ContainsKey("location"))
				{
					diplomacyBaseInfo.SetLocation(new BaseLocationInfo(bData.GetCommandData("location")));
				}

				if(bData.ContainsKey("type"))
				{
					diplomacyBaseInfo.Type = EnumUtils.parse<Assets.Scripts.Clean.Configuration.BasesConfig.BaseType>(bData.GetInt("type"));
				}

				if(bData.ContainsKey("name"))
				{
					diplomacyBaseInfo.name = bData.GetString("name");
				}

				diplomacyBaseInfo.relationship = this;

				if(bData.ContainsKey("starbase"))
				{
					diplomacyBaseInfo.ApplyStarBase(bData.GetCommandData("starbase"));
				}

				if(bData.ContainsKey("movement"))
				{
					diplomacyBaseInfo.movementStorage = new MovementStorage(bData.GetCommandData("movement"));
				}

				if(bData.ContainsKey("espionageActivityStorage"))
				{
					diplomacyBaseInfo.espionageActivitiesFromThisBase = CommandDataUtils.convertArrayToList<EspionageBaseActivityInfo>(bData, "espionageActivityStorage");
				}

				diplomacyBaseInfo.ApplyHangar(this.lords);

				if(currentBaseIds.Contains(baseId))
				{
					currentBaseIds.Remove(baseId);
				}
			}

			// With isOnlyAppend, the bases missing from basesData are kept.
			if(isOnlyAppend)
			{
				return;
			}

			foreach(int staleBaseId in currentBaseIds)
			{
				_basesMap.Remove(staleBaseId);
			}
		}

		public void RemoveBase(long baseId)
		{
			_basesMap.Remove(baseId);
		}

		public string getFormatedCurrentAttackAndLimit
		{
			get
			{
				// For example, 2 attacks with a limit of 5 give "2/5".
				return string.Format("{0}/{1}", currentAttackCount, availableAttackLimit);
			}
		}

		public void updateLords()
		{
			// Call this after lords changes, so every base re-filters its hangar from the new
			// list.
			foreach(var baseInfo in _basesMap.Values)
			{
				baseInfo.relationship = this;
				baseInfo.ApplyHangar(this.lords);
			}
		}

		protected virtual DiplomacyBaseInfo getBaseByCommandData(CommandData baseData)
		{
			// Reflection passes the data as the only argument, so getBaseType must have a
			// constructor taking CommandData.
			return (DiplomacyBaseInfo)ClassUtils.createInstance(getBaseType, new object[]{baseData});
		}

		protected virtual Type getBaseType
		{
			get
			{
				return typeof(DiplomacyBaseInfo);
			}
		}
	}
}
