/*
 * Keeps the client's picture of diplomacy: relations with other players and aliens, espionage
 * activity on own bases, and the derived lists of wars, aggressions, unions, offers and conflicts.
 * Data arrives through updateDiplomacy, which sends GetDiplomacyCommand; onGetDiplomacy passes the
 * payload to UpdateDiplomacy, which rebuilds every map and list and raises OnDiplomacyChange and
 * OnGetDiplomacyResponse. Almost every mission event, server notification and diplomacy command
 * ends in another updateDiplomacy, so local state is replaced rather than patched. A once-a-second
 * timer also refreshes when the earliest expiring relation runs out. Lookups upper-case user names
 * because the relation map is keyed that way.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.Diplomacy;
using AstroLords.Commands.Missions;
using AstroLords.Configs;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Models;
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Services
{
	public class DiplomacyService : BaseService<DiplomacyService>
	{
		/// <summary>
		/// Raised after each full rebuild with Other, and again from OnMissionsChange with a reason
		/// that tells robbery changes apart.
		/// </summary>
		public static Action<DiplomacyChangedReason> OnDiplomacyChange;
		public static Action OnGetDiplomacyResponse;
		public enum DiplomacyChangedReason
		{
			RobberyMissionChanged,
			RobberyMissionResultNotificationReceived,
			Other,
			None,
		}

		/// <summary>
		/// Relations keyed by upper-cased user name; filled only by placeRelation during
		/// UpdateDiplomacy and re-keyed by OnProfileChangeName.
		/// </summary>
		private Dictionary<string, DiplomacyRelationInfo> _diplomacyRelationsMap;
		/// <summary>
		/// Espionage activity keyed by own base id, built from the "bases" array of the diplomacy
		/// payload.
		/// </summary>
		private Dictionary<long, EspionageActivityStorage> _espionageActivityStorages;

		private List<AgressionInfo> _agressions;
		private List<WarInfo> _wars;
		private List<UnionInfo> _unions;
		private List<UnionOfferInfo> _unionOffers;
		private List<WarInfo> _conflicts;

		/// <summary>
		/// Placed relation with the smallest expireAt that has not yet passed; update polls it to
		/// know when to refresh.
		/// </summary>
		private DiplomacyRelationInfo _relation;

		/// <summary>
		/// Set while a GetDiplomacyCommand is in flight and cleared at the end of UpdateDiplomacy,
		/// so the timer does not send duplicate requests.
		/// </summary>
		private bool _isUpdatingDiplomacy = false;

		private int _extraWarSlots = 0;

		/// <summary>
		/// Static relation for the current player, built by OnLoginAfterPlayerCreated and returned
		/// by getRelation for the own name.
		/// </summary>
		private static DiplomacyRelationInfo _ownRelation;

		/// <summary>
		/// Remembers the player whose mission events were subscribed, so unsubscription detaches
		/// from that same object even if CurrPlayer changes.
		/// </summary>
		private PlayerModel _observedPlayer = null;

		public DiplomacyService()
		{
			_diplomacyRelationsMap = new Dictionary<string, DiplomacyRelationInfo>();
			_espionageActivityStorages = new Dictionary<long, EspionageActivityStorage>();
			_extraWarSlots = 0;
		}

		/// <summary>
		/// For USER the template "{1}" yields the name alone; for other types the localized
		/// ALIEN_ASTEROID label is put in front, e.g. "&lt;label&gt; 12345".
		/// </summary>
		public static string GetLocalizedUsername(string userName, PlayerType playerType = PlayerType.USER)
		{
			string templateKey = (playerType == PlayerType.USER)
				? "{1}" : "{0} {1}";
			return string.Format(templateKey, AstroLordsLocalization.getValue(EnumUtils.getName(OortEntityType.ALIEN_ASTEROID)), userName);
		}

		/// <summary>
		/// Same template choice as GetLocalizedUsername, but the prefix for non-user types is
		/// AlienBaseTitle.
		/// </summary>
		public static string getBaseName(string name, PlayerType playerType = PlayerType.USER)
		{
			string templateKey = (playerType == PlayerType.USER)
				? "{1}" : "{0} {1}";
			return string.Format(templateKey, AlienBaseTitle, name);
		}
		
		public static string GetBaseTitle(string userName)
		{
			// The type is guessed from the name itself, so a numeric name like "12345" gets the
			// alien title.
			return GetBaseTitle(userName, GetPlayerTypeFromName(userName));
		}

		public static string GetBaseTitle(string userName, PlayerType playerType)
		{
			// Alien bases share one title and the user name is dropped.
			if (playerType == PlayerType.ALIEN) {
				return AlienBaseTitle;
			}
			return AstroLordsLocalization.getValue("BASE_OF_USER") + " " + userName;
		}

		public static string AlienBaseTitle
		{
			get
			{
				return AstroLordsLocalization.getValue("ALIEN_BASE");
			}
		}

		public bool IsInAgression(string name)
		{
			// Compares name exactly against each userName, without the upper-casing used by the
			// relation map; _agressions is only set by UpdateDiplomacy.
			foreach (AgressionInfo agression in _agressions)
			{
				if (agression.userName == name)
				{
					return true;
				}
			}
			return false;
		}

		public override void OnLogin()
		{
			base.OnLogin();
		}

		public static void OnLoginAfterPlayerCreated()
		{
			// Must run after the current player exists; it records every own base so getRelation
			// can answer for the player's own name with bases attached.
			_ownRelation = new DiplomacyRelationInfo(PlayerModel.CurrPlayer.Name, PlayerType.USER, DiplomacyRelationship.OWN);
			foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases)
			{
				_ownRelation.ApplyBase(new DiplomacyOwnBaseInfo(baseModel.Id));
			}
		}

		protected override void registerNotifications()
		{
			base.registerNotifications();
			// Subscription is deferred to the next frame; if unregisterNotifications runs first,
			// _observedPlayer is still null and the mission unsubscription is skipped.
			MonoBehaviourInstance.ExecuteAtNextFrame(() =>
			{
				ProfileService.OnProfileChangeName += OnProfileChangeName;
				_observedPlayer = PlayerModel.CurrPlayer;
				_observedPlayer.Missions.OnIncomingEspionageMissionResult += this.OnIncomingEspionageMissionResult;
				_observedPlayer.Missions.OnIncomingRobberyMissionResult += this.OnIncomingRobberyMissionResult;
				_observedPlayer.Missions.OnPirateRaidArrived += this.OnPirateRaidArrived;
				_observedPlayer.Missions.OnCreateEspionage += this.OnCreateEspionage;
				_observedPlayer.Missions.OnCreateEvacuation += this.OnCreateEvacuation;
				_observedPlayer.Missions.OnEvacuationArrived += this.OnEvacuationArrived;
				_observedPlayer.Missions.OnCreateCounterEspionageUnion += this.OnCreateCounterEspionageUnion;
				_observedPlayer.Missions.OnCreateRobbery += this.OnCreateRobbery;
				_observedPlayer.Missions.OnMissionsChange += this.OnMissionsChange;
				SingleTimer.Instance.OnceASecond += update;
				_observedPlayer.Missions.OnEspionageArrived += this.OnEspionageArrived;
				_observedPlayer.Missions.OnCounterEspionageUnionArrived += this.OnCounterEspionageUnionArrived;
				_observedPlayer.Missions.OnRobberyArrived += this.OnRobberyArrived;

				// Each of these server notifications just triggers a full diplomacy reload; the
				// boolean differs between handlers and is passed to
				// GeneralEventNotificationHandler unchanged.
				CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationOwnSpiesEvacuation, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), true));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationEnemySpiesEvacuation, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), false));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationStartSabotage, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), true));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationBanish, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), true));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.UnionNotificationAcceptOffer, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), true));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.UnionNotificationBreaking, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), true));
				CommandProcessor.Instance.RegisterHandler(ServerCommand.DiplomacyNotificationChange, new Notifications.GeneralEventNotificationHandler(() => onDiplomacyChanged(null), false));
			});
		}

		protected override void unregisterNotifications()
		{
			base.unregisterNotifications();
			// Removing a delegate that was never added is a no-op in C#, so these lines also work
			// when the deferred subscription never ran.
			ProfileService.OnProfileChangeName -= OnProfileChangeName;

			if (_observedPlayer != null)
			{
				_observedPlayer.Missions.OnIncomingEspionageMissionResult -= this.OnIncomingEspionageMissionResult;
				_observedPlayer.Missions.OnIncomingRobberyMissionResult -= this.OnIncomingRobberyMissionResult;
				_observedPlayer.Missions.OnPirateRaidArrived -= this.OnPirateRaidArrived;
				_observedPlayer.Missions.OnCreateEspionage -= this.OnCreateEspionage;
				_observedPlayer.Missions.OnCreateEvacuation -= this.OnCreateEvacuation;
				_observedPlayer.Missions.OnEvacuationArrived -= this.OnEvacuationArrived;
				_observedPlayer.Missions.OnCreateCounterEspionageUnion -= this.OnCreateCounterEspionageUnion;
				_observedPlayer.Missions.OnCreateRobbery -= this.OnCreateRobbery;
				_observedPlayer.Missions.OnMissionsChange -= this.OnMissionsChange;
				_observedPlayer.Missions.OnEspionageArrived -= this.OnEspionageArrived;
				_observedPlayer.Missions.OnCounterEspionageUnionArrived -= this.OnCounterEspionageUnionArrived;
				_observedPlayer.Missions.OnRobberyArrived -= this.OnRobberyArrived;
				_observedPlayer = null;
			}

			SingleTimer.Instance.OnceASecond -= update;

			CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationOwnSpiesEvacuation);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationEnemySpiesEvacuation);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationStartSabotage);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationBanish);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.UnionNotificationAcceptOffer);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.UnionNotificationBreaking);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.DiplomacyNotificationChange);
		}

		#region Properties

		public int extraWarSlots
		{
			get { return _extraWarSlots; }
		}

		/// <summary>
		/// Sums the spies field over every base known to BasesService; it does not use the
		/// espionage storages.
		/// </summary>
		public int spies
		{
			get
			{
				int result = 0;
				foreach (ExtendedBaseInfo baseInfo in BasesService.instance.Bases.Values)
				{
					result += baseInfo.spies;
				}
				return result;
			}
		}

		#endregion

		public void updateDiplomacyStatistics()
		{
			// Attack limit per relation is bases times the per-day config limit, e.g. 3 bases with
			// a limit of 2 gives 6.
			foreach (DiplomacyRelationInfo relationInfo in _diplomacyRelationsMap.Values)
			{
				relationInfo.availableAttackLimit =
					relationInfo.basesCount *
					ConfigController.Instance.getConfig<DiplomacyConfig>().attacksLimitAtSameAsteroidPerDay;
			}
		}

		public int getMyTotalSpiesFromBase(long sourceBaseId)
		{
			// Bases with no entry in the storages report 0 rather than failing.
			if (_espionageActivityStorages.ContainsKey(sourceBaseId))
			{
				return _espionageActivityStorages[sourceBaseId].totalSpies;
			}

			return 0;
		}

		public int getTotalEnemySpiesOnBase(long sourceBaseId)
		{
			if (_espionageActivityStorages.ContainsKey(sourceBaseId))
			{
				return _espionageActivityStorages[sourceBaseId].totalEnemySpies;
			}

			return 0;
		}

		public int mySpiesOnEnemyBase(long enemyBaseId, string userName)
		{
			// Upper-cases the name to match the map keys; only war relations can hold WarBaseInfo
			// spy counts, so any other relation gives 0.
			userName = userName.ToUpper();
			if (_diplomacyRelationsMap.ContainsKey(userName) &&
				_diplomacyRelationsMap[userName] is WarInfo)
			{
				WarBaseInfo warBase = _diplomacyRelationsMap[userName].baseById(enemyBaseId) as WarBaseInfo;
				return warBase != null ? warBase.spies : 0;
			}
			return 0;
		}

		public bool isEnemyBaseContainsSpiesFromBase(long sourceBaseId, string userName, long enemyBaseId)
		{
			userName = userName.ToUpper();
			// Only war relations carry per-source spy maps; every other relation or unknown name
			// answers false.
			if (!_diplomacyRelationsMap.ContainsKey(userName) ||
				!(_diplomacyRelationsMap[userName] is WarInfo))
			{
				return false;
			}

			WarInfo relation = _diplomacyRelationsMap[userName] as WarInfo;

			if (relation == null)
			{
				return false;
			}

			List<WarBaseInfo> bases = relation.warBases;
			foreach (WarBaseInfo baseInfo in bases)
			{
				// True when the enemy base with this id has recorded spies sent from sourceBaseId;
				// a null map counts as none.
				if (baseInfo.id == enemyBaseId &&
					baseInfo.sourceBaseIdToSpies != null &&
					baseInfo.sourceBaseIdToSpies.ContainsKey(sourceBaseId))
				{
					return true;
				}
			}

			return false;
		}

		public bool isExistRelation(string userName)
		{
			userName = userName.ToUpper();
			return _diplomacyRelationsMap.ContainsKey(userName);
		}

		public bool isAlienRelation(string userName)
		{
			// Null map or empty name answer false before ToUpper, so null input is accepted here.
			if (_diplomacyRelationsMap == null || string.IsNullOrEmpty(userName))
			{
				return false;
			}

			userName = userName.ToUpper();

			if (_diplomacyRelationsMap.ContainsKey(userName))
			{
				return _diplomacyRelationsMap[userName].playerType == PlayerType.ALIEN;
			}

			return false;
		}

		public PlayerType GetPlayerTypeFromDiplomacy(string userName)
		{
			// Asks for destination bases first as USER, then as ALIEN, and returns the first type
			// that gives a non-empty list, or NONE when both are empty or missing.
			List<BaseInfo> bases = getAvailableDestinationBases(userName, PlayerType.USER);
			if (bases == null || bases.Count == 0)
			{
				bases = getAvailableDestinationBases(userName, PlayerType.ALIEN);
				if (bases == null || bases.Count == 0)
				{
					return PlayerType.NONE;
				}
				return PlayerType.ALIEN;
			}

			return PlayerType.USER;
		}

		public static PlayerType GetPlayerTypeFromName(string userName)
		{
			int result;
			// Names that parse as int are treated as alien ids: "12345" gives ALIEN, while "0123",
			// "20000000" and "-5" give USER. Non-numeric names and numbers beyond int range fail
			// TryParse and give USER.
			if (int.TryParse(userName, out result))
			{
				if (userName.StartsWith("0") || result > 10000000 || result < 0)
				{
					// to much for aliens, error or players has a number name
					return PlayerType.USER;
				}

				return PlayerType.ALIEN;
			}

			return PlayerType.USER;
		}

		public List<BaseInfo> getAvailableDestinationBases(string userName, PlayerType playerType)
		{
			// ANY is resolved through GetPlayerTypeFromDiplomacy, which calls back with USER or
			// ALIEN, so the recursion stops after one level.
			if (playerType == PlayerType.ANY)
			{
				playerType = GetPlayerTypeFromDiplomacy(userName);
			}

			userName = userName.ToUpper();
			// Unknown names and unions give null, which callers such as GetPlayerTypeFromDiplomacy
			// treat as no destinations.
			if (!_diplomacyRelationsMap.ContainsKey(userName))
			{
				return null;
			}
			else if (_diplomacyRelationsMap[userName] is UnionInfo)
			{
				return null;
			}
			else if (_diplomacyRelationsMap[userName] is WarInfo)
			{
				WarInfo warInfo = (WarInfo)_diplomacyRelationsMap[userName];
				List<BaseInfo> result = new List<BaseInfo>();

				long curTick = AppUtils.serverTick;

				foreach (WarBaseInfo baseInfo in warInfo.bases)
				{
					// Drops war bases whose expiry has passed; expireAt 0 means no expiry. With
					// serverTick 1000, bases expiring at 900 are skipped, while 0 and 1500 are
					// kept.
					if (baseInfo.expireAt != 0 && baseInfo.expireAt <= curTick)
					{
						continue;
					}
					result.Add(baseInfo);
				}
				return result;
			}

			// Any other relation type returns all of its bases converted to BaseInfo.
			return ListUtils.convertListTo<BaseInfo>(_diplomacyRelationsMap[userName].bases);
		}

		public DiplomacyRelationInfo getRelation(string userName, PlayerType playerType = PlayerType.USER)
		{
			// Empty names get a fresh neutral relation with an empty name instead of null.
			if (string.IsNullOrEmpty(userName))
			{
				return new DiplomacyRelationInfo(String.Empty, PlayerType.USER, DiplomacyRelationship.NEUTRAL);
			}

			// The type passed in is replaced by the guess from the name, so the ALIEN branch below
			// depends only on the name being numeric.
			playerType = GetPlayerTypeFromName(userName);

			userName = userName.ToUpper();

			// The own name is answered from _ownRelation before the map is consulted.
			if (PlayerModel.CurrPlayerName == userName)
			{
				return _ownRelation;
			}

			if (_diplomacyRelationsMap.ContainsKey(userName))
			{
				return _diplomacyRelationsMap[userName];
			}

			if (userName == PlayerModel.CurrPlayer.Name)
			{
				return new DiplomacyRelationInfo(PlayerModel.CurrPlayer.Name, PlayerType.USER, DiplomacyRelationship.OWN);
			}

			// Unknown numeric names get a new AI relation, other unknown names a new NEUTRAL one;
			// neither is stored in the map.
			if (playerType == PlayerType.ALIEN)
			{
				return new DiplomacyRelationInfo(userName, PlayerType.ALIEN, DiplomacyRelationship.AI);
			}

			DiplomacyRelationInfo neutralRelationInfo = new DiplomacyRelationInfo(userName, PlayerType.USER,
				DiplomacyRelationship.NEUTRAL);

			return neutralRelationInfo;
		}

		/// <summary>
		/// Gets the diplomacy relation of user or return null if no relation with user.
		/// method gets from _diplomacyRelationsMap
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="playerType"></param>
		/// <returns></returns>
		public DiplomacyRelationInfo getDiplomacyRelation(string userName, PlayerType playerType = PlayerType.USER)
		{
			if (string.IsNullOrEmpty(userName))
			{
				return null;
			}

			// Unlike getRelation, this returns null for names not in the map and never invents a
			// neutral relation.
			playerType = GetPlayerTypeFromName(userName);

			userName = userName.ToUpper();

			if (_diplomacyRelationsMap.ContainsKey(userName))
			{
                return _diplomacyRelationsMap[userName];
			}

			return null;
		}

		public IEnumerable<DiplomacyRelationInfo> getAllRelations
		{
			get { return _diplomacyRelationsMap.Values; }
		}

		public WarInfo getWarRelation(string userName)
		{
			userName = userName.ToUpper();
			// ToUpper runs before the emptiness test, so a null name throws here while an empty
			// one returns null.
			return (!string.IsNullOrEmpty(userName) && _diplomacyRelationsMap.ContainsKey(userName) &&
					(_diplomacyRelationsMap[userName] is WarInfo))
				? (_diplomacyRelationsMap[userName] as WarInfo)
				: null;
		}

		public BaseInfo getRelationBase(string userName, PlayerType playerType, long baseId)
		{
			// getRelation builds a fallback relation when the name is unknown, so the lookup then
			// goes to that relation's baseById.
			DiplomacyRelationInfo relation = getRelation(userName, playerType);
			if (relation == null)
			{
				return null;
			}

			return relation.baseById(baseId);
		}

		public T getRelationBase<T>(string userName, long baseId) where T : DiplomacyBaseInfo
		{
			DiplomacyRelationInfo relation = getRelation(userName, PlayerType.USER);
			if (relation == null)
			{
				return null;
			}

			// The direct cast throws InvalidCastException when the base exists but is not of type
			// T; a null base passes through as null.
			return (T)relation.baseById(baseId);
		}

		public DiplomacyBaseInfo GetBase(string userName, long baseId)
		{
			DiplomacyRelationInfo relation = getRelation(userName, PlayerType.USER);
			if (relation != null)
			{
				return relation.baseById(baseId);
			}
			return null;
		}

		public List<AgressionInfo> agressions
		{
			get { return _agressions; }
		}

		public List<WarInfo> wars
		{
			get { return _wars; }
		}

		public List<UnionInfo> unions
		{
			get { return _unions; }
		}

		public List<UnionOfferInfo> unionOffers
		{
			get { return _unionOffers; }
		}

		public List<WarInfo> conflicts
		{
			get { return _conflicts; }
		}

		/// <summary>
		///   Gets all diplomacy asteroids.
		/// </summary>
		/// <returns>The diplomacy asteroids.</returns>
		public List<OortAsteroidModel> GetDiplomacyAsteroids()
		{
			var asteroids = new List<OortAsteroidModel>();

			// Order matters: conflicts, aggressions, wars, then unions, and AddAsteroidIfNotExists
			// keeps the first entry for an equal asteroid. Non-union relations are marked
			// ALIEN_ASTEROID or ENEMY_ASTEROID by player type, unions ALLY_ASTEROID.
			foreach (var relationship in conflicts)
			{
				foreach (var itBase in relationship.diplomacyBases)
				{
					AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.userName, itBase.id, itBase.StringId));
				}
			}

			foreach (var relationship in instance.agressions)
			{
				foreach (var itBase in relationship.diplomacyBases)
				{
					// Aggressions are named with their name field, the other lists with userName.
					AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.name, itBase.id, itBase.StringId));
				}
			}

			foreach (var relationship in instance.wars)
			{
				foreach (var itBase in relationship.diplomacyBases)
				{
					AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.userName, itBase.id, itBase.StringId));
				}
			}

			foreach (var relationship in instance.unions)
			{
				foreach (var itBase in relationship.diplomacyBases)
				{
					AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(OortEntityType.ALLY_ASTEROID, relationship.userName, itBase.id, itBase.StringId));
				}
			}

			return asteroids;
		}

		private void AddAsteroidIfNotExists(List<OortAsteroidModel> asteroids, OortAsteroidModel newAster)
		{
			// Linear scan with OortAsteroidModel.Equals, so building the list is quadratic in the
			// number of bases.
			foreach (var aster in asteroids)
			{
				if (aster.Equals(newAster))
				{
					// already contains
					return;
				}
			}

			asteroids.Add(newAster);
		}

		private OortEntityType GetEnemyOrAlienType(DiplomacyRelationInfo relationship)
		{
			return relationship.playerType == PlayerType.ALIEN ? OortEntityType.ALIEN_ASTEROID : OortEntityType.ENEMY_ASTEROID;
		}

		public List<DiplomacyBaseInfo> getAllBasesWithMySpiesFromBase(DiplomacyBaseInfo sourceBaseInfo)
		{
			List<DiplomacyBaseInfo> results = new List<DiplomacyBaseInfo>();

			// Only own bases can be sources; an empty list is returned for null, non-own or
			// spy-less bases.
			if (sourceBaseInfo == null || sourceBaseInfo.relationship.relationship != DiplomacyRelationship.OWN)
			{
				return results;
			}

			if (sourceBaseInfo.totalSpies == 0)
			{
				return results;
			}

			foreach (DiplomacyRelationInfo relationInfo in _diplomacyRelationsMap.Values)
			{
				// Only WAR and AI relations are scanned; isEnemyBaseContainsSpiesFromBase further
				// requires the stored relation to be a WarInfo.
				if (relationInfo.relationship != DiplomacyRelationship.WAR && relationInfo.relationship != DiplomacyRelationship.AI)
				{
					continue;
				}

				foreach (DiplomacyBaseInfo baseInfo in relationInfo.diplomacyBases)
				{
					if (!isEnemyBaseContainsSpiesFromBase(sourceBaseInfo.id, relationInfo.userName, baseInfo.id))
					{
						continue;
					}

					results.Add(baseInfo);
				}
			}

			return results;
		}

		public string getFirstUserNameWithActivity
		{
			get
			{
				// Returns the first non-empty name reported by any storage, in dictionary
				// enumeration order, or null when none has one.
				if (_espionageActivityStorages.Count == 0)
				{
					return null;
				}

				foreach (EspionageActivityStorage storage in _espionageActivityStorages.Values)
				{
					if (string.IsNullOrEmpty(storage.getFirstActivityUserName))
					{
						continue;
					}

					return storage.getFirstActivityUserName;
				}

				return null;
			}
		}

		public Dictionary<long, EspionageActivityStorage> getAllStoragesWithActivity
		{
			get { return _espionageActivityStorages; }
		}

		public bool TargetedCounterEspionageAvailable(string userName)
		{
			// True when at least one own base has recorded activity by this user.
			return getBasesWithActivityByUserName(userName).Count > 0;
		}

		/// <summary>
		/// Gets own bases that have espionage activity of the given user
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public List<ExtendedBaseInfo> getBasesWithActivityByUserName(string userName)
		{
			List<ExtendedBaseInfo> result = new List<ExtendedBaseInfo>();

			if (string.IsNullOrEmpty(userName))
			{
				return result;
			}

			// Walks the bases known to BasesService, not the storages, so activity on bases
			// missing from BasesService is ignored.
			foreach (int baseId in BasesService.instance.Bases.Keys)
			{
				if (!_espionageActivityStorages.ContainsKey(baseId) ||
					_espionageActivityStorages[baseId].GetActivityByName(userName) == null)
				{
					continue;
				}

				result.Add(BasesService.instance.Bases[baseId]);
			}

			return result;
		}

		public bool isExistActivitiesByUserName(string userName)
		{
			if (string.IsNullOrEmpty(userName))
			{
				return false;
			}

			foreach (int baseId in BasesService.instance.Bases.Keys)
			{
				if (_espionageActivityStorages.ContainsKey(baseId) && _espionageActivityStorages[baseId].IsExistActivityByName(userName))
				{
					return true;
				}
			}

			return false;
		}

		public bool isEnableAttackOnUserName(string userName)
		{
			userName = userName.ToUpper();
			// Attack is allowed while limit minus current count stays positive: with limit 6 and 5
			// attacks it is allowed, at 6 it is not. Unknown names give false.
			if (_diplomacyRelationsMap.ContainsKey(userName) &&
				_diplomacyRelationsMap[userName].availableAttackLimit -
				_diplomacyRelationsMap[userName].currentAttackCount > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets all storages with activity of the given user
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public Dictionary<long, EspionageActivityStorage> getStoragesWithActivityByUserName(string userName)
		{
			Dictionary<long, EspionageActivityStorage> results = new Dictionary<long, EspionageActivityStorage>();

			// Unlike getBasesWithActivityByUserName, this walks the storages directly and does not
			// check for an empty name.
			foreach (long baseId in _espionageActivityStorages.Keys)
			{
				if (_espionageActivityStorages[baseId].GetActivityByName(userName) == null)
				{
					continue;
				}

				results.Add(baseId, _espionageActivityStorages[baseId]);
			}

			return results;
		}

		public void updateLastEspionageTime(MissionDestinationBaseInfo destination)
		{
			WarInfo relation = instance.getWarRelation(destination.username);

			// Only war relations that still list the destination base get the timestamp; other
			// destinations are ignored.
			if (relation == null || !relation.isExistBase(destination.destinationBase.id))
			{
				return;
			}

			WarBaseInfo warBase = relation.baseById(destination.destinationBase.id) as WarBaseInfo;

			if (warBase != null)
			{
				warBase.lastEspionageDate = AppUtils.serverTick;
			}
		}

		public void updateDiplomacy(Action<bool> onResponse = null)
		{
			// onGetDiplomacy rebuilds the state from the reply; the optional onResponse is added
			// as a success responder and gets a bool.
			_isUpdatingDiplomacy = true;
			var request = Command.ExecuteWithUIResponder(new GetDiplomacyCommand()).AddResponder(onGetDiplomacy);
			if (onResponse != null) {
				request.AddSuccessResponder(onResponse);
			}
		}

		private void updateDiplomacyWithResponse(Response response)
		{
			updateDiplomacy();
		}

        #region Union

        public void UnionCreateOffer(string interactingUserName, Action<bool> onResponse)
		{
			UnionCreateOfferWithErrors(interactingUserName).AddSuccessResponder(onResponse);
		}

		public AsyncToken UnionCreateOfferWithErrors(string interactingUserName)
		{
			return Command.ExecuteWithUIResponder(new UnionOfferCommand(interactingUserName)).AddResponder(onUpdateDiplomacy);
		}

		private Action _onRespondToUnionOfferResponse = null;

		public AsyncToken UnionCancelOffer(string interactingUserName, Action onResponse)
		{
			// The callback waits in a single field and fires on the next diplomacy reply handled
			// by onGetDiplomacy, not on this command's reply; a later cancel or respond call
			// replaces a pending one.
			_onRespondToUnionOfferResponse = onResponse;
			return Command.ExecuteWithUIResponder(new UnionCancelOfferCommand(interactingUserName)).AddResponder(onUpdateDiplomacy);
		}

		public AsyncToken UnionRespondToOffer(string interactingUserName, bool accepted, Action onResponse)
		{
			_onRespondToUnionOfferResponse = onResponse;
			UnionRespondToOfferCommand command = new UnionRespondToOfferCommand(interactingUserName, accepted);
			AsyncToken response = Command.ExecuteWithUIResponder(command);
			// On failure the state is reloaded as well, so the pending callback still fires
			// through onGetDiplomacy.
			response.AddResponder(onUpdateDiplomacy, exception => updateDiplomacy());
			return response;
		}

		public bool HasUnionOfferFrom(string username)
		{
			// Matches offers made to this player, ignoring letter case; HasUnionOfferTo checks
			// offers this player sent.
			foreach (UnionOfferInfo offerInfo in _unionOffers)
			{
				if (offerInfo.OfferToMe && offerInfo.Username.ToUpper() == username.ToUpper()) {
					return true;
				}
			}
			return false;
		}

		public bool HasUnionOfferTo(string username)
		{
			foreach (UnionOfferInfo offerInfo in _unionOffers) {
				if (!offerInfo.OfferToMe && offerInfo.Username.ToUpper() == username.ToUpper()) {
					return true;
                }
            }
			return false;
		}
		
		public bool HasUnionWithUser(string username)
		{
			foreach (UnionInfo unionInfo in _unions) {
				if (unionInfo.userName.ToUpper() == username.ToUpper()) {
					return true;
				}
			}
			return false;
		}

		public AsyncToken UnionBreak(string interactingUserName, Action<bool> onResponse)
		{
			// onResponse gets the command's success flag, and the diplomacy reload follows the
			// response either way.
			var request = Command.ExecuteWithUIResponder(new UnionBreakCommand(interactingUserName));
			request.AddSuccessResponder(onResponse);
			request.AddResponder(onUpdateDiplomacy);
			return request;
		}

		#endregion

		#region Clan

		public AsyncToken ClanCreate(string interactingUserName)
		{
			return Command.ExecuteWithUIResponder(new ClanCreateCommand(interactingUserName));
		}

		#endregion

		#region Counter Espionages

		public void CreateCounterEspionage(long baseId, int spies, string interactingUserName, Action<bool> onResponse)
		{
			// Three responders run on the reply: a full reload, the spy loss handling with the
			// captured baseId, and the caller's success callback.
			Command.ExecuteWithUIResponder(new CounterEspionageCommand(baseId, spies, interactingUserName)).
				AddResponder(onUpdateDiplomacy).
				AddResponder(new BareCommandDataResponder(new NetworkCommands.SendToServerResponseDelegate((CommandData responseData, CommandData requestData) => OnCounterEspionageResponse(responseData, baseId)), null)).
				AddSuccessResponder(onResponse);
		}

		private void OnCounterEspionageResponse(CommandData responseData, long baseId)
		{
			CommandData data = responseData.GetCommandData("data");
			// Reads the own and enemy spy losses from the "data" block; own losses are taken off
			// the base locally and both numbers go into the alert.
			int lostedSpies = data.GetInt("lostedSpies");
			int enemyLostedSpies = data.GetInt("enemyLostedSpies");
			PlayerModel.CurrPlayer.GetBaseModel(baseId).SubtractEntitiesCountOnBase(EntityType.Spy, lostedSpies);
			PopUpController.Instance.showAlertWithMessageKey(AstroLordsLocalization.getValue("COUNTER_ESPIONAGE_ALERT"), enemyLostedSpies, lostedSpies);
		}

		#endregion

		#region Sabotages

		public void CreateSabotage(string userName, long baseId, SabotageType type)
		{
			Command.ExecuteWithUIResponder(new CreateSabotageCommand(userName, baseId, type)).AddResponder(onUpdateDiplomacy);
		}

		public AsyncToken GetUnionCounterEspionageTarget(string userName, long baseId)
		{
			return Command.ExecuteWithUIResponder(new GetUnionCounterEspionageTargetCommand(userName, baseId));
		}

		public void SendGetSpiesOnAllyBase(string allyName, long allyBaseId, Action<EspionageActivityInfo> onResponse)
		{
			GetUnionCounterEspionageTarget(allyName, allyBaseId)
				.AddResponderWithCommand<GetUnionCounterEspionageTargetCommand>(response => {
					if (onResponse != null) {
						onResponse(response.targetActivity);
					}
				}, exception => {
					if (onResponse != null) {
						onResponse(null);
					}
				});
		}

		#endregion

		#region Break with enemy

		public void breakLinkWithEnemyCommand(string userName, PlayerType playerType)
		{
			// The reload is started from the command's response.
			Command.ExecuteWithUIResponder(new EspionageBreakLinkWithEnemyCommand(userName, playerType)).AddResponder(updateDiplomacyWithResponse);
		}

		#endregion

		public void UpdateDiplomacy(CommandData diplomacyData)
		{
			// The rebuild starts from empty maps, so relations and storages missing from the
			// payload disappear.
			_diplomacyRelationsMap.Clear();
			_espionageActivityStorages.Clear();

			// extraWarSlots keeps its previous value when the payload lacks the key.
			_extraWarSlots = diplomacyData.ContainsKey("extraWarSlots")
				? diplomacyData.GetInt("extraWarSlots")
				: _extraWarSlots;

			_agressions = CommandDataUtils.convertArrayToList<AgressionInfo>(diplomacyData, "aggressions");
			_wars = CommandDataUtils.convertArrayToList<WarInfo>(diplomacyData, "wars");
			_unions = CommandDataUtils.convertArrayToList<UnionInfo>(diplomacyData, "unions");
			_unionOffers = CommandDataUtils.convertArrayToList<UnionOfferInfo>(diplomacyData, "unionOffers");
			_conflicts = CommandDataUtils.convertArrayToList<WarInfo>(diplomacyData, "conflicts");
			// Reset so placeRelation can pick the earliest future expiry from the new data only.
			_relation = null;

			// Relations are placed in the order aggressions, wars, unions, conflicts; when one
			// name appears twice, placeRelation keeps the first and logs a warning.
			foreach (AgressionInfo relationship in _agressions)
			{
				placeRelation(relationship);
			}

			foreach (WarInfo relationship in _wars)
			{
				placeRelation(relationship);
			}

			foreach (UnionInfo relationship in _unions)
			{
				placeRelation(relationship);
			}

			foreach (WarInfo relationship in _conflicts)
			{
				placeRelation(relationship);
			}

			foreach (CommandData baseData in diplomacyData.GetArray("bases"))
			{
				// Each entry's "id" becomes the storage key; Dictionary.Add throws if the payload
				// repeats a base id.
				_espionageActivityStorages.Add(baseData.GetInt("id"), new EspionageActivityStorage(baseData));
			}

			// Cleared before the events are raised, so listeners that start a new update are not
			// blocked by the timer check.
			_isUpdatingDiplomacy = false;

			if (OnDiplomacyChange != null)
			{
				OnDiplomacyChange(DiplomacyChangedReason.Other);
			}

			if (OnGetDiplomacyResponse != null)
			{
				OnGetDiplomacyResponse();
			}
		}

		private void onGetDiplomacy(Response response)
		{
			// The pending union callback runs before the new data is applied, so it sees the
			// previous state.
			if (_onRespondToUnionOfferResponse != null) {
				_onRespondToUnionOfferResponse();
				_onRespondToUnionOfferResponse = null;
			}
			UpdateDiplomacy(response.data.GetCommandData("data"));
		}

		private void placeRelation(DiplomacyRelationInfo relation)
		{
			// Every placed relation gets its attack limit, computed as in
			// updateDiplomacyStatistics.
			relation.availableAttackLimit =
				relation.basesCount *
				ConfigController.Instance.getConfig<DiplomacyConfig>().attacksLimitAtSameAsteroidPerDay;

			string userName = relation.userName.ToUpper();

			if (_diplomacyRelationsMap.ContainsKey(userName))
			{
				Debug.LogWarning(string.Format("{0} is already exist in diplomacy", relation.userName, _diplomacyRelationsMap[userName]));
				return;
			}

			_diplomacyRelationsMap.Add(userName, relation);
			// Among relations that expire in the future, the earliest wins: with tick 200 and
			// expiries 500 and 300, _relation becomes the one at 300. expireAt 0 never qualifies.
			if (relation.expireAt != 0 && AppGlobalVariables.ServerTick <= relation.expireAt)
			{
				if (_relation == null || relation.expireAt < _relation.expireAt)
				{
					_relation = relation;
				}
			}
		}

		private void update()
		{
			// Called once a second; it skips while a request is pending or when no relation has a
			// pending expiry.
			if (_isUpdatingDiplomacy)
			{
				return;
			}

			if (_relation == null)
			{
				return;
			}

			// Continuing on the previous example, the reload starts once ServerTick reaches 300;
			// the next UpdateDiplomacy picks a new _relation or clears it.
			if (AppGlobalVariables.ServerTick < _relation.expireAt)
			{
				return;
			}

			updateDiplomacy();
		}

		private void onDiplomacyIncreaseWarSlotsLimit(Response response)
		{
			_extraWarSlots++;
		}

		private void onUpdateDiplomacy(Response response)
		{
			updateDiplomacy();
		}

		private void OnIncomingEspionageMissionResult(IncomingEspionageResultInfo mission)
		{
			updateDiplomacy();
		}

		private void OnIncomingRobberyMissionResult(IncomingRobberyResultInfo mission)
		{
			updateDiplomacy();
		}

		private void OnPirateRaidArrived(PirateMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnCreateEspionage(EspionageMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnEspionageArrived(EspionageMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnCreateEvacuation(EvacuationSpiesMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnEvacuationArrived(EvacuationSpiesMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnCreateRobbery(RobberyMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void onDiplomacyChanged(EmptyNotification notification)
		{
			updateDiplomacy();
		}

		private void OnCreateCounterEspionageUnion(CounterEspionageOnAllyMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnCounterEspionageUnionArrived(CounterEspionageOnAllyMissionInfo mission)
		{
			updateDiplomacy();
		}

		private void OnRobberyArrived(RobberyMissionInfo mission)
		{
		}

		private void OnProfileChangeName(string oldName, string newName, bool isOwn)
		{
			// A change of the player's own name just reloads everything.
			if (isOwn)
			{
				updateDiplomacy();
				return;
			}

			// Another player's relation is moved to the new upper-cased key at once, so lookups by
			// the new name work before the reload arrives.
			oldName = oldName.ToUpper();
			newName = newName.ToUpper();

			if (!_diplomacyRelationsMap.ContainsKey(oldName))
			{
				return;
			}

			DiplomacyRelationInfo oldNameRelation = _diplomacyRelationsMap[oldName];
			oldNameRelation.userName = newName.ToUpper();

			_diplomacyRelationsMap.Remove(oldName);
			_diplomacyRelationsMap.Add(newName, oldNameRelation);

			updateDiplomacy();
		}

		private void OnMissionsChange(MissionInfo changedMission)
		{
			// Null means an unspecified change and always reloads; missions that do not affect
			// diplomacy are ignored.
			if (changedMission != null && !changedMission.UpdatesDiplomacy)
			{
				return;
			}
			// After a successful reload the attack limits are recomputed and OnDiplomacyChange is
			// raised again, on top of the Other event from UpdateDiplomacy, with
			// RobberyMissionChanged for robbery missions.
			updateDiplomacy((success) => {
				updateDiplomacyStatistics();
				if (OnDiplomacyChange != null)
				{
					DiplomacyChangedReason reason = DiplomacyChangedReason.Other;
					if (changedMission != null && changedMission.type == MissionType.ROBBERY)
					{
						reason = DiplomacyChangedReason.RobberyMissionChanged;
					}
					OnDiplomacyChange.Invoke(reason);
				}
			});
		}

		public void CreateUnionOfferToMe(string offerMakerUsername)
		{
			// Adds the offer locally without a server call, once per offer maker, and tells
			// listeners.
			if (!HasUnionOfferFrom(offerMakerUsername))
			{
				_unionOffers.Add(new UnionOfferInfo(offerMakerUsername, true));
				if (OnDiplomacyChange != null)
				{
					OnDiplomacyChange(DiplomacyChangedReason.Other);
				}
			}
		}

		#region PlayerInfo caching

		public static void CacheDiplomacyPlayersInfo()
		{
			// Asks PlayerShortInfoManager for every name in the relation map; the keys are
			// upper-cased names.
			foreach (string key in instance._diplomacyRelationsMap.Keys)
			{
				PlayerShortInfoManager.Get(key, null);
			}
		}

		#endregion

		#region Initialization

		public override void Init()
		{
			base.Init();
		}

		#endregion
		
#region Static Props
        
		public static Buffs.BuffableInt CalcUnionsCapacityBuffable()
        {
            // Capacities are computed for the player shown in BaseView2, which may not be the
            // current player.
            var shownPlayer = Player.BaseView2.ShownPlayer;
            return new Buffs.BuffableInt(DiplomacyConfig.Instance.unionsNumLimit, "DIPLOMACY/UNION_SLOT_LIMIT", shownPlayer.Id,
				new Buffs.PredicatesCollection()
			);
		}

		public static Buffs.BuffableInt CalcPirateRaidsCapacityBuffable()
        {
            var shownPlayer = Player.BaseView2.ShownPlayer;
            return new Buffs.BuffableInt(DiplomacyConfig.Instance.raidSlotsLimit, "DIPLOMACY/PIRATE_RAID_SLOT_LIMIT", shownPlayer.Id,
				new Buffs.PredicatesCollection()
			);
        }

		public static Buffs.BuffableInt CalcEspionagesCapacityBuffable()
        {
            var shownPlayer = Player.BaseView2.ShownPlayer;
            // Base value before buffs is extra war slots plus the config limit, e.g. 2 extra with
            // a limit of 3 gives 5.
            return new Buffs.BuffableInt(
                DiplomacyService.instance.extraWarSlots + DiplomacyConfig.Instance.warSlotsLimit,
				"DIPLOMACY/WAR_SLOT_LIMIT", shownPlayer.Id,
				new Buffs.PredicatesCollection()
			);
		}

        public static int CalcUnionsCapacity()
        {
            // Builds a temporary BuffableInt, reads its Value and destroys it before returning the
            // number; the other two Calc methods do the same.
            var buffable = CalcUnionsCapacityBuffable();
            var res = buffable.Value;
            buffable.Destroy();
            return res;
        }

		public static int CalcPirateRaidsCapacity()
        {
            var buffable = CalcPirateRaidsCapacityBuffable();
            var res = buffable.Value;
            buffable.Destroy();
            return res;
        }

		public static int CalcEspionagesCapacity()
        {
            var buffable = CalcEspionagesCapacityBuffable();
            var res = buffable.Value;
            buffable.Destroy();
            return res;
		}
#endregion
    }
}
