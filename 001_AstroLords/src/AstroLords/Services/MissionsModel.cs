/*
 * Keeps one player's missions in an id-keyed cache, plus a second map holding only incoming
 * attacks, and turns server data and pushes into typed mission objects, statistics and change
 * callbacks. Mission creation, cancellation and removal are sent as server commands, and a
 * successful response leads to loadMission, then onMissionGet and addMission. After that,
 * statistics and the mission to poll next are recomputed, and fireNotification raises the typed
 * delegates. Only the current player's model registers for server pushes, the once-a-second timer,
 * rename events and the attack sound source. The timer reloads the mission whose nextUpdateDate
 * the server tick has reached, and _isLoadingMissions holds back overlapping full loads and polls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Commands.Capsule;
using AstroLords.Commands.Diplomacy;
using AstroLords.Commands.Mission;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Notifications;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI.Oort;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.UI;
using Assets.Scripts.AstroLords.UI.Alerts;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Archivator;
using Astrolords.Datatypes;
using Battle;
using UnityEngine;
using UserActions;
using Hashtable = System.Collections.Hashtable;

namespace AstroLords.Services
{
	public class MissionsModel: Observable, IIncomingAtackSoundSource
	{
		/// <summary>
		/// Checked on the client by createRobbery, createCapture and createAssistance before
		/// anything is sent. With a value of 1, a lord list holding two dreadnoughts shows the
		/// DreadnoughtsAlert key and reports null to the caller.
		/// </summary>
		private const int MaxDreadnoughtsInMission = 1;
		private const string DreadnoughtsAlert = "TOO_MANY_DREADNOUGHTS_IN_MISSION";
		/// <summary>
		/// Mission ids whose join-battle choice was made manually or automatically. Both are lists,
		/// so an id added twice stays listed after a single Remove, because List.Remove drops only
		/// the first match.
		/// </summary>
		private List<string> _missionsWithJoinBattleSelectionManual = new List<string>();
		private List<string> _missionsWithJoinBattleSelectionAuto = new List<string>();
		
		/// <summary>
		/// Raised by fireNotification with the changed mission, or with null after bulk changes
		/// such as removal or a full load. Observers are notified only when this delegate has a
		/// subscriber.
		/// </summary>
		public Action<MissionInfo>	OnMissionsChange; 
		/// <summary>
		/// The create and arrival delegates below are dispatched through
		/// handleFireNotificationAction, which needs an exact runtime type match. Because CAPTURE
		/// also maps to RobberyMissionInfo, the robbery delegates fire for capture missions as
		/// well.
		/// </summary>
		public Action<PirateMissionInfo>	OnCreatePirateRaid; 
		public Action<EspionageMissionInfo>	OnCreateEspionage; 
		public Action<RobberyMissionInfo>	OnCreateRobbery; 
		public Action<EvacuationSpiesMissionInfo>	OnCreateEvacuation; 
		public Action<ExplorationMissionInfo>	OnCreateExploration; 
		public Action<CounterEspionageOnAllyMissionInfo>	OnCreateCounterEspionageUnion; 
		public Action<PirateMissionInfo>	OnPirateRaidArrived; 
		public Action<EspionageMissionInfo>	OnEspionageArrived;
		public Action<ExplorationMissionInfo>	OnExplorationArrived;
		public Action<CaptureEmptyAsteroidInfo>	OnCaptureEmptyAsteroidArrived;
		public Action<CounterEspionageOnAllyMissionInfo>	OnCounterEspionageUnionArrived;
		public Action<RobberyMissionInfo> 	OnRobberyArrived; 
		public Action<EvacuationSpiesMissionInfo>	OnEvacuationArrived;
		/// <summary>
		/// Raised directly from onIncomingMission when a pushed result of the matching type
		/// arrives.
		/// </summary>
		public Action<IncomingEspionageResultInfo>	OnIncomingEspionageMissionResult;
		public Action<IncomingRobberyResultInfo>	OnIncomingRobberyMissionResult;

		/// <summary>
		/// Every known mission keyed by id. Destroy sets it to null; after that onMissionGetAll
		/// returns at once and getMissions gives an empty list.
		/// </summary>
		private Dictionary<string,MissionInfo> _missionsMap;
		/// <summary>
		/// Replaced with a fresh instance on every recount, so a reference taken from getStatistics
		/// does not change later.
		/// </summary>
		private MissionsStatistics _statistics;
		/// <summary>
		/// Set by loadMission and loadMissions and cleared by onMissionGet, onMissionGetFault and
		/// onMissionGetAll. While it is true, update does not poll and loadMissions returns without
		/// sending.
		/// </summary>
		private bool _isLoadingMissions;
		/// <summary>
		/// Shared by every instance and by the static DeserializeMission. StaticInit fills it once.
		/// Destroy sets it to null, so it stays empty until another model is constructed.
		/// </summary>
		private static Dictionary<MissionType, Type> _missionTypesMap;
		private bool _initialized;
		/// <summary>
		/// The in-progress mission with the earliest usable nextUpdateDate. It is chosen by
		/// calculateStatisticsAndFindNextLoadMission and is the only mission that update polls.
		/// </summary>
		private MissionInfo _mission;
		/// <summary>
		/// Holds only RobberyMissionInfo missions whose accessory is INCOMING_ATTACK. Ids leave it
		/// together with _missionsMap in removeMissionFromCache and in the full-load
		/// reconciliation.
		/// </summary>
		private Dictionary<string, MissionInfo> _incomingAttacksMap = new Dictionary<string, MissionInfo>();
		
		/// <summary>
		/// Set to the owning player's name at the start of onMissionGetAll and onMissionGet and
		/// reset to null on each of their exits, so it is non-null only while those handlers parse.
		/// </summary>
		public static string CurrentlyParsedPlayerName
		{
			get; private set;
		}

		/// <summary>
		/// Owner of these missions. It is compared with the current player to decide whether
		/// handlers are registered, and OnProfileChangeName replaces it on an own rename.
		/// </summary>
		private string _playerName;

		/// <summary>
		/// The order of steps matters. _playerName must be set before registerNotifications reads
		/// IsCurrPlayer, and _missionsMap must exist before onMissionGetAll, which returns early on
		/// a null map. With null data no missions are parsed, but statistics are still computed on
		/// the empty map, lords are applied, _initialized becomes true and a null notification
		/// fires.
		/// </summary>
		public 	MissionsModel		(CommandData 		data,
									 string				playerName) 
		{
			_playerName = playerName;
			registerNotifications();
			_mission = null;
			StaticInit();
			_missionsMap = new Dictionary<string, MissionInfo>();
			_initialized = false;
			_statistics = new MissionsStatistics();
			if (data != null)
				onMissionGetAll(data, null);
			else
				onMissionGetAll(null, null);
		}

		/// <summary>
		/// Invoked directly in onIncomingMission when a CreatedIncomingAttackInfo arrives. It
		/// therefore needs a subscriber before such a push is received.
		/// </summary>
		public event Action OnNewIncomingAtackReceived;

		public void AddMissionJoinBattleSelection(string missionId, bool manual)
		{
			if (manual) _missionsWithJoinBattleSelectionManual.Add(missionId);
			else _missionsWithJoinBattleSelectionAuto.Add(missionId);
		}
		
		/// <summary>
		/// Clears the id from both lists, whichever one it was added to.
		/// </summary>
		public void OnMissionBattleSelectingCapTimeout(string missionId)
		{
			_missionsWithJoinBattleSelectionManual.Remove(missionId);
			_missionsWithJoinBattleSelectionAuto.Remove(missionId);
		}
		
		public bool MissionJoinBattleSelectionExists(string missionId)
		{
			return _missionsWithJoinBattleSelectionManual.Contains(missionId) ||
				_missionsWithJoinBattleSelectionAuto.Contains(missionId);
		}

		public bool MissionJoinBattleManualSelectionExists(string missionId)
		{
			return _missionsWithJoinBattleSelectionManual.Contains(missionId);
		}
		
		/// <summary>
		/// Returns 1 when any bit of flag is also set in the mission's filterType. For example,
		/// passing MyAttacks|CaptureEmptyAsteroid counts a mission that has either bit.
		/// </summary>
		public static int handleStatisticsValue(MissionInfo 			mission,
												FilterMissionFlags 	 		flag)
		{
			return (((mission.filterType & flag) != 0) ? 1 : 0);		
		}
		
		/// <summary>
		/// ANDs across the parameters, with each argument keeping the any-bit test. (Current,
		/// MyAttacks|CaptureEmptyAsteroid) gives 1 only for a current mission that also has one of
		/// the attack bits. With no flags at all it returns 1.
		/// </summary>
		public static int handleStatisticsValues(MissionInfo 			mission,
			params FilterMissionFlags[] 	flags)
		{
			foreach(FilterMissionFlags flag in flags)
			{
				if (handleStatisticsValue(mission, flag) == 0)
					return 0;
			}
			return 1;
		}
		
		private bool IsCurrPlayer
		{
			get
			{
				// Compared by name against the current player, so the result follows _playerName
				// after an own rename.
				return _playerName == PlayerModel.CurrPlayer.Name;
			}
		}

		/// <summary>
		/// Builds the type-to-class table used to construct missions from server data, and the null
		/// check makes repeated calls cheap. A MissionType missing here makes addMission and
		/// DeserializeMission throw KeyNotFoundException.
		/// </summary>
		private static void StaticInit()
		{
			if(_missionTypesMap != null)
				return;
			
			_missionTypesMap = new Dictionary<MissionType,Type>();
			_missionTypesMap.Add(MissionType.ESPIONAGE, typeof(EspionageMissionInfo));
			_missionTypesMap.Add(MissionType.PIRATE_RAID, typeof(PirateMissionInfo));
			_missionTypesMap.Add(MissionType.ROBBERY, typeof(RobberyMissionInfo));
			_missionTypesMap.Add(MissionType.EXPLORATION, typeof(ExplorationMissionInfo));
			_missionTypesMap.Add(MissionType.CYBORGS_TRANSPORTATION, typeof(CyborgsTransportationInfo));
			_missionTypesMap.Add(MissionType.LORDS_RELOCATION, typeof(LordTransportationMissionInfo));
			_missionTypesMap.Add(MissionType.SPIES_EVACUATION, typeof(EvacuationSpiesMissionInfo));
			_missionTypesMap.Add(MissionType.ATTACK_ASSISTANCE, typeof(AssistMissionInfo));
			_missionTypesMap.Add(MissionType.SUPPORT, typeof(SupportMissionInfo));
			// Capture missions share the robbery class, so robbery-type filters and delegates also
			// apply to them.
			_missionTypesMap.Add(MissionType.CAPTURE, typeof(RobberyMissionInfo));
			_missionTypesMap.Add(MissionType.ESCAPE, typeof(EscapeMissionInfo));
			_missionTypesMap.Add(MissionType.CAPTURE_EMPTY_ASTEROID, typeof(CaptureEmptyAsteroidInfo));
			_missionTypesMap.Add(MissionType.COUNTER_ESPIONAGE_ON_ALLY, typeof(CounterEspionageOnAllyMissionInfo));
		}

		/// <summary>
		/// Clears the static type map as well, which affects every other instance until a new model
		/// is constructed. Unregistering is skipped for non-current players because they never
		/// registered.
		/// </summary>
		public void Destroy()
		{
			_missionTypesMap = null;
			_missionsMap = null;
			_incomingAttacksMap = null;
			_mission = null;
			unregisterNotifications();
		}
		
		private void registerNotifications()
		{
			// Models built for other players stay passive: they get no server pushes, no timer
			// polling, no rename events and no attack sound.
			if (!IsCurrPlayer)
				return;
			
			CommandProcessor.Instance.RegisterHandler(ServerCommand.MissionNotificationExternalChange, new CommandHandler<CreatedIncomingAttackInfo>(onIncomingMission));
			CommandProcessor.Instance.RegisterHandler(ServerCommand.MissionNotificationIncomingEspionageResults, new CommandHandler<IncomingEspionageResultInfo>(onIncomingMission));
			SingleTimer.Instance.OnceASecond += update;
			ProfileService.OnProfileChangeName += OnProfileChangeName;
			SoundController.Instance.SetIncomingAtackSoundSource(this);
		}

		private void unregisterNotifications()
		{
			if (!IsCurrPlayer)
				return;
			
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.MissionNotificationExternalChange);
			CommandProcessor.Instance.UnregisterHandler(ServerCommand.MissionNotificationIncomingEspionageResults);
			ProfileService.OnProfileChangeName -= OnProfileChangeName;
			SingleTimer.Instance.OnceASecond -= update;
			SoundController.Instance.RemoveIncomingAtackSoundSource(this);
		}
		
		/// <summary>
		/// Get missions for view
		/// </summary>
		public List<MissionInfo> getMissions 
		{
			// Builds a new list on every read, so callers may change it without touching the
			// cache.
			get { return _missionsMap == null ? new List<MissionInfo>() : DictionaryUtils.convertToList(_missionsMap);}
		}	

		public List<MissionInfo> GetInProgressMissionsByType(MissionType type)
		{
			List<MissionInfo> result = new List<MissionInfo>();
			foreach (var missionInfo in _missionsMap)
			{
				if (missionInfo.Value.type == type && missionInfo.Value.isInProgress)
				{
					result.Add(missionInfo.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Lists in-progress espionage missions against any user who has a pirate raid that ended
		/// in success or fault. It goes through MissionWithDestination to read the target username.
		/// </summary>
		public List<MissionInfo> 	GetAddSpiesToPirateRaidsMissions
		{
			get
			{
				// Read once before the loop, because the property rebuilds its list on every
				// access.
				var caps = GetPirateRaidsUsers;
				var returnList 	= new List<MissionInfo>();
				foreach (var mission in _missionsMap.Values)
				{
					var asEspMission = mission as MissionWithDestination;
					if (asEspMission != null 
						&& asEspMission.type == MissionType.ESPIONAGE 
						&& caps.Contains(asEspMission.destination.username) 
						&& asEspMission.isInProgress)
					{
						returnList.Add(asEspMission); 
					}
				}
				return returnList;
			}
		}
		
		public List<string> GetPirateRaidsUsers
		{
			get
			{
				// Only finished pirate raids, with a RESULT_SUCCESS or RESULT_FAULT status, count.
				// A user raided twice appears twice.
				List<string> list = new List<string>();
				foreach (var mission in _missionsMap)
				{
					if (mission.Value.type != MissionType.PIRATE_RAID)
						continue;
					if (mission.Value.resultStatus != MissionResultStatus.RESULT_FAULT &&
					    mission.Value.resultStatus != MissionResultStatus.RESULT_SUCCESS)
						continue;
					
					// Uses a plain cast, so a PIRATE_RAID mission that is not a
					// MissionWithDestination would throw NullReferenceException here.
					list.Add((mission.Value as MissionWithDestination).destination.username);
				}
				return list;
			}
		}

		/// <summary>
		/// Статситика по миссиям
		/// </summary>
		public MissionsStatistics getStatistics
		{
			get {return _statistics;}
		}

		/// <summary>
		/// Ближайший миссия на данный момент
		/// </summary>
		public MissionInfo getNearestMission
		{
			// This is the mission the once-a-second update will reload; it is null when nothing in
			// progress has a usable nextUpdateDate.
			get {return _mission;}
		}

		/// <summary>
		/// Получить информацию о входящих атаках
		/// </summary>
		public List<MissionInfo> incomingAttacks
		{
			// Built anew from the incoming-attack map on each read.
			get { return DictionaryUtils.convertToList(_incomingAttacksMap);}
		}

		/// <summary>
		/// Получить информацию о ближайшей входящей атаке от определенного пользователя.
		/// Если нет атаки то возвращается null
		/// </summary>
		public MissionInfo getNearestIncomingAttackFromUser(string username)
		{
			// Keeps the smallest arrivalDate. Because the test is >=, a tie goes to the later
			// mission in iteration order: with arrivals 100, 80 and 80, the second 80 is returned.
			MissionInfo result = null;
			foreach (var mission in _incomingAttacksMap.Values)
			{
				if (!(mission is RobberyMissionInfo) ||
				    mission.accessory != MissionAccessory.INCOMING_ATTACK ||
				    !mission.userName.Equals(username))
					continue;
				
				if(result == null)
					result = mission;
				else if (result.arrivalDate >= mission.arrivalDate)
					result = mission;
			}
			return result;
		}
		
		/// <summary>
		/// Получить информацию о ближайшей входящей атаке на определенную базу.
		/// Если нет атаки то возвращается null
		/// </summary>
		public MissionInfo getNearestIncomingAttackOnBase(int baseId)
		{
			MissionInfo result = null;
			foreach (var mission in _incomingAttacksMap.Values)
			{
				// Only incoming robbery-class missions are considered, which includes captures
				// aimed at this player.
				if (!(mission is RobberyMissionInfo) ||
				    mission.accessory != MissionAccessory.INCOMING_ATTACK)
					continue;
				
				// The target base is read from the robbery destination, so only attacks aimed at
				// baseId remain.
				if((mission as RobberyMissionInfo).destination.destinationBase.id != baseId)
					continue;
				
				if(result == null)
					result = mission;
				else if (result.arrivalDate >= mission.arrivalDate)
					result = mission;
			}
			return result;
		}

		/// <summary>
		/// Получить описание миссии по идентификатору
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		/// <returns>Информация о миссии</returns>
		public MissionInfo getMissionById(string missionId)
		{
			// Returns null for an unknown id, unlike the generic overload below.
			if(_missionsMap.ContainsKey(missionId))
				return _missionsMap[missionId];
			
			return null;
		}

		/// <summary>
		/// Returns the first unfinished exploration aimed at hexId. Dictionary order is not
		/// defined, so with several matches the one returned is not fixed.
		/// </summary>
		public ExplorationMissionInfo 		GetActiveExplorationByTargetHex(long hexId)
		{
			foreach (var missionInfo in _missionsMap.Values)
			{
				var expInfo = missionInfo as ExplorationMissionInfo;
				if (expInfo == null) 
					continue;
				if (expInfo.IsFinished)
					continue;
				if (expInfo.destination.id == hexId)
					return expInfo;
			}
			return null;
		}
		
		/// <summary>
		/// Получить описание миссии по идентификатору
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		/// <returns>Информация о миссии</returns>
		public T getMissionById<T>(string missionId) where T: MissionInfo
		{
			// Indexes the dictionary directly: an unknown id throws KeyNotFoundException, and a
			// mission of another class throws InvalidCastException.
			return (T)_missionsMap[missionId];
		}

		/// <summary>
		/// Проверяет, не была ли уже отправлена туда разведка
		/// </summary>
		/// <param name="sectorId">Идентификатор сектора</param>
		public bool isSectorUnderExploration(long sectorId)
		{
			// Counts only explorations that are in progress and still in MOVING_TO_DESTINATION, so
			// a scout already working in the sector does not block a new one.
			if (_missionsMap == null) 
				return false;

			foreach (MissionInfo missionInfo in _missionsMap.Values) 
			{
				if (missionInfo.isInProgress && missionInfo is ExplorationMissionInfo)
				{
					if ((missionInfo as ExplorationMissionInfo).destination.id == sectorId && (missionInfo as ExplorationMissionInfo).status == ExplorationMissionStatus.MOVING_TO_DESTINATION)
						return true;
				}
			}
		
			return false;
		}
		
		public void parseAlienMissions(CommandData data, string interactingUserName)
		{
			Debug.LogError("should not be used");
		}
		/// <summary>
		/// Returns the mission object, not an id. It matches union support missions from ownerName
		/// that are already on the target base, and the first match in dictionary order wins.
		/// </summary>
		public SupportMissionInfo getSupportMissionIdByOwnerName(string ownerName)
		{
			foreach (var missionInfo in _missionsMap.Values)
			{
				if (missionInfo.type == MissionType.SUPPORT)
				{
					var sMissionInfo = missionInfo as SupportMissionInfo;
					if (sMissionInfo.userName.Equals(ownerName) &&
					    sMissionInfo.accessory == MissionAccessory.UNION && sMissionInfo.isOnTargetBase)
					{
						return sMissionInfo;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Корректная обработка сервера
		/// </summary>
		private void update()
		{
			// Runs each second, but only for the current player. Once the server tick reaches the
			// polled mission's nextUpdateDate, that mission is reloaded with its own accessory.
			// loadMission raises _isLoadingMissions, so no further polls happen until the response
			// or fault arrives.
			if(	_isLoadingMissions || _mission == null ||
				AppGlobalVariables.ServerTick < _mission.nextUpdateDate)
				return;
			loadMission(_mission.id, _mission.accessory);
		} 
	
		/// <summary>
		/// Создать миссию ШПИОНАЖ
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="spies">Количество отправляемых сиий</param>
		/// <param name="accelerated">Ускоренная миссия</param>
		/// <param name="destination">Идентификатор цели</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public AsyncToken createEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination, Action<MissionInfo> onResponse)
		{
			// The spy count passes through SpoilingController.PreSpoil for this base, and the
			// returned count is what the server receives.
			spies = SpoilingController.PreSpoil(spies, EntityType.Spy, baseId);
			// onFault is attached both to the UI execution and to the typed responder, so either
			// kind of failure reaches onResponse as null.
			AsyncToken token = Command.ExecuteWithUIResponder(new MissionCreateEspionage(baseId, spies, accelerated, destination), exception => onFault(exception, onResponse));
			token.
				AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, (mission) => { 
					if (onResponse != null) onResponse(mission); 
					// The deuterium price for acceleration is taken from config and deducted
					// locally, only after a mission came back and only when acceleration was
					// requested.
					if (mission != null && accelerated)
					{
						int count = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.ESPIONAGE];
						PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, count);
					}
				}), exception => onFault(exception, onResponse));
			return token;
		}

		public void createEspionageOutOfRadarRange(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination, Action<MissionInfo> onResponse)
		{
			// Unlike createEspionage, the spy count is sent without PreSpoil.
			Command.ExecuteWithUIResponder(
				new MissionCreateEspionageOutOfRadarRange(baseId, spies, accelerated, destination),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateResponse>(response => onMissionCreateResponse(response, (mission) => {
				if (onResponse != null) onResponse(mission);
				if (mission != null)
					{
						// A successful out-of-range send always deducts the configured tritium
						// price, and deuterium is deducted as well when accelerated.
						int price = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice.Tritium;
						PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Tritium, price);
						if (accelerated)
						{
							int count = ConfigController.Instance.getConfig<MissionConfig>().
								missionTypeToAccelerationPriceInDeuterium[MissionType.ESPIONAGE];
							PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, count);
						}
					}
			}), exception => onFault(exception, onResponse)
			);


		}

		/// <summary>
		/// Создать миссию Рэйд Пиратов
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="spies">Количество отправляемых шпионов</param>
		/// <param name="accelerated">Ускоренная миссия</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public 	void 		createPirateRaid(long baseId, int spies, bool accelerated, 
											 Action<MissionInfo> onResponse)
		{
			// Adjusted like espionage before sending, and deuterium is deducted in the same way on
			// success.
			spies = SpoilingController.PreSpoil(spies, EntityType.Spy, baseId);
			Command.ExecuteWithUIResponder(
				new MissionCreatePirateRaid(baseId, spies, accelerated, ServerCommand.MissionCreatePirateRaid),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, (mission) => 
					{
						if(onResponse != null) onResponse(mission);
						if (mission != null && accelerated)
						{
							int count = ConfigController.Instance.getConfig<MissionConfig>().
								missionTypeToAccelerationPriceInDeuterium[MissionType.PIRATE_RAID];
							PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, count);
						}
					}),  exception => onFault(exception, onResponse)
				);
		}

		/// <summary>
		/// The exception is not inspected; callers only see null and must treat it as a failed
		/// creation.
		/// </summary>
		private void onFault(ServiceException exception, Action<MissionInfo> onResponse)
		{
			if(onResponse != null)
				onResponse(null);
		}

		/// <summary>
		/// Создать ложный рейд пиратов
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="spies">Количество отправляемых шпионов</param>
		/// <param name="accelerated">Ускоренная миссия</param>
		/// <param name="userName">Имя пользователя</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public 	void 		createFakePirateRaid(long baseId, int spies, bool accelerated, string userName,
											 Action<MissionInfo> onResponse)
		{
			// The fake raid sends the spy count unchanged and does not deduct any acceleration
			// price locally.
			Command.ExecuteWithUIResponder(
				new MissionCreatePirateRaidFake(baseId, spies, accelerated, userName, ServerCommand.MissionCreatePirateRaidFake),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),  exception => onFault(exception, onResponse)
				);
		}
		
		/// <summary>
		/// Создать миссию Грабежа
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="accelerated">Ускоренная миссия</param>
		/// <param name="destianation">Цель</param>
		/// <param name="lordIds">Список генералов</param>
		/// <param name="summConsumption">Суммарный расход на рейд</param>
		/// <param name="visibleForAllies">Видимость для союзника</param>
		public void createRobbery(long baseId, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies, Action<MissionInfo> onResponse)
		{
			// Checked before any request, so an over-limit lord list never reaches the server and
			// the caller gets null at once.
			if (CalcDreadnoughts(lordIds) > MaxDreadnoughtsInMission)
			{
				PopUpController.Instance.showAlertWithMessageKey(DreadnoughtsAlert);
				
				if (onResponse != null)
					onResponse(null);
				
				return;
			}
			
			Command.ExecuteWithUIResponder(
				new MissionCreateRobberyCommand(baseId, accelerated, destianation, lordIds,  summConsumption,visibleForAllies),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateRobberyResponse>(exception => onMissionCreateResponse(exception, onResponse),  exception => onFault(exception, onResponse)
				);
		}

		/// <summary>
		/// Same pre-check and flow as createRobbery, with the capture command and response type.
		/// </summary>
		public void createCapture(long baseId, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies, Action<MissionInfo> onResponse)
		{
			if (CalcDreadnoughts(lordIds) > MaxDreadnoughtsInMission)
			{
				PopUpController.Instance.showAlertWithMessageKey(DreadnoughtsAlert);
				
				if (onResponse != null)
					onResponse(null);
				
				return;
			}
			
			Command.ExecuteWithUIResponder(
				new MissionCreateCaptureCommand(baseId, accelerated, destianation, lordIds,  summConsumption,visibleForAllies),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateCaptureResponse>(exception => onMissionCreateResponse(exception, onResponse),  exception => onFault(exception, onResponse)
				);
		}

		/// <summary>
		/// Looks up each id among the current player's generals and counts dreadnought ships. For
		/// example, ids of a dreadnought, a cruiser and a second dreadnought give 2.
		/// </summary>
		private int CalcDreadnoughts(IEnumerable<long> lordIds)
		{
			int counter = 0;
			foreach (var id in lordIds)
			{
				var lord = PlayerModel.CurrPlayer.GetGeneralById(id, false);
				if (ShipBase.IsDreadnought(lord.ship.shipType))
					counter++;
			}
			return counter;
		}
 

		/// <summary>
		/// Unlike robbery and capture, no dreadnought limit is applied here.
		/// </summary>
		public void createCaptureEmptyAsteroid(long baseId, bool accelerated, string asteroidId,
			IEnumerable<long> lordIds, int summConsumption, Action<MissionInfo> onResponse)
		{
			Command.ExecuteWithUIResponder(
				new MissionCreateCaptureEmptyAsteroidCommand(baseId, accelerated, asteroidId, lordIds, summConsumption),
				exception => onFault(exception, onResponse))
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),
					exception => onFault(exception, onResponse)
				);
		}

		/// <summary>
		/// Prepair assist mission and send it to server
		/// </summary>
		public void createAssistance(long baseId, string assistanceMissionId, IEnumerable<long> lordIds, int summConsumption, Action<MissionInfo> onResponse)
		{
			// The limit covers the whole battle: dreadnoughts already in the assisted robbery plus
			// the new ones. With one already there, adding none gives 1 and is allowed, while
			// adding one gives 2 and is refused.
			int dreadnoughtCount = CalcDreadnoughts(lordIds);
			
			// The target robbery is read from the current player's mission model, not from this
			// instance.
			var missionWithRobbery = PlayerModel.CurrPlayer.Missions.getMissionById(assistanceMissionId) as RobberyMissionInfo;
			int counterDreadnoughtsInAssist = 0;
			foreach (LordInfo lord in missionWithRobbery.getLords)
			{
				if (ShipBase.IsDreadnought(lord.ship.shipType))
					counterDreadnoughtsInAssist++;
			}
			
			if (counterDreadnoughtsInAssist + dreadnoughtCount > MaxDreadnoughtsInMission)
			{
				PopUpController.Instance.showAlertWithMessageKey(DreadnoughtsAlert);
				
				if (onResponse != null)
					onResponse(null);
				
				return;
			}
			
			Command.ExecuteWithUIResponder(
					new MissionCreateAssistanceMissionCommand(baseId, assistanceMissionId, lordIds, summConsumption),
					exception => onFault(exception, onResponse)).AddResponder<MissionCreateResponse>(
						exception => onMissionCreateResponse(exception, onResponse),  
						exception => onFault(exception, onResponse));
		}

		public void createLordsRelocation(long baseId, long destinationBaseId, bool accelerated, IEnumerable<long> lordIds, int summConsumption, Action<MissionInfo> onResponse)
		{
			Command.ExecuteWithUIResponder(
				new MissionCreateLordsRelocation(baseId, destinationBaseId, lordIds, accelerated, summConsumption),
				exception => onFault(exception, onResponse))
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),
					exception => onFault(exception, onResponse));
		}

		/// <summary>
		/// Prepair Społoszenije mission  and send it to server. 
		/// </summary>
		public void createHelpMission(long baseId,int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, long assistencetime, int summConsumption, Action<MissionInfo> onResponse)
		{
			// Sends the retreat percentage and assistance time with the lords; the response is
			// then handled like every other creation.
			Command.ExecuteWithUIResponder(
				new MissionCreateHelpCommand(baseId, retreatPercentage, accelerated, destianation, lordIds, assistencetime, summConsumption),
				exception => onFault(exception, onResponse)).
				AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),  exception => onFault(exception, onResponse));
		}

		/// <summary>
		/// Создать миссию Разведка
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="pilots">Количество отправляемых сиий</param>
		/// <param name="accelerated">Ускоренная</param>
		/// <param name="sectorId">Задачи сектора</param>
		/// <param name="onResponse">Действие после ответа менеджеру</param>
		public void createExploration(long baseId, int pilots, bool accelerated, long sectorId, Action<MissionInfo> onResponse)
		{
			// The pilot count passes through PreSpoil as spies do. The deuterium price is keyed by
			// EXPLORATION and deducted only on success with acceleration.
			pilots = SpoilingController.PreSpoil(pilots, EntityType.Pilot, baseId);
			Command.ExecuteWithUIResponder(
				new MissionCreateExploration(baseId, pilots, accelerated, sectorId),
				exception => onFault(exception, onResponse))							
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, (mission) => { 
					if (onResponse != null) onResponse(mission); 
					if (mission != null && accelerated)
					{
						int count = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.EXPLORATION];
						PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, count);
					}
				}), exception => onFault(exception, onResponse));

		}

		/// <summary>
		/// Отменить (вернуть) миссию
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public 	void 		cancelMission		(string 				missionId, 
												 Action<bool> 			onResponse = null)
		{
			// The command result goes to onMissionActionCommand, which reloads the mission as OWN.
			// Separately, onResponse receives the success flag read from the raw response.
			Command.
				ExecuteWithUIResponder(new MissionCancelCommand(missionId)).
				AddResponderWithCommand<BaseMissionActionCommand>(onMissionActionCommand).
				AddResponder(new BareCommandDataResponder((responseData, requestData) => { if(onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); }, null));
		}
		
		/// <summary>
		/// Удалить миссию
		/// </summary>
		/// <param name="missionIds">Идентификаторы миссий</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public	void 		removeMission		(List<string>			missionIds,
												 Action<bool> 			onResponse = null)
		{
			// An empty list returns without any request, so onResponse is not called at all in
			// that case.
			if (missionIds.Count == 0)
				return;
			// The ids actually removed come back through onMissionRemoveCommand, which drops each
			// one from the cache.
			Command.
				ExecuteWithUIResponder(new MissionRemoveCommand(missionIds)).
				AddResponderWithCommand<MissionRemoveCommand>(onMissionRemoveCommand).
				AddResponder(new BareCommandDataResponder((responseData, requestData) => { if(onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); }, null));
		}

		/// <summary>
		/// Мгновенное выполнение миссии
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		public 	void 		teleportMission		(string 				missionId)
		{
			// Only onMissionActionCommand is attached, so the teleported mission is reloaded as
			// OWN with no caller callback.
			Command.
				ExecuteWithUIResponder(new MissionTeleportCommand(missionId)).
				AddResponderWithCommand<BaseMissionActionCommand>(onMissionActionCommand);
		}

		/// <summary>
		/// Мгновенного выполнения всех миссий по списку, нужно для тестирования
		/// </summary>
		public 	IEnumerator teleportAllMissions		()
		{
			// Works on a copy of the values because the cache can change during the waits. For
			// each own in-progress mission it teleports, waits 5 seconds, then reloads.
			var missions = new List<MissionInfo>(_missionsMap.Values);
			foreach(var mission in missions)
			{
				if(mission.accessory != MissionAccessory.OWN || !mission.isInProgress)
					continue;
				teleportMission(mission.id);
				yield return new WaitForSeconds(5);
				loadMission(mission.id, MissionAccessory.OWN);
			}
		}
		
		/// <summary>
		/// Instantaniously complete all user's incoming attacks
		/// </summary>
		public 	IEnumerator teleportAllIncomingMissions	()
		{
			// Takes every in-progress mission not owned by this player and teleports it with a
			// 5-second pause, without an explicit reload.
			var missions = new List<MissionInfo>(_missionsMap.Values);
			foreach(var mission in missions)
			{
				if(mission.accessory == MissionAccessory.OWN || !mission.isInProgress)
					continue;
				teleportMission(mission.id);
				yield return new WaitForSeconds(5);
			}
		}

		/// <summary>
		/// Создать миссию эвакуации шпионов
		/// </summary>
		/// <param name="username">Имя нашего шпиона</param>
		/// <param name="playerType">Тип игрока цели</param>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="accelerated">Ускоренная миссия</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public void MissionCreateSpiesEvacuation(string username, PlayerType playerType, long baseId, bool accelerated, Action<MissionInfo> onResponse)
		{
			// Sent with Execute rather than the UI responder, so failures are handled only by the
			// fault branch below, which may offer to kill the spies instead.
			Command.
				Execute(new MissionCreateSpiesEvacuationCommand(username, playerType,baseId, accelerated)).
				AddResponder<MissionCreateSpiesEvacuationResponse>(exception=> onMissionCreateResponse(exception, onResponse),  
						exception =>
						{
							onEvacuateSpiesFault(exception, username, playerType, baseId, accelerated);
							if(onResponse != null)
								onResponse(null);
						});
		}

		public void MissionBreakLinkWithEnemy(string username, PlayerType playerType, Action<bool> onResponse)
		{
			// Only success is handled here: diplomacy is refreshed and onResponse is passed on to
			// that refresh.
			Command.Execute(new EspionageBreakLinkWithEnemyCommand(username, playerType)).
				AddSuccessResponder((success) => BaseService<DiplomacyService>.instance.updateDiplomacy(onResponse));
		}
		
		private void onEvacuateSpiesFault(ServiceException exception, string username, PlayerType playerType, long baseId, bool accelerated)
		{
			// The exception text is compared with a server key. On a match the player is asked to
			// confirm the kill-spies variant with the same parameters.
			if (exception.ToString() == "OTHER_USER_STARBASE_DISABLED")
			{
				ConfirmationPopup.Show(confirmed => OnKillSpiesConfirmed(confirmed, username, playerType, baseId, accelerated), 
					AstroLordsLocalization.getValue("MISSIONS_KILL_SPIES_QUESTION"));
			}
			onFault(exception, null);
		}

		private void OnKillSpiesConfirmed(bool confirmed, string username, PlayerType playerType, long baseId, bool accelerated)
		{
			if (!confirmed)
				return;

			// Builds the raw request by hand. baseId is written both inside the source block and
			// at the top level.
			var commandData = new Astrolords.Datatypes.CommandData(ServerCommand.MissionCreateSpiesKillEvacuation);
			var sourceData = new Astrolords.Datatypes.CommandData();
			sourceData.SetString("playerName", username);
			sourceData.SetLong("baseId", baseId);
			sourceData.SetInt("playerType", (int)playerType);
			commandData.SetCommandData("source", sourceData);
			commandData.SetBool("accelerated", accelerated);
			commandData.SetLong("baseId", baseId);
			NetworkCommandsProcessor.SendToServer(commandData, 
				onKillSpiesResponse);
		}

		private void onKillSpiesResponse(CommandData responseData, CommandData requestData)
		{
			// Any server error is shown as an alert whose message key is the error string itself;
			// otherwise diplomacy is reloaded.
			string error = NetworkCommandsProcessor.GetError(responseData);
			if (!string.IsNullOrEmpty(error))
			{
				PopUpController.Instance.showAlertWithMessageKey(error);
				return;
			}
			BaseService<DiplomacyService>.instance.updateDiplomacy(null);
		}

		/// <summary>
		/// Создать миссию доставки киборгов на базу
		/// </summary>
		/// <param name="sourceBaseId">Идентификатор коалонии</param>
		/// <param name="destinationBaseId">Иднетификатор базы назначения</param>
		/// <param name="cyborgs">Количество киборгов</param>
		/// <param name="improved">Путь через вормхолл</param>
		/// <param name="onResponse">Действие после возврата ответа</param>
		public AsyncToken createCyborgsTranspotation(long sourceBaseId, long destinationBaseId, List<ResourceInfo> cyborgs, bool improved, Action<MissionInfo> onResponse)
		{
			// Each ResourceInfo in the caller's list is rewritten in place with its adjusted
			// quantity, so the caller sees the changed amounts afterwards.
			foreach (ResourceInfo info in cyborgs)
			{
				info.SetQuantity(SpoilingController.PreSpoil(info.quantity, info.type, sourceBaseId));
			}
			AsyncToken token =
				Command.ExecuteWithUIResponder(
					new MissionCreateCyborgsTransportationCommand(sourceBaseId, destinationBaseId, cyborgs,
						improved),
					exception => onFault(exception, onResponse));
				token.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),
					exception => onFault(exception, onResponse));
			return token;
		}
		
		/// <summary>
		/// Отправляет шпионов банишить заброшенные базы на астероидах первого кольца в секторе альянса
		/// </summary>
		/// <param name="baseId">Идентификатор базы</param>
		/// <param name="spies">Количество шпионов</param>
		/// <param name="accelerated">Является ли миссия ускоренной: true - да, false - нет</param>
		/// <param name="unionName">Имя альянса игроков которых нужно банишить</param>
		/// <param name="unionBaseId">ID базы альянса вокруг которой нужно банишить </param>
		/// <param name="onResponse">Делегат для получения ответа о создании миссии</param>
		public void createUnionCounterEspionage(long baseId, int spies, bool accelerated,
			string banishingUserName, string unionName, long unionBaseId, Action<MissionInfo> onResponse)
		{
			// The parameter documented as unionName and banishingUserName are both forwarded to
			// the server; the response is handled as a normal creation.
			Command.ExecuteWithUIResponder(
					new MissionCreateUnionCounterEspionageCommand(baseId, spies, accelerated, banishingUserName, unionName, unionBaseId),
					exception => onFault(exception, onResponse))
				.AddResponder<MissionCreateResponse>(exception => onMissionCreateResponse(exception, onResponse),
					exception => onFault(exception, onResponse));
		}

		public void JoinToBattleWithResponce(int lordId, string missionId)
		{
		}

		/// <summary>
		/// Needs only for test propuses
		/// </summary>
		public void forceUpdateMissions()
		{
			// Goes through loadMissions, so the call does nothing while another full load is still
			// pending.
			loadMissions();
		}

		/// <summary>
		/// Need to create robbery mission by clicking an alien user.
		/// This mission should only be called by shooting first button action.
		/// </summary>
		/// <param name="playerName">Alien player name</param>
		public void MissionCreateRobberyFromAlien(string playerName)
		{
			// only player name is reqired, lords will be added by server
			Command.ExecuteWithUIResponder(
					new MissionCreateRobberyFromAlienCommand(playerName))
				.AddResponder<MissionCreateResponse>(response => onMissionCreateResponse(response, null));
		}

		/// <summary>
		/// Need banish Supporting Lord from mission.
		/// </summary>
		/// <param name="missionId">Mission id.</param>
		/// <param name="lordId">Lord id for banish.</param>
		public void banishSupportingLord(string missionId, long lordId)
		{
			// No responder is attached; the cache is not changed by this call.
			Command.ExecuteWithUIResponder(
				new MissionBanishSupportingLord(missionId, lordId));
		}

		/// <summary>
		/// Рэлиз лорда из миссии.
		/// </summary>
		/// <param name="lordId">Lord id for banish.</param>
		/// <param name="userName">User name сохранный лорд.</param>
		public void RealeaseLord(long lordId, string userName)
		{
			Command.ExecuteWithUIResponder(
				new MissionReleaseLordCommand(lordId, userName));
		}

		/// <summary>
		/// Загружает информацию о миссии по идентификатору
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		private void loadMission(string missionId, MissionAccessory accessory, Action<MissionInfo> onResponse = null)
		{
			// Raises the loading flag without checking it, so a single-mission load can start
			// while a full load is pending. The success or fault handler is what clears the flag
			// again.
			_isLoadingMissions = true;
			Command.Execute(new MissionGetCommand(missionId, accessory)).
			AddResponderWithCommand<MissionGetCommand>(
				command => onMissionGet(command, onResponse),
				exception => onMissionGetFault(exception, onResponse)
			);
		}

		/// <summary>
		/// Загружает информацию обо всех миссиях, если предыдущий запрос закончен
		/// </summary>
		private void loadMissions()
		{
			// Skipped while any load is pending, which stops duplicate full requests.
			if(_isLoadingMissions)
				return;

			_isLoadingMissions = true;
			CommandData data = new CommandData(ServerCommand.MissionGetAll);
			NetworkCommandsProcessor.SendToServer(data, onMissionGetAll);
		}

		/// <summary>
		/// Добавляет миссию
		/// </summary>
		/// <returns>Уже существующий данные или только что созданные</returns>
		/// <param name="data">Данные</param>
		/// <param name="isNew">Create new model or just override some values</param>
		public MissionInfo addMission(CommandData data, bool isNew = false)
		{
			// A known id is updated in place, and OnMissionFinished runs only on the change from
			// unfinished to finished; a second finished update sees true then true and does
			// nothing. A new id is built through the type map, gets OnMissionCreated when isNew,
			// and is added to both maps as needed. Own-name fixing happens only on this creation
			// path.
			string missionId	= data.GetString("id");
			if(_missionsMap.ContainsKey(missionId))
			{
				bool isFinishedOld = _missionsMap[missionId].IsFinished;
				_missionsMap[missionId].ApplyCommandData(data);

				bool isFinishedNew = _missionsMap[missionId].IsFinished;
				if(!isFinishedOld && isFinishedNew)
					_missionsMap[missionId].OnMissionFinished();
				return _missionsMap[missionId];
			}

			MissionType missionType	= EnumUtils.parse<MissionType>(data.GetInt("type"));
			MissionInfo mission 	= (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], data);
			if(isNew)
				mission.OnMissionCreated();
				
			_missionsMap.Add(missionId, mission);

			var missionInfo = _missionsMap[missionId];
			
			handleAddIncomingAttck(missionInfo);
			
			MissionUtils.applyOwnUserName(missionInfo, _playerName);
			
			return missionInfo;
		}
		
		private string GetOldestFinishedMissions()
		{
			// Requires at least one finished mission, since element 0 is read. The only caller
			// reaches it only when the finished count exceeds the storage limit.
			var sortedFinishedMissions = BubbleSort(GetFinishedMissions());
			return sortedFinishedMissions[0].id;
		}

		private List<MissionInfo> GetFinishedMissions()
		{
			var finishedMissions = new List<MissionInfo>();
			foreach (var mission in _missionsMap)
			{
				if (mission.Value.IsFinished)
				{
					finishedMissions.Add(mission.Value);
				}
			}
			return finishedMissions;
		}

		/// <summary>
		/// Exchange sort in place, ascending by nextUpdateDate, O(n²). For [5, 3, 4]: at i=0 the 3
		/// swaps in to give [3, 5, 4]; at i=1 the 4 swaps in to give [3, 4, 5].
		/// </summary>
		private List<MissionInfo> BubbleSort(List<MissionInfo> finishedMissions)
		{
			for (int i = 0; i < finishedMissions.Count; i++)
			{
				for (int j = i+1; j < finishedMissions.Count; j++) {
					if (finishedMissions[j].nextUpdateDate < finishedMissions[i].nextUpdateDate) {
						var temp = finishedMissions[i];
						finishedMissions[i] = finishedMissions[j];
						finishedMissions[j] = temp;
					}
				}
			}
			return finishedMissions;
		}

		/// <summary>
		/// Builds a standalone mission without touching any cache. It needs the static type map, so
		/// at least one model must have been constructed since the last Destroy.
		/// </summary>
		public static MissionInfo DeserializeMission(CommandData missionData)
		{
			string missionId	= missionData.GetString("id");
			MissionType missionType	= EnumUtils.parse<MissionType>(missionData.GetInt("type"));
			return (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], missionData);
		}

		/// <summary>
		/// Добавляет пустую миссию
		/// </summary>
		/// <param name="missionId">Идентификатор миссии</param>
		private MissionInfo addMission(string missionId, MissionType missionType)
		{
			if(_missionsMap.ContainsKey(missionId))
				return _missionsMap[missionId];

			// Passes a single null as the constructor argument, so the mission starts with no
			// server data. The fields set below give it an id, the OWN accessory and the viewed
			// user's name.
			object[] args = {null};
			MissionInfo mission = (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], args);
			mission.id		= missionId;
			mission.accessory = MissionAccessory.OWN;
			mission.userName = AppGlobalVariables.getUIStrategy.getShowedUserName;
			_missionsMap.Add(missionId, mission);
			return mission;
		}

		/// <summary>
		/// Удаляет миссию из кэша
		/// </summary>
		private void removeMissionFromCache(string missionId)
		{
			// Clears the id from both maps, and each call recounts statistics, re-picks the polled
			// mission and fires a null notification. Removing N ids one by one therefore fires N
			// notifications.
			if (_incomingAttacksMap.ContainsKey(missionId))
			{
				_incomingAttacksMap.Remove(missionId);
				
			}
			if(_missionsMap.ContainsKey(missionId))
			{
				_missionsMap.Remove(missionId);
				
			}
			calculateStatisticsAndFindNextLoadMission();
			fireNotification(null);
		}
		
		private void SendSyncIfNeeded(string updatedMissionId)
		{
		}

		/// <summary>
		/// Some missions updates  By Full Load  Base Data.
		/// The rest of them updates  summaryDataChanged.
		/// </summary>
		private static bool MissionUpdatesByFullLoadBaseData(MissionInfo mission)
		{
			// Every type except exploration returns true, and completion of such a mission
			// triggers a base sync in fireCompletedMission.
			return !(mission is ExplorationMissionInfo);
		}

		private void onMissionJoinToBattle(CommandData response)
		{
		}

		private void handleAddIncomingAttck(MissionInfo mission)
		{
			
			// Only incoming robbery-class missions are mirrored. Dictionary.Add throws on a
			// repeated id, but this runs only for ids just added to _missionsMap, and the two maps
			// drop ids together.
			if (mission.accessory != MissionAccessory.INCOMING_ATTACK ||
			    !(mission is RobberyMissionInfo))
				return;
			
			_incomingAttacksMap.Add(mission.id, mission);
		}
		
		/// <summary>
		/// Fires all notification.
		/// </summary>
		/// <param name="mission">Mission.</param>
		public void fireNotification(MissionInfo mission = null)
		{
			// The general change callback and the observers always come first; typed delegates
			// follow only for a concrete mission.
			if(OnMissionsChange != null)
			{
				OnMissionsChange(mission);
				NotifyObservers();
			}
			
			if (mission == null)
				return;
				
			// An in-progress mission still moving to its target counts as outgoing, while a
			// finished mission counts as completed unless it was CANCELED.
			if(MissionResultStatus.IN_PROGRESS == mission.resultStatus && mission.isMovingToDestination)
			{
				fireOutcomingMission(mission);
			}
			if(mission.IsFinished && mission.resultStatus != MissionResultStatus.CANCELED)
			{
				fireCompletedMission(mission);
			}
		}

		/// <summary>
		/// Новая уходящая миссия
		/// </summary>
		/// <param name="mission">Развертка миссии</param>
		private void fireOutcomingMission(MissionInfo mission)
		{
			// Canceled missions raise no creation delegates, even while in progress.
			if(mission.canceled)
				return;

			handleFireNotificationAction(OnCreatePirateRaid, mission);
			handleFireNotificationAction(OnCreateEspionage, mission);
			handleFireNotificationAction(OnCreateRobbery, mission);
			handleFireNotificationAction(OnCreateEvacuation, mission);
			handleFireNotificationAction(OnCreateCounterEspionageUnion, mission);
			handleFireNotificationAction(OnCreateExploration, mission);
		}

		/// <summary>
		/// Миссия с неуходящим статусом
		/// </summary>
		private void fireCompletedMission(MissionInfo mission)
		{
			if(mission.canceled)
				return;

			handleFireNotificationAction(OnCaptureEmptyAsteroidArrived, mission);
			handleFireNotificationAction(OnPirateRaidArrived, mission);
			handleFireNotificationAction(OnEspionageArrived, mission);
			handleFireNotificationAction(OnExplorationArrived, mission);
			handleFireNotificationAction(OnCounterEspionageUnionArrived, mission);
			handleFireNotificationAction(OnRobberyArrived, mission);
			handleFireNotificationAction(OnEvacuationArrived, mission);
			// No base sync is requested while the base scene shows another player, and none for
			// exploration missions.
			bool isUserViewingAlienBase = Scene.CurrentSceneName == "base" && !(BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id);
			if (MissionUpdatesByFullLoadBaseData(mission) && !isUserViewingAlienBase)
				SyncCommand.SendOrQueue();
			
			// A successful own capture always syncs, even while another player's base is shown.
			// When the first condition also held, SendOrQueue is reached twice.
			if (mission != null && mission.type == MissionType.CAPTURE && mission.accessory == MissionAccessory.OWN 
				&& mission.resultStatus == MissionResultStatus.RESULT_SUCCESS)
			{
				SyncCommand.SendOrQueue();
			}
		}

		private void handleFireNotificationAction<T>(Action<T> action, MissionInfo value) where T : MissionInfo
		{
			// Requires exact runtime type equality, so a mission of a class derived from T is not
			// delivered, and a null delegate is skipped.
			if (action == null || value.GetType() != typeof(T))
				return;
			action((T)value);
		}

		/// <summary>
		/// Расчитывает статистику по миссиям
		/// </summary>
		private void calculateStatistics()
		{
			// Same counting as the method below, but it leaves the polled mission unchanged.
			_statistics = new MissionsStatistics();
			_statistics.all = _missionsMap.Count;
			foreach(MissionInfo mission in _missionsMap.Values)
			{
				calculateMissionStatistics(mission);
			}
		}

		public void calculateStatisticsAndFindNextLoadMission()
		{
			_statistics = new MissionsStatistics();
			_statistics.all = _missionsMap.Count;
			// The polled mission is chosen again from scratch on every call.
			_mission = null;
			foreach(MissionInfo mission in _missionsMap.Values)
			{
				calculateMissionStatistics(mission);

				// A nextUpdateDate of 0 or long.MaxValue, or a mission not in progress, is never
				// polled.
				if(mission.nextUpdateDate == 0 || !mission.isInProgress || mission.nextUpdateDate == long.MaxValue)
					continue;

				// Only a strictly later date is skipped, so ties replace the current pick. With
				// dates 100, 80 and 80, the second mission with 80 is kept.
				if(_mission != null && _mission.nextUpdateDate < mission.nextUpdateDate)
					continue;

				_mission = mission;
			}
		}

		private void calculateMissionStatistics(MissionInfo mission)
		{
			_statistics.current			+= handleStatisticsValue(mission, FilterMissionFlags.Current);
			_statistics.finished		+= handleStatisticsValue(mission, FilterMissionFlags.Finished);
			_statistics.allies			+= handleStatisticsValue(mission, FilterMissionFlags.Allies);
			_statistics.exploration		+= handleStatisticsValue(mission, FilterMissionFlags.Exploration);
			_statistics.incomingAttacks	+= handleStatisticsValue(mission, FilterMissionFlags.IncomingAttacks);
			// One combined flag argument means either bit counts. Here a capture of an empty
			// asteroid counts as one of my attacks.
			_statistics.myAttacks		+= handleStatisticsValues(mission, FilterMissionFlags.MyAttacks 
				| FilterMissionFlags.CaptureEmptyAsteroid);
			// Needs Current and at least one of the two attack bits.
			_statistics.myAttacksInprogress
				 						+= handleStatisticsValues(mission, FilterMissionFlags.Current,
				FilterMissionFlags.MyAttacks | FilterMissionFlags.CaptureEmptyAsteroid);			
			_statistics.espionage +=		handleStatisticsValue(mission, FilterMissionFlags.Espionage);
			_statistics.pirateRaid +=		handleStatisticsValue(mission, FilterMissionFlags.PirateRaid);
			_statistics.currentEspionage+=	handleStatisticsValues(mission, 
												FilterMissionFlags.Espionage,
												FilterMissionFlags.Current);
			_statistics.currentIncomingAttacks +=		handleStatisticsValues(mission,
				FilterMissionFlags.IncomingAttacks,
				FilterMissionFlags.Current);                                    
			_statistics.movements +=
				handleStatisticsValues(mission, FilterMissionFlags.CyborgTransportation
				| FilterMissionFlags.SpyEvacuation
				| FilterMissionFlags.LordTransportation);
			_statistics.helps +=
				handleStatisticsValues(mission, FilterMissionFlags.Helps
				| FilterMissionFlags.CounterEspionageOnAlly);
			
			// Assists are counted by mission type rather than by filter flags.
			if(mission.type == MissionType.ATTACK_ASSISTANCE)
				_statistics.assist++;
		}

		/// <summary>
		/// Обработчик получения ответа на создание миссии
		/// </summary>
		private void onMissionCreateResponse(MissionCreateResponse response, Action<MissionInfo> onResponse)
		{
			// The advisor hears of every departure except explorations. The new mission is then
			// fetched as OWN, and onResponse later gets the parsed mission from onMissionGet, or
			// null from onMissionGetFault.
			if (response.command.CurrCommand != ServerCommand.MissionCreateExploration)
			{
				AdvisorNotificationController.Instance.OnMissionDepartured();
			}
			loadMission(response.responseCommand.missionId, MissionAccessory.OWN, onResponse);
		}

		private void onMissionActionCommand(BaseMissionActionCommand command)
		{
			// Removal commands drop the id locally; any other action reloads the mission as OWN.
			if(command is MissionRemoveCommand)
				removeMissionFromCache(command.missionId);
			else
				loadMission(command.missionId, MissionAccessory.OWN);
		}

		private void onMissionRemoveCommand(MissionRemoveCommand command)
		{
			foreach (var missionId in command.listIds)
			{
				removeMissionFromCache(missionId);
			}
		}

        /// <summary>
        /// Обработка входящей мисии
        /// </summary>
        /// <param name="mission">Развертка поступившей мисии</param>
        private void onIncomingMission(BaseIncomingMission mission)
		{
			// Every push becomes a notification, whatever its kind.
			NotificationManager.PushNotification(new Notification(mission.Data));
			if(mission is IncomingEspionageResultInfo)
			{
				if(OnIncomingEspionageMissionResult != null)
					OnIncomingEspionageMissionResult(mission as IncomingEspionageResultInfo);
				// Espionage results only raise their delegate; no mission is reloaded.
				return;
			}
			else if(mission is IncomingRobberyResultInfo)
			{
				if(OnIncomingRobberyMissionResult != null)
					OnIncomingRobberyMissionResult(mission as IncomingRobberyResultInfo);
				// The robbery result is dropped from the cache, then still reloaded below. A
				// MISSION_NOT_FOUND fault on that reload leads onMissionGetFault to remove the id
				// again.
				removeMissionFromCache(mission.missionId);
			}

			if (mission is CreatedIncomingAttackInfo)
			{
				OnNewIncomingAtackReceived();
			}
			// Reloads with the accessory carried by the push, so incoming attacks are fetched
			// under their own accessory.
			loadMission(mission.missionId, mission.accessory);
			if (OortController.Instance != null)
			{
				OortController.Instance.OnIncomingAttackReceived();
			}
		}

		/// <summary>
		/// Обработчик получения списка всех миссий
		/// </summary>
		/// <param name="responseData">Данные с образа</param>
		private void onMissionGetAll(CommandData responseData, CommandData requestData)
		{
			// A response arriving after Destroy is ignored, and the loading flag is not cleared in
			// that case.
			if (_missionsMap == null)
				return;
				
			CurrentlyParsedPlayerName = _playerName;

			string archiveData = null;
			ArrayList missions = null;
			if (responseData != null)
			{
				if (responseData.ContainsKey("missions"))
				{
					// The missions value can be a compressed string or an already parsed
					// ArrayList. When the key is absent, a compressed "data" field is read
					// instead.
					var rawMissions = responseData.GetRawValue("missions");

					if (rawMissions is string)
					{
						// current implementation
						archiveData = responseData.GetString("missions");
					}
					else
					{
						// new implementation
						missions = rawMissions as ArrayList;
					}
				}
				else
				{
					// support an old version
					archiveData = responseData.GetString("data");
				}			

				// archived data
				if (archiveData != null)
				{
					// Compressed payloads are unzipped into command data, then the same "missions"
					// array is read from it.
					var uncompressed = AstrolordsArchivator.UnzipCompressedString(archiveData);
					if (AppGlobalVariables.LoggingNetworkEnabled)
						Debug.Log(uncompressed.ToJson());
					missions = uncompressed.GetArray("missions");
				}
			}
		
			
			// Starts with every cached id and strikes each one that arrives; whatever remains is
			// dropped from both maps. This only happens when a missions array was present, so a
			// response without one leaves the cache as it was.
			HashSet<string> recievedMissions = new HashSet<string>(_missionsMap.Keys);
			bool missions_updatesGenerals = false;
			if (missions != null)
			{
				foreach (CommandData m in missions)
				{
					MissionInfo mi = addMission(m);
					
					if (mi.isInProgress && mi.UpdatesGenerals)
					{
						missions_updatesGenerals = true;
					}
					
					// Canceled incoming and union missions are parsed and then removed at once, so
					// they never stay visible.
					if (mi.accessory == MissionAccessory.INCOMING_ATTACK && mi.canceled)
					{
						removeMissionFromCache(mi.id);
					}
					if (mi.accessory == MissionAccessory.UNION && mi.canceled)
					{
						removeMissionFromCache(mi.id);
					}
					
					if (recievedMissions.Contains(mi.id))
					{
						recievedMissions.Remove(mi.id);
					}
				}

				foreach(string id in recievedMissions)
				{
					_missionsMap.Remove(id);
					if (_incomingAttacksMap.ContainsKey(id))
					{
						_incomingAttacksMap.Remove(id);
					}
				}
				
			}
			
			// The generals refresh applies only to the current player's own hangar.
			if (!IsCurrPlayer) //it is okay, it's alien - alien has own generals data
				missions_updatesGenerals = false;
			
			_isLoadingMissions = false;
			calculateStatisticsAndFindNextLoadMission();
			// After the first load, any in-progress mission that changes generals leads to a
			// hangar sync. OnGetHangarResponse then applies lords and fires a null notification.
			// The first load always applies lords directly and sets _initialized.
			if (_initialized && missions_updatesGenerals)
			{
				SyncCommand.SendUpdateGenerals((response, request) => OnGetHangarResponse(null));
				CurrentlyParsedPlayerName = null;
				return;
			}
			ApplyLordsToMissions();
			
			_initialized = true;
			fireNotification();
			CurrentlyParsedPlayerName = null;
		}
		
		/// <summary>
		/// Обработчик получения информации по одной миссии
		/// </summary>
		/// <param name="command">Данные с образа</param>
		private void onMissionGet(MissionGetCommand command, Action<MissionInfo> onResponse = null)
		{
			CurrentlyParsedPlayerName = _playerName;
			
			// The mission id is read from the response's "data" block, the same block addMission
			// parses below.
			string missionId = command.data.GetCommandData("data").GetString("id");
			SendSyncIfNeeded(missionId);
			
			MissionInfo mission = getMissionById(missionId);
			// Generals need refreshing when the mission was unknown or still in progress before
			// this update, because its lords may have moved.
			bool loadIsGenerals = 		mission == null 
									||	mission.isInProgress;
			
			
			// Passing true makes OnMissionCreated run only when the id was not cached yet.
			mission = addMission(command.data.GetCommandData("data"), true);
			
			if (mission.accessory == MissionAccessory.INCOMING_ATTACK && mission.canceled)
			{
				removeMissionFromCache(mission.id);
			}

			// An assist also fetches the union mission it supports, under the UNION accessory.
			if(mission is AssistMissionInfo)
				loadMission((mission as AssistMissionInfo).assistMissionId, MissionAccessory.UNION);

			
			_isLoadingMissions = false;
			calculateStatisticsAndFindNextLoadMission();
			// If this is the polled mission and it is still due after the update, it is dropped
			// from the cache; otherwise update would reload it again on every tick.
			if (_mission != null && _mission == mission && AppGlobalVariables.ServerTick >= _mission.nextUpdateDate)
			{
				removeMissionFromCache(_mission.id);
				_mission = null;
			}
			// The caller's callback runs before the notifications, with the parsed mission.
			if(onResponse != null)
				onResponse(mission);
			fireNotification(mission);
			
			// The generals sync path returns early, so the storage-limit trim below is skipped for
			// that response.
			if(loadIsGenerals && mission.UpdatesGenerals)
			{
				SyncCommand.SendUpdateGenerals((responseData, requestData) => OnGetHangarResponse(mission));
				CurrentlyParsedPlayerName = null;
				return;
			}
			
			// Only one mission, the finished one with the earliest nextUpdateDate, is removed per
			// call. With a limit of 50 and 52 finished missions, one response brings the count to
			// 51.
			if (mission.IsFinished && GetFinishedMissions().Count > 
				ConfigController.Instance.getConfig<MissionConfig>().missionStorageLimit)
			{
				removeMissionFromCache(GetOldestFinishedMissions());
			}
			
			CurrentlyParsedPlayerName = null;
		}

		/// <summary>
		/// Информация по миссии возвращена с ошибкой
		/// </summary>
		private void onMissionGetFault(ServiceException exception, Action<MissionInfo> onResponse = null)
		{
			// The loading flag is cleared and the caller gets null before the fault is examined.
			_isLoadingMissions = false;
			if(onResponse != null)
				onResponse(null);
			// A missing mission on the server is removed locally using the id from the failed
			// command; other faults are only logged.
			if(exception.InnerException is CommandException && 
			   exception.InnerException.Message.Equals("MISSION_NOT_FOUND"))
			{
				removeMissionFromCache((exception.InnerException as CommandException).getCommand<MissionGetCommand>().missionId);
				return;
			}

			Debug.LogException(exception);
		}

		/// <summary>
		/// Обработчик изменения имена игрока
		/// </summary>
        private void OnProfileChangeName(string oldName, string newName, bool isOwn)
        {   
            // A rename of another player triggers a full reload, while an own rename is applied
            // locally to every cached mission.
            if (!isOwn)
            {
                loadMissions();
                return;
            }
            _playerName = newName;
            foreach (MissionInfo info in _missionsMap.Values)
			{
				MissionUtils.applyOwnUserName(info, _playerName);
			}
        }
		
		/// <summary>
		/// This function gets support and assist mission lords
		/// and applyes to needed missions.
		/// </summary>
		private void ApplyLordsToMissions()
		{
			if (_missionsMap == null)
				return;
			// Own support missions get their lord list through SetCaps, and assist missions of any
			// accessory have getLords rebuilt. GetGeneral returns null for ids it cannot find, so
			// those lists can contain null entries.
			foreach (MissionInfo missionInfo in _missionsMap.Values)
			{
				if (missionInfo as SupportMissionInfo != null)
				{
					var supportMission = missionInfo as SupportMissionInfo;
					if (supportMission.accessory != MissionAccessory.OWN)
					{
						continue;
					}
					var missionLords = new List<LordInfo>();
					foreach (int lordId in supportMission.lordIds)
					{
						missionLords.Add(GetGeneral(lordId));
					}
					supportMission.SetCaps(missionLords);
				}
				
				if (missionInfo as AssistMissionInfo != null)
				{
					var assistMission = missionInfo as AssistMissionInfo;
					if (assistMission.getLords == null)
					{
						assistMission.getLords = new List<ExtendedLordInfo>();
					}
					// The list is cleared first so repeated calls do not append duplicate lords.
					assistMission.getLords.Clear();
					foreach (int lordId in assistMission.lordIds)
					{
						assistMission.getLords.Add(GetGeneral(lordId));
					}
				}
			}
		}

		private ExtendedLordInfo GetGeneral(long lordId)
		{
			// Looks up the model's own player, not necessarily the current one, and wraps each
			// lord with that player's name and id as a USER.
			var player = PlayerModel.GetPlayer(_playerName);
			LordInfo lord = player.GetGeneralById(lordId, false);
			if (lord == null)
				return null;
			var extInfo = new ExtendedLordInfo(lord,  player.Name , player.Id, PlayerType.USER);
			return extInfo;
		}

		/// <summary>
		/// Обновляет статусы генералов  всех запущенных рейдов пользователя.
		/// </summary>
		private void OnGetHangarResponse(MissionInfo mission)
		{
			// Runs after the generals sync, so lord data is fresh before the notification goes
			// out.
			ApplyLordsToMissions();
			fireNotification(mission);
		}

		public bool MyAssistanceExists(RobberyMissionInfo robbery)
		{
			// True when any cached assist mission targets this robbery's id.
			foreach (var info in _missionsMap.Values)
			{
				var asInfo = info as AssistMissionInfo;
				if (asInfo == null)
					continue;
				if (asInfo.assistMissionId == robbery.id)
					return true;
			}
			return false;
		}
		
		public void ForceUpdateMission(MissionInfo mission)
		{
			loadMission(mission.id, mission.accessory);
		}

		public bool IsFirstPlayersSupportWaitingJoinBattleOnCertainAsteroid(SupportMissionInfo support)
		{
			var index = -1;
			// A support mission that is not joining a battle is never first.
			if (support.status != SupportStatus.JOINING_TO_BATTLE)
			{
				return false;	
			}
			// Scans for the first own joining support mission aimed at the same user and base, in
			// dictionary order, and reports whether it is the given one. With no match at all it
			// returns true.
			foreach (MissionInfo m in _missionsMap.Values)
			{
				index++;
				var s = m as SupportMissionInfo;
				if (s == null)
				{
					continue;
				}
				if (s.accessory != MissionAccessory.OWN)
				{
					continue;
				}
				if (s.status != SupportStatus.JOINING_TO_BATTLE)
				{
					continue;
				}

				if (s.destination.username != support.destination.username)
				{
					continue;
				}

				if (s.destination.destinationBase.id != support.destination.destinationBase.id)
				{
					continue;
				}
				
				return support.id == s.id;
			}
			return true;
		}

		public static void UpdateMissionIfUnknownCaptainsExist(RobberyMissionInfo mission)
		{
			// Static and tied to the current player's model, so the reload happens there. At most
			// one reload is sent per call, on the first unknown lord.
			if (mission == null || mission.getLords == null)
			{
				return;
			}

			foreach (LordInfo info in mission.getLords)
			{
				if (info.IsUnknown)
				{
					PlayerModel.CurrPlayer.Missions.ForceUpdateMission(mission);
					break;
				}
			}
		}
	}
}
