/*
 * Drives the events screen. Each event from EventService is turned into a display item by a
 * type-to-class table, then grouped per advisor in an EventsModel. The view's advisor toggles
 * filter these groups into EventItems, and that assignment notifies the model's observers. Init
 * creates the model and subscribes to filter and event-service changes; OnEnable rebuilds the list
 * and tab counts; OnDisable unsubscribes and releases the model. OnEventsTabPressed trims stored
 * events to the limit and writes per-advisor counts and a total/limit label.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Services;
using AstroLords.Domain.Events;
using AstroLords.Quests;
using AstroLords.Configs;

namespace AstroLords.UI.Events
{
	public class EventsController : BaseSceneController
	{
		[SerializeField]
		private EventsModel _model;
		[SerializeField]
		private EventsMainObserverBuilder _eventBuilder;
		private EventsQuestsView _eventsQuestsView;
		
		/// <summary>
		/// Built on the first call and reused; several event types share one class, such as both
		/// union events mapping to DiplomacyEventItemData.
		/// </summary>
		private static Dictionary<EventsType, System.Type> _eventItemDataTypesMap = null;
		public static BaseEventItemData getEventItemDataByItem(BaseEventInfo eventInfo)
		{
			if (_eventItemDataTypesMap == null)
			{
				_eventItemDataTypesMap = new Dictionary<EventsType, System.Type>();
				_eventItemDataTypesMap.Add(EventsType.SCIENCE_COMPLETED, typeof(ScienceEventItemData));
				_eventItemDataTypesMap.Add(EventsType.AUCTION_WIN, typeof(AuctionEventItemData));
				_eventItemDataTypesMap.Add(EventsType.AUCTION_OUTBID, typeof(UserEventItemData));
				_eventItemDataTypesMap.Add(EventsType.UNION_BREAK, typeof(DiplomacyEventItemData));
				_eventItemDataTypesMap.Add(EventsType.UNION_OFFER, typeof(DiplomacyEventItemData));
				_eventItemDataTypesMap.Add(EventsType.START_SABOTAGE, typeof(StartSabotageEventItemData));
				_eventItemDataTypesMap.Add(EventsType.INCOMING_ESPIONAGE, typeof(IncomingEspionageEvetItemData));
				_eventItemDataTypesMap.Add(EventsType.USER_GIFT_EVENT, typeof(UserGiftEventItemData));
				_eventItemDataTypesMap.Add(EventsType.MARKET_AUTO_PURCHASE, typeof(MarketEvetItemData));
				_eventItemDataTypesMap.Add(EventsType.MARKET_SALE, typeof(MarketEvetItemData));
				_eventItemDataTypesMap.Add(EventsType.INCOMING_ROBBERY_MISSION, typeof(IncomingRobberyEventItemData));
				_eventItemDataTypesMap.Add(EventsType.INCOMING_CAPTURE_MISSION, typeof(IncomingRobberyEventItemData));
				_eventItemDataTypesMap.Add(EventsType.SPIES_EVACUATION, typeof(SpiesEvacuationEventItemData));
				_eventItemDataTypesMap.Add(EventsType.UNKNOWN_INCOMING_ESPIONAGE, typeof(UnknownIncomingEspionageEventItemData));
				_eventItemDataTypesMap.Add(EventsType.EXPLORATION_MISSION, typeof(ExplorationMissionEventItemData));
				_eventItemDataTypesMap.Add(EventsType.COUNTER_ESPIONAGE, typeof(CounterEspionageEventItemData));
				_eventItemDataTypesMap.Add(EventsType.OUTCOMING_ESPIONAGE, typeof(OutcomingEspionageEvetItemData));
				_eventItemDataTypesMap.Add(EventsType.CHANGE_SABOTAGE, typeof(ChangeSabotageEventItemData));
				_eventItemDataTypesMap.Add(EventsType.TRADE_STATION, typeof(TradeStationEventItemData));
				_eventItemDataTypesMap.Add(EventsType.MAIL, typeof(MailEventItemData));
				
			}
			// A mapped class is created through ClassUtils.createInstance with the event info as
			// its single argument; each mapped class shown here has a constructor taking that
			// event's info type. Unmapped types fall back to ConfigurableEventItemData.
			if (_eventItemDataTypesMap.ContainsKey(eventInfo.type))
				return (BaseEventItemData) ClassUtils.createInstance(_eventItemDataTypesMap[eventInfo.type], new object[]{eventInfo});
			
			return new ConfigurableEventItemData(eventInfo);
		}

		public static EventsController Instance
		{
			get; private set;
		}
		
		public override void OnEnable()
		{
			// Instance is published before base.OnEnable runs.
			Instance = this;
			base.OnEnable();
			OnEventsChange();
			InitEventsTab();
		}

		protected override void Init()
		{
			base.Init();

			_eventsQuestsView = EventsQuestsView.Instance;
			_model = new EventsModel();
			// In the mobile layout, only the advisor already selected in the view is active at
			// start.
			if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI)
			{
				SetCheckedSingleFilter(_eventsQuestsView.SelectedAdvisor);
			}
			_eventBuilder.InitWithModel(_model);
			RegisterEventHandlers();
			OnEventsChange();
		}

		public override void OnDisable()
		{
			Instance = null;
			base.OnDisable();
			UnregisterEventHandlers();
			// The model is discarded here; Init is where a fresh one is created.
			_model.Dealloc();
			_model = null;
		}

		private void RegisterEventHandlers()
		{
			EventsQuestsView.OnAdvisorFilterChanged += OnFilterChanged;
			EventService.OnEventsChange += OnEventsChange;
		}
		
		private void UnregisterEventHandlers()
		{
			EventsQuestsView.OnAdvisorFilterChanged -= OnFilterChanged;
			EventService.OnEventsChange -= OnEventsChange;
		}

		private void OnFilterChanged(Advisors advisor)
		{
			// Example: enabling ALL fills currentAdvisors with every enum value and disabling ALL
			// empties it; another advisor is added once when enabled and removed alone when
			// disabled.
			if (_eventsQuestsView.GetAdvisorEnabled(advisor))
			{
				if (advisor == Advisors.ALL)
				{
					_model.currentAdvisors.Clear ();
					_model.currentAdvisors.AddRange(EnumUtils.getValues<Advisors>());
				}
				else if (!_model.currentAdvisors.Contains(advisor))
				{
					_model.currentAdvisors.Add(advisor);
				}
			}
			else
			{
				_model.currentAdvisors.Remove(advisor);
				if (advisor == Advisors.ALL)
					_model.currentAdvisors.Clear ();
			}
			// GetFilteredList reads the view's checked state, not currentAdvisors, so the list
			// rebuilt above does not decide which items appear.
			_model.EventItems = GetFilteredList();
		}

		private void SetCheckedSingleFilter(Advisors advisor)
		{
			_model.currentAdvisors.Clear();
			_model.currentAdvisors.Add(advisor);
			_model.EventItems = GetFilteredList();
		}

		private void OnEventsChange()
		{			
			// Rebuilt from scratch each time: the advisor map is emptied, then refilled from the
			// list that getEventsByTime(0) returns.
			_model.clearEvents();
			List<BaseEventInfo> events = EventService.instance.getEventsByTime(0);
			foreach(BaseEventInfo eventInfo in events)
			{
				BaseEventItemData eventItemData = getEventItemDataByItem(eventInfo);
				// An item with no localization info is logged and left out of every advisor group
				// and count.
				if (eventItemData.localizationInfo == null)
				{
					Debug.LogWarning("Need parse event with type " + eventInfo.type);
					continue;
				}
				_model.GetEventsByType(eventItemData.localizationInfo.Advisor).Add(eventItemData);
			}
			_model.EventItems = GetFilteredList();
            
            // Counts are refreshed after every event change, not only on a tab press.
            OnEventsTabPressed();
		}

        private void InitEventsTab()
        {
            _eventBuilder.InitWithModel(_model);
            OnEventsChange();
            OnEventsTabPressed();
        }
        
        private void OnEventsTabPressed()
        {
	        EventService.instance.RemoveEventsOverLimit();
	        int total = 0;
            // One slot per advisor in enum order. The ALL slot is then overwritten with the sum of
            // all groups, ALL's own group included, so Advisors must contain ALL or counts[-1]
            // throws. Example: groups of 3, 2 and 0 give 5 in the ALL slot.
            int[] counts = new int[EnumUtils.getValues<Advisors>().Length];
            int noneIndex = -1;
            int countIndex = 0;
            foreach (Advisors advisor in EnumUtils.getValues<Advisors>())
            {
	            int countByAdvisor = _model.GetEventsByType(advisor).Count;
	            total += countByAdvisor;
	            if (advisor == Advisors.ALL)
	            {
		            noneIndex = countIndex;
	            }
	            counts[countIndex] = countByAdvisor;
                countIndex++;
            }
            counts[noneIndex] = total;
            
            if (EventsQuestsView.Instance.EventsTabActive)
            {
                _eventsQuestsView.SetCountsForAdvisors(counts);
            }

	        int eventsStorageSize = EventService.instance.EventsStorageSize;
            string redTotalString = string.Empty;
            // Storage size is read after the trim above, and any excess over the limit is appended
            // inside a color tag. Example: limit 100, storage 104 and grouped total 90 give
            // "90/100+" followed by 4 in color.
            if (eventsStorageSize > EventsConfig.Instance.EventsLimit)
            {
	            redTotalString = string.Format ("+[FF00FF]{0}[-]", eventsStorageSize - EventsConfig.Instance.EventsLimit);
            }
            if (_eventsQuestsView.TotalEventsCountLabel != null)
            {
	            _eventsQuestsView.TotalEventsCountLabel.text = string.Format ("{0}/{1}{2}", total, EventsConfig.Instance.EventsLimit, redTotalString);
            }
        }

		private List<BaseEventItemData> GetFilteredList()
		{
			List<BaseEventItemData> retList = new List<BaseEventItemData>();
			// Walks the advisors in enum order, so the result is ordered by advisor group rather
			// than by event.
			foreach (Advisors advisor in System.Enum.GetValues(typeof(Advisors)))
		    {
				if (EventsQuestsView.Instance.AdvisorIsChecked (advisor))
				{
		  	  		retList.AddRange (_model.GetEventsByType (advisor));
				}
		    }
			return retList;
		}
	}
}
