/*
 * Keeps the player's event list and its matching id set for one login session. The list is filled
 * from server data and from pushed notifications, and removed from by server delete commands or by
 * local calls. OnLogin must run before any events arrive, because AddEvent relies on the
 * type-to-class map, the per-type handlers and both size limits that it builds. Each change to the
 * list raises the static OnEventsChange. New events are placed at the front of the list, which is
 * then trimmed to its size limits, and are also passed to OnEventReceived, the advisor
 * notifications and a per-type handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Clans;
using AstroLords.Commands;
using AstroLords.Commands.Events;
using AstroLords.Configs;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.PlayerInfo;
using AstroLords.Player;
using AstroLords.MidServer;
using AstroLords.Notifications;
using UnityEngine;
using UnityEngine.SceneManagement;
using AstroLords.Tutorial;

namespace AstroLords.Services
{
    public class EventService : BaseService<EventService>
    {
        public static Action OnEventsChange;
        private List<BaseEventInfo> _events = new List<BaseEventInfo>();


        /// <summary>
        /// Holds the id of each event in Events so duplicates can be rejected without scanning the
        /// list; every path that removes events also removes their ids here.
        /// </summary>
        private HashSet<string> _eventIds = new HashSet<string>();
        /// <summary>
        /// Chooses which BaseEventInfo subclass is built for each event type; after OnLogin every
        /// enum value has an entry.
        /// </summary>
        private Dictionary<EventsType, Type> _eventInfoTypesMap = new Dictionary<EventsType, Type>();

        /// <summary>
        /// Both limits are buffable values, so they can change during play and are read again on
        /// each trim.
        /// </summary>
        private BuffableInt _storageSizeLimit;
        private BuffableInt _autoexplorationSizeLimit;

        private bool _isNeedLoadEvents = false;
        private bool _isEventsLoaded = false;

        /// <summary>
        /// Callbacks for newly pushed events, keyed by numeric event type; they receive the raw
        /// CommandData, not the built event object.
        /// </summary>
        private Dictionary<int, Action<CommandData>> _onNewEventReceived;

        public int EventsStorageSize
        {
            get { return this._storageSizeLimit.Value; }
        }

        public EventService()
            : base()
        {
        }

        public override void OnLogin()
        {
            base.OnLogin();

            // A fresh dictionary is built on each login, so the Add calls below never meet a key
            // that is already present.
            _onNewEventReceived = new Dictionary<int, Action<CommandData>>();
            _onNewEventReceived.Add((int)EventsType.CLAN_INVITE_RECEIVED, ClanController.OnInviteReceived);
            _onNewEventReceived.Add((int)EventsType.CLAN_INVITE_ACCEPT, ClanController.OnInviteAccepted);
            _onNewEventReceived.Add((int)EventsType.CLAN_LEAVE, ClanController.OnMemberLeft);
            _onNewEventReceived.Add((int)EventsType.CLAN_MEMBER_EXPEL, ClanController.OnMemberExpelled);
            _onNewEventReceived.Add((int)EventsType.YOU_CAPTURED_ASTEROID, BaseController2.OnPlayerCapturedAsteroid);
            _onNewEventReceived.Add((int)EventsType.YOUR_ASTEROID_CAPTURED, BaseController2.OnPlayersAsteroidCaptured);
            _onNewEventReceived.Add((int)EventsType.INCOMING_ESPIONAGE, BaseController2.OnIncomingEspionageArrived);
            _onNewEventReceived.Add((int)EventsType.UNKNOWN_INCOMING_ESPIONAGE, BaseController2.OnIncomingEspionageArrived);

            // Cleared first because Dictionary.Add throws on a key that already exists, and
            // OnLogin can run more than once.
            _eventInfoTypesMap.Clear();
            this._eventInfoTypesMap.Add(EventsType.SCIENCE_COMPLETED, typeof(ScienceEventInfo));
            this._eventInfoTypesMap.Add(EventsType.AUCTION_WIN, typeof(AuctionEventInfo));
            
            this._eventInfoTypesMap.Add(EventsType.AUCTION_OUTBID, typeof(BaseEventInfo));
            this._eventInfoTypesMap.Add(EventsType.UNION_BREAK, typeof(BaseEventInfo));
            this._eventInfoTypesMap.Add(EventsType.UNION_OFFER, typeof(BaseEventInfo));
            this._eventInfoTypesMap.Add(EventsType.START_SABOTAGE, typeof(SabotageEventInfo));
            this._eventInfoTypesMap.Add(EventsType.INCOMING_ESPIONAGE, typeof(IncomingEspionageEventInfo));
            this._eventInfoTypesMap.Add(EventsType.USER_GIFT_EVENT, typeof(GiftEventInfo));
            this._eventInfoTypesMap.Add(EventsType.MARKET_AUTO_PURCHASE, typeof(MarketEventInfo));
            this._eventInfoTypesMap.Add(EventsType.MARKET_SALE, typeof(MarketEventInfo));
            this._eventInfoTypesMap.Add(EventsType.INCOMING_ROBBERY_MISSION, typeof(IncomingRobberyEventInfo));
            this._eventInfoTypesMap.Add(EventsType.INCOMING_CAPTURE_MISSION, typeof(IncomingRobberyEventInfo));
            this._eventInfoTypesMap.Add(EventsType.UNKNOWN_INCOMING_ESPIONAGE, typeof(UnknownIncomingEspionageEventInfo));
            this._eventInfoTypesMap.Add(EventsType.SPIES_EVACUATION, typeof(SpiesEvacuationEventInfo));
            this._eventInfoTypesMap.Add(EventsType.EXPLORATION_MISSION, typeof(ExplorationMissionEventInfo));
            _eventInfoTypesMap.Add(EventsType.COUNTER_ESPIONAGE, typeof(CounterEspionageEventInfo));
            _eventInfoTypesMap.Add(EventsType.OUTCOMING_ESPIONAGE, typeof(IncomingEspionageEventInfo));
            _eventInfoTypesMap.Add(EventsType.CHANGE_SABOTAGE, typeof(SabotageEventInfo));
            _eventInfoTypesMap.Add(EventsType.TRADE_STATION, typeof(TradeStationEventInfo));

            _eventInfoTypesMap.Add(EventsType.MAIL, typeof(MailEventInfo));

            // Any enum value not mapped above falls back to ConfigurableEventInfo; the ContainsKey
            // check keeps the explicit entries.
            foreach (EventsType type in Enum.GetValues(typeof (EventsType)))
            {
                if (!this._eventInfoTypesMap.ContainsKey(type))
                {
                    this._eventInfoTypesMap.Add(type, typeof(ConfigurableEventInfo));
                }
            }

            // Both limits use the same buff key; the exploration limit adds a predicate for
            // EXPLORATION_MISSION and starts from its own config value.
            _storageSizeLimit = new BuffableInt(EventsConfig.Instance.EventsLimit, "USER/EVENT/MAX_SIZE", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
            _autoexplorationSizeLimit = new BuffableInt(EventsConfig.Instance.ExplorationEventsLimit, "USER/EVENT/MAX_SIZE", PlayerModel.CurrPlayer.Id,
                new PredicatesCollection().AddEventType(EventsType.EXPLORATION_MISSION));
        }

        public override void Dealloc()
        {
            base.Dealloc();

            _eventInfoTypesMap.Clear();
            _eventInfoTypesMap = null;

            _eventIds.Clear();
            _eventIds = null;

            Events.Clear();
            Events = null;

            _storageSizeLimit.Destroy();
            _autoexplorationSizeLimit.Destroy();
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnEventNotificationReceived;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnEventNotificationReceived;
        }

        /// <summary>
        /// Linear scan that returns the first event with a matching id, or null when there is none.
        /// </summary>
        public BaseEventInfo GetEvent(string id)
        {
            foreach (var evnt in Events)
            {
                if (evnt.id == id)
                    return evnt;
            }

            return null;
        }

        /// <summary>
        /// Returns the events whose time is at or after the given time, in list order; an empty
        /// list when none match.
        /// </summary>
        public List<BaseEventInfo> getEventsByTime(long time)
        {
            var list = new List<BaseEventInfo>();
            foreach (var eventInfo in this.Events)
            {
                if (eventInfo.time < time)
                {
                }
                else
                {
                    list.Add(eventInfo);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first event in list order whose time is at or after the given time, so the
        /// answer depends on how the list is currently ordered.
        /// </summary>
        public BaseEventInfo getLastEventByTime(long time)
        {
            for (int i = 0; i <= (this.Events.Count - 1); i++)
            {
                if (this.Events[i].time >= time)
                {
                    return this.Events[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the whole list for the smallest time that is still at or after the given time,
        /// whatever the order; for times 50, 20, 35 and a query of 30, 35 is returned.
        /// </summary>
        public BaseEventInfo GetEarliesEventAfterTime(long time)
        {
            BaseEventInfo result = null;
            for (int i = Events.Count - 1; i >= 0; i--)
            {
                if (Events[i].time >= time)
                {
                    if (result == null || result.time > Events[i].time)
                    {
                        result = Events[i];
                    }
                }
            }
            return result;
        }

        public void EventSetFake()
        {
            Command.ExecuteWithUIResponder(new EventSetFakeCommand());
        }

        /// <summary>
        /// The local list is changed only after the server answers, through onDeleteEvents.
        /// </summary>
        public void deleteEvent(string id)
        {
            Command.ExecuteWithUIResponder(new EventDeleteCommand(new List<string>() { id })).
                AddResponderWithCommand<EventDeleteCommand>(onDeleteEvents);
        }

        /// <summary>
        /// Static entry point that goes through the singleton instance; onResponse gets the success
        /// flag read from the server reply, and a null callback is allowed.
        /// </summary>
        public static void DeleteEvents(List<string> ids, Action<bool> onResponse)
        {
            Command.ExecuteWithUIResponder(new EventDeleteCommand(ids)).
                AddResponderWithCommand<EventDeleteCommand>(instance.onDeleteEvents).
                AddResponder(new BareCommandDataResponder((responseData, requestData) =>
                {
                    if (onResponse != null)
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                }, null));
        }

        /// <summary>
        /// Ids that are not known locally are skipped. Every list entry with a matching id is
        /// removed, and OnEventsChange fires even when nothing was removed.
        /// </summary>
        void onDeleteEvents(EventDeleteCommand command)
        {
            foreach (var id in command.ids)
            {
                if (!_eventIds.Contains(id))
                    continue;

                _eventIds.Remove(id);
                for (int i = Events.Count - 1; i >= 0; i--)
                {
                    if (Events[i].id != id)
                        continue;

                    Events.RemoveAt(i);
                }
            }

            if (OnEventsChange != null)
                OnEventsChange();
        }

        /// <summary>
        /// Removes the event only on the client, without a server command.
        /// </summary>
        void RemoveEventFromClient(string id)
        {
            for (int i = Events.Count - 1; i >= 0; i--)
            {
                if (Events[i].id == id)
                {
                    Events.RemoveAt(i);
                }
            }

            _eventIds.Remove(id);

            if (OnEventsChange != null)
                OnEventsChange();
        }

        public void RemoveEventsOverLimit()
        {
            var result = RemoveEventsOverLimitPrivate();

            if (OnEventsChange != null && result)
                OnEventsChange();
        }
        
        /// <summary>
        /// First trims exploration events, keeping the first ones in list order up to their own
        /// limit, then cuts the whole list down to the storage limit by removing from the end. The
        /// return value is set only by the second loop.
        /// </summary>
        private bool RemoveEventsOverLimitPrivate()
        {
            // Сначала удаляем события авторазведки сверх лимита
            var explorationEventsKilled = 0;
            for (int i = 0; i < Events.Count; i++)
            {
                // After a removal the counter and the index step back, so the counter again equals
                // the limit and the element that moved into slot i is checked next. With a limit
                // of 2 and exploration events at 0, 3, 5 and 7, the events at 0 and 3 stay and the
                // other two are removed.
                if ((EventsType) Events[i].typeNumber == EventsType.EXPLORATION_MISSION)
                {
                    explorationEventsKilled++;
                    if (explorationEventsKilled > _autoexplorationSizeLimit.Value)
                    {
                        _eventIds.Remove(Events[i].id);
                        Events.RemoveAt(i);
                        explorationEventsKilled--;
                        i--;
                    }
                }
            }

            // Теперь полный список
            var res = false;
            // Removes the indices from limit upward, starting at the end; with 12 events and a
            // limit of 10, i runs 1 then 0, removing index 11 and then index 10.
            for (int i = Events.Count - _storageSizeLimit.Value -1; i >= 0; i--)
            {
                var evIndex = _storageSizeLimit.Value + i;
                _eventIds.Remove(Events[evIndex].id);
                Events.RemoveAt(evIndex);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Initial load: events are appended without trimming or new-event handlers, and the list
        /// is then replaced by a copy sorted on time. OnEventsChange fires once per added event and
        /// once more here.
        /// </summary>
        public void InitEvents(CommandData data)
        {
            AddEvents(data.GetArray("events"), false);

            Events = ListUtils.sortBy(Events, (x) => x.time);

            _isEventsLoaded = false;

            if (OnEventsChange != null)
                OnEventsChange();
        }

        void AddEvents(ArrayList eventsData, bool newEvent = false)
        {
            foreach (CommandData eventData in eventsData)
            {
                AddEvent(eventData, newEvent);
            }
        }

        /// <summary>
        /// A notification carries either a batch under "events" or a single event under "data".
        /// </summary>
        private void OnEventNotificationReceived(Domain.Notification notification)
        {
            if (notification.Data.ContainsKey("events"))
            {
                AddEvents(notification.Data.GetArray("events"), true);
            }
            else
            {
                AddEvent(notification.Data.GetCommandData("data"), true);
            }
        }

        /// <summary>
        /// Events without an "id" and ids already held are ignored. A null result from the factory
        /// adds nothing.
        /// </summary>
        private void AddEvent(CommandData eventData, bool newEvent = false)
        {
            if (!eventData.ContainsKey("id"))
                return;

            var eventId = eventData.GetString("id");

            if (_eventIds.Contains(eventId))
                return;

            var eventInfo = CreateEventByCommandData(eventData);

            if (eventInfo == null)
                return;

            // New events go to the front, so trimming, which keeps the front, leaves the new event
            // in place while its limit is at least one.
            if (newEvent)
            {
                Events.Insert(0, eventInfo);
            }
            else
            {
                Events.Add(eventInfo);
            }

            _eventIds.Add(eventId);

            if (newEvent)
                RemoveEventsOverLimitPrivate();

            if (OnEventsChange != null)
                OnEventsChange();

            // Union offer and union break events cause the diplomacy state to be refreshed.
            if (eventInfo.typeNumber == (int)EventsType.UNION_OFFER || eventInfo.typeNumber == (int)EventsType.UNION_BREAK)
            {
                BaseService<DiplomacyService>.instance.updateDiplomacy(null);
            }

            // Applies to loaded and pushed events alike; only events later than the notification
            // bar start time reach the advisor.
            if (eventInfo.time > AppGlobalVariables.startNotificationBarTime)
                AdvisorNotificationController.Instance.OnEventReceived(eventInfo);
          
            if (newEvent && OnEventReceived != null)
                OnEventReceived(eventInfo);

            // Type-specific callbacks run only for pushed events, after the list has been updated
            // and trimmed.
            if (newEvent && _onNewEventReceived.ContainsKey(eventInfo.typeNumber))
                _onNewEventReceived[eventInfo.typeNumber](eventData);
            
        }
         
        public BaseEventInfo CreateEventByCommandData(CommandData eventData)
        {
            EventsType eventType;
            int eventTypeNumber = eventData.GetInt("type");

            eventType = (EventsType)eventTypeNumber;

            // Numbers outside the enum have no map entry and become ConfigurableEventInfo.
            if (!_eventInfoTypesMap.ContainsKey(eventType))
                return new ConfigurableEventInfo(eventData);

           // Built by reflection with eventData as the single constructor argument, so each mapped
           // class needs a constructor that takes CommandData.
           return (BaseEventInfo)ClassUtils.createInstance(_eventInfoTypesMap[eventType], new object[]{eventData});
        }

        /// <summary>
        /// Time of the last element in the list, or 0 when the list is empty.
        /// </summary>
        long getLastEventTime
        {
            get { return Events.Count > 0 ? Events[Events.Count - 1].time : 0; }
        }

        /// <summary>
        /// The setter lets InitEvents swap in the sorted list; _eventIds is not rebuilt by it.
        /// </summary>
        public List<BaseEventInfo> Events
        {
            get { return _events; }
            set { _events = value; }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Raised only for pushed events, after they have been stored.
        /// </summary>
        public static Action<BaseEventInfo> OnEventReceived;
    }
}
