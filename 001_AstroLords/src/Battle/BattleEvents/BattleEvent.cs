/*
 * Turns server command payloads into typed battle events, and along the way keeps the client's
 * server-clock sync and an event-rate counter up to date. Create reads the numeric "type" and
 * looks up the concrete class in the static map. It then builds one event, or one event per
 * element of "eventsArray" when that key is present, all stamped with the outer "time". Each class
 * is instantiated by reflection, so each needs a public constructor taking (CommandData, long).
 * InitBattleEventSpeedCounting must run before the first Create, because Create appends a
 * timestamp to the list that call allocates.
 */
using System;
using Astrolords.Datatypes;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace Battle.BattleEvents{
	
	public abstract class BattleEvent{
		
		/// <summary>
		/// Seconds of real time between periodic syncs, compared against Time.realtimeSinceStartup:
		/// after a sync at 5.0, the next timed sync is due once the clock passes 15.0.
		/// </summary>
		const float _syncingServerDelay = 10.0f;


		public abstract void Execute();
		
		/// <summary>
		/// Server battle time the event belongs to; BattleEventProcessor keeps the event queued
		/// until ServerTick reaches this value.
		/// </summary>
		public readonly long CreationServerTime;
		
		protected BattleEvent(CommandData data, long battleServerTime){
			CreationServerTime = battleServerTime;
		}


		/// <summary>
		/// Maps each wire type id to the class that CreateSingleEvent instantiates. MEGA_NUKE and
		/// CENTER_NUKE share one class, which reads the actual shell type from its payload.
		/// </summary>
		private static readonly Dictionary<BattleEventType, Type> _typeMap = new Dictionary<BattleEventType, Type>();
		
		static BattleEvent(){
			_typeMap[BattleEventType.SHIP_SHOOT] = typeof (EventShipShoot);
			_typeMap[BattleEventType.SHELL_CREATE] = typeof (EventShellCreate);
			_typeMap[BattleEventType.SHELL_DESTROY] = typeof (EventShellDestroy);
			_typeMap[BattleEventType.ASTEROID_CREATE] = typeof (EventAsteroidCreate);
			_typeMap[BattleEventType.ASTEROID_DESTROY] = typeof (EventAsteroidExplode);
			_typeMap[BattleEventType.SHIP_MOVE] = typeof (EventShipMove);
			_typeMap[BattleEventType.SHIPS_HIT] = typeof (EventShipDamage);
			_typeMap[BattleEventType.SHIELDS_RELOAD] = typeof (EventShieldReload);
			_typeMap[BattleEventType.GAME_OVER] = typeof (EventGameOver);
			_typeMap[BattleEventType.SHELL_UPDATE] = typeof (EventShellUpdate);


			_typeMap[BattleEventType.MEGA_NUKE] = typeof (EventMegaOrCenterNuke);
			_typeMap[BattleEventType.CENTER_NUKE] = typeof(EventMegaOrCenterNuke);
			_typeMap[BattleEventType.ADD_EFFECT] = typeof (EventAddEffect);
			_typeMap[BattleEventType.RESPAWN] = typeof (EventRespawn);
			_typeMap[BattleEventType.ASK_FOR_RESPAWN] = typeof (EventAskForRespawn);
			_typeMap[BattleEventType.RANDOM_LOOT] = typeof (EventTakeSurprize);
			_typeMap[BattleEventType.CONTRUCTION_DEPLOYED] = typeof (EventConstructionDeployed);
			_typeMap[BattleEventType.STAR_BASE_INIT] = typeof (EventStarbasePortalDeployed);
			_typeMap[BattleEventType.CONTRUCTION_DESTROYED] = typeof (EventConstructionDestroyed);
			_typeMap[BattleEventType.HEAL] = typeof (EventHeal);
			_typeMap[BattleEventType.SHELLS_COLLIDE] = typeof (EventShellsCollizion);
			_typeMap[BattleEventType.SHIP_JOIN] = typeof (EventShipJoin);
			_typeMap[BattleEventType.TELEPORT_OPEN] = typeof (EventTeleportOpen);
			_typeMap[BattleEventType.SHIP_TELEPORTED] = typeof (EventShipTeleported);
			_typeMap[BattleEventType.START_UNLIMITED_HEALTH] = typeof(EventStartUnlimitedHealth);
			_typeMap[BattleEventType.START_UNLIMITED_ENERGY] = typeof(EventStartUnlimitedEnergy);
			_typeMap[BattleEventType.DRAW_DEBUG_GEOMERTY] = typeof (EventDrawDebugGeometry);
			_typeMap[BattleEventType.DISPELL]  = typeof(EventDispel);
			_typeMap[BattleEventType.AUTOPILOT_ENABLED]  = typeof(EventAutopilotEnabled);
			_typeMap[BattleEventType.REMOVE_EFFECT_FROM_SHIP] = typeof(EventRemoveEffect);
		}

		/// <summary>
		/// When the type id has no mapping, this logs and returns null. The count is recorded
		/// before the lookup, so unknown types still add to CountPerInterval, while clock syncing
		/// runs only for mapped types.
		/// </summary>
		public static List<BattleEvent> Create(CommandData inData){
			CountBattleEventCreation();
			var events = new List<BattleEvent>();

			Type concreateType;
			var typeId = (BattleEventType)inData.GetInt("type");
			bool isEventPool = inData.ContainsKey("eventsArray");
			if (_typeMap.TryGetValue(typeId, out concreateType)){
				var time = inData.GetLong("time");

				UpdateServerTimeOnceInDelayTime(time);

				// A pooled payload carries many events of one type sharing one timestamp; each
				// array element is its own CommandData handed to the constructor.
				if (isEventPool){
					return CreateEventPool(time, concreateType, inData);
				}else{
					events.Add(CreateSingleEvent(time, concreateType, inData));
					return events;
				}
			}
			Debug.LogError(String.Format("Cannot create Battle event for type: " + typeId));
			return null;
		}



		static float _realTimeSinceSyncingServer = 0;
		/// <summary>
		/// Passes every received server time to AppGlobalVariables. It then runs the
		/// median-smoothed sync when either the delay has elapsed or the absolute sync delta
		/// exceeds 1. Replays skip all of it.
		/// </summary>
		static void UpdateServerTimeOnceInDelayTime(long serverBattleTime){

			if(BattleRepeatController.ReplayIsPlaying)
				return;

			AppGlobalVariables.OnServerBattleTimeReceived(serverBattleTime);

			//synchronize time only if need:
			bool diffDeltaIsBig   = Mathf.Abs(AppGlobalVariables.GetSyncDelta(serverBattleTime))  > 1f;
			bool timeToUpdate = _realTimeSinceSyncingServer + _syncingServerDelay < Time.realtimeSinceStartup;

			if(timeToUpdate || diffDeltaIsBig){
				string logReason = string.Empty;

				if(timeToUpdate){
					logReason = "Time to sync (time elapsed)";
				}
				// When both conditions hold, this overwrites the elapsed-time reason, so the drift
				// reason is the one logged.
				if(diffDeltaIsBig){
					logReason = "Time to sync (asyncis big)";
				}

				AppGlobalVariables.AppendServerDeltaLog(logReason);

				// Reset on either trigger, so a drift-driven sync also postpones the next timed
				// one by the full delay.
				_realTimeSinceSyncingServer = Time.realtimeSinceStartup;
				AppGlobalVariables.SyncWithServerTimeMedianSmooth();
			}
		}




		//to use only once, in events compact form. 
		public static List<BattleEvent> CreateEventPool(long serverBattleTime, Type inEventType, CommandData inData){
			var events = new List<BattleEvent>();
			
			foreach (CommandData evtData in inData.GetArray("eventsArray"))
			{				
				events.Add(CreateSingleEvent(serverBattleTime, inEventType, evtData));
			}
			
			return events;
		}
		
		public static BattleEvent CreateSingleEvent(long inTime, Type inEventType, CommandData inData){
			// The argument order (data, time) must match the constructor signature; a missing
			// constructor or one that throws surfaces from Activator as an exception, not as a
			// null.
			return (BattleEvent)Activator.CreateInstance(inEventType, inData, inTime);
		}


		/// <summary>
		/// AddEvent calls this to reject duplicates; this default never matches, so only events
		/// from subclasses that override it can be deduplicated.
		/// </summary>
		public virtual bool Equals(BattleEvent inEvent){return false;}


		public virtual void ImmediateExecute(){}



		//////////////////////////
		///Count battle events///
		////////////////////////
		
		public const float CountingInterval = 2;
		static List<long> _eventTimestamps;
		public static void InitBattleEventSpeedCounting(){
			_eventTimestamps = new List<long>();
		}
		
		static void CountBattleEventCreation(){
			_eventTimestamps.Add(AppGlobalVariables.ClientTick);
		}
		
		/// <summary>
		/// Counts Create calls within the last CountingInterval seconds of ClientTick, treated as
		/// milliseconds: at tick 10000 the cutoff is 8000, so stamps below 8000 are trimmed from
		/// the front and the rest are counted. Trimming from the front relies on stamps being
		/// appended in rising order. Returns 0 before InitBattleEventSpeedCounting.
		/// </summary>
		public static int CountPerInterval {
			get{
				while(_eventTimestamps != null && _eventTimestamps.Count > 0){
					float onlyForLastMilliSeconds = AppGlobalVariables.ClientTick - CountingInterval * 1000;
					if(_eventTimestamps[0] < onlyForLastMilliSeconds){
						_eventTimestamps.RemoveAt(0);
					}else{
						break;
					}
				}
				
				if(_eventTimestamps != null){
					return _eventTimestamps.Count;
				}
				
				return 0;
			}
		}
    }
}
