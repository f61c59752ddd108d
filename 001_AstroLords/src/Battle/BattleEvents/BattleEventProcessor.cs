/*
 * Queues battle events and runs each one once the server clock reaches its creation time, in the
 * order they were added. Events stay in the list until their time comes, and none run while
 * BattleClient is not awake. Executed events are collected during a pass and removed only after
 * it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace Battle.BattleEvents{
	
	public class BattleEventProcessor
	{
		readonly List<BattleEvent> _eventList = new List<BattleEvent>();
		readonly List<BattleEvent> _eventsToRemove = new List<BattleEvent>();
		
		public bool EventsListClear{
			get{
				return _eventList.Count == 0;
			}
		}
		
		public void Update(){
			if (_eventList.Count == 0)
			{
				return;
			}

			if (!BattleClient.Awaken)
			{
				/// So far ignore events on start
				return;
			}
			ProcessEvents();
		}

		void ProcessEvents(){
			try{
				for (int i = 0; i < _eventList.Count; i++) {
					BattleEvent evt = _eventList [i];
					
					ProcessEvent (evt);
				}
			}finally{
				// Runs even if an Execute throws; each event is marked before it executes, so a
				// throwing event is dropped rather than retried.
				DropExecutedEvents();
			}
		}
		
		public void AddEvent(BattleEvent evt) {
			if (evt == null) {
				Debug.LogError("Can't add null BattleEvent!");
				return;
			}

			// Asks the incoming event whether it equals one already queued; only overrides of
			// BattleEvent.Equals can match, so all other events are appended.
			for (int i = _eventList.Count- 1; i >= 0; --i) {
				var e  = _eventList[i];
				if (evt.Equals(e))
				{
					return;
				}			
			}
			
			_eventList.Add(evt);		
		}
		
		void ProcessEvent(BattleEvent evt) {
			if (AppGlobalVariables.ServerTick >= evt.CreationServerTime)
			{
				_eventsToRemove.Add(evt);
				
				evt.Execute();
			}
		}
		
		/**
         * doing real remove after all iterations only, else delete an event before iteration finish. And that's wrong.
         */ 
		void DropExecutedEvents() {
			foreach (BattleEvent evt in _eventsToRemove) {
				_eventList.Remove(evt);
			}
			
			_eventsToRemove.Clear();
		}
		
		public void LogDelays(){
		}
	}
}
