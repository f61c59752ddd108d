/*
 * Keeps the player's research state in a ScienceStorageInfo and keeps it in step with the server.
 * Storage is replaced as a whole from server data, when the server is ready or on a reload. It is
 * patched in place by science notifications and by command responses, and each change ends in
 * fireScienceStorageUpdated. Queue edits copy the queued names, change the copy and send the whole
 * list through SendSetQueue; the stored queue changes only when the response arrives. OnLogin must
 * run before any observer call or storage update, because it creates the shared observable. A
 * failed queue or activation command wipes local science data and reloads it from the server.
 */
using System;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Buffs;
using AstroLords.Commands;
using AstroLords.Commands.Science;
using AstroLords.Observers;
using static BaseLogic.ProductConfig;
using System.Collections.Generic;
using AstroLords.Notifications;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Net;
using static NetworkCommands;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Extensions;

namespace AstroLords.Services
{
    public class ScienceService : BaseService<ScienceService>, IScienceSoundSource
    {
        /// <summary>
        /// Raised after every change to Storage. The observer and guild notifications follow it
        /// whether or not this has subscribers.
        /// </summary>
        public static event Action OnScienceStorageUpdated;

        /// <summary>
        /// Created in OnLogin. AddObserver, RemoveObserver and fireScienceStorageUpdated all use
        /// it, so they depend on OnLogin having run first.
        /// </summary>
        private static Observable _scienceObservable;

        /// <summary>
        /// Null until the first load. Each full load in onGetScienceStorage replaces it with a new
        /// instance instead of updating the old one.
        /// </summary>
        private ScienceStorageInfo _storage;
        public ScienceStorageInfo Storage { get { return _storage; } }

        /// <summary>
        /// Starts true before any load. It becomes false once storage shows the science that
        /// OortCloudConfig requires for asteroid movement as studied. PlayerIsInOortCloud returns
        /// its inverse.
        /// </summary>
        private bool _isOwnNube = true;

        public ScienceService()
        {
        }

        /// <summary>
        /// Both private events are reachable only through the explicit IScienceSoundSource
        /// implementations below.
        /// </summary>
        private event Action OnStartScience;
        event Action IScienceSoundSource.OnScienceStarted
        {
            add { OnStartScience += value; }
            remove { OnStartScience -= value; }
        }

        private event Action OnScienceFinished;
        event Action IScienceSoundSource.OnScienceFinished
        {
            add { OnScienceFinished += value; }
            remove { OnScienceFinished -= value; }
        }

        /// <summary>
        /// False both before storage is loaded and when no science is being studied.
        /// </summary>
        public bool hasActiveResearch { get { return _storage != null && null != _storage.studiedScience; } }

        public bool isOwnNube { get { return _isOwnNube; } }

        public bool PlayerIsInOortCloud { get { return !_isOwnNube; } }

        public static void AddObserver(IObserver observer)
        {
            _scienceObservable.AddObserver(observer);
        }

        public static void RemoveObserver(IObserver observer)
        {
            _scienceObservable.RemoveObserver(observer);
        }

        public override void OnLogin()
        {
            base.OnLogin();
            _scienceObservable = new Observable();
        }

        public void OnServerReady( CommandData data )
        {
            onGetScienceStorage( data.GetCommandData( "sciences" ) );
            BuffsController.AddAllScienceBuffs( PlayerModel.CurrPlayer.Id );
        }

        public float allSciencesPointValue { get { return PlayerModel.CurrPlayer.ResearchPoinsGeneration; } }

        public float ResearchPoinsGeneration { get { return PlayerModel.CurrPlayer.ResearchPoinsGeneration; } }

        /// <summary>
        /// Generation is per hour, so 7200 points per hour gives 2 points per second.
        /// </summary>
        public double SciencePointsPerSecond
        {
            get
            {
                return instance.allSciencesPointValue / (60.0 * 60.0);
            }
        }

        /// <summary>
        /// Sets startTime so that the science, at the current speed, ends at serverTick plus the
        /// remaining duration. For example, skillPoints 1000 with 400 spent and generation 3600 per
        /// hour gives 1 point per second. That is 600 s, or 600000 ms, so the end is serverTick +
        /// 600000. startTime is that end minus TicksToLearnScienceAtCurrSpeed.
        /// </summary>
        public void calculateStartTimeForScience(ScienceInfo science)
        {
            if (science == null)
                return;

            //ResearchPoints/hours = ResearchPoints/sec * (60*60)
            double sciencePointsPerSec = allSciencesPointValue / (60.0 * 60.0);
            double skillpointsToLearn = science.currentLevelConfig.skillPoints - science.spentResearchPoints;
            double sec = skillpointsToLearn / sciencePointsPerSec;

            // With zero generation, a positive remainder divides to infinity and a zero remainder
            // to NaN. Both become 0 seconds, so the end tick is the current server tick instead of
            // an overflowing cast.
            if( Double.IsNaN( sec ) || Double.IsInfinity( sec ) )
            {
                sec = 0;
            }

            long learnDurationMs = ( long )TimeSpan.FromSeconds( sec ).TotalMilliseconds;
            long ticksToEnd = AppUtils.serverTick + learnDurationMs;
            science.startTime = ticksToEnd - science.TicksToLearnScienceAtCurrSpeed;
        }

        /// <summary>
        /// Swaps the entry with the one before it. An index below 1 covers both the first entry and
        /// -1 (not found); it is refused with false and no request is sent.
        /// </summary>
        public void SendMoveForwardInQueue(int indInQueue, Action<bool> onResponse)
        {
            List<string> queue = GetQueue();

            if (indInQueue < 1)
            {
                if( null != onResponse )
                {
                    onResponse( false );
                }
                return;
            }

            string tmpItem = queue[indInQueue];
            queue[indInQueue] = queue[indInQueue - 1];
            queue[indInQueue - 1] = tmpItem;

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Swaps the entry with the one after it. -1 and the last index are refused with false, and
        /// no request is sent.
        /// </summary>
        public void SendMoveBackwardInQueue(int indInQueue, Action<bool> onResponse)
        {
            List<string> queue = GetQueue();

            if (indInQueue == -1 || indInQueue == (queue.Count - 1))
            {
                if (null != onResponse)
                {
                    onResponse(false);
                }
                return;
            }

            string tmpItem = queue[indInQueue];
            queue[indInQueue] = queue[indInQueue + 1];
            queue[indInQueue + 1] = tmpItem;

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Removes one occurrence by position. A science queued for several levels keeps its other
        /// entries.
        /// </summary>
        public void SendRemoveFromQueue(int indInQueue, Action<bool> onResponse)
        {
            List<string> queue = GetQueue();

            if (indInQueue == -1)
            {
                if (null != onResponse)
                {
                    onResponse(false);
                }
                return;
            }

            queue.RemoveAt(indInQueue);

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Counts how far the science would have advanced after the current study and every queued
        /// copy of it. It then refuses to add if the queue is full or that level reaches maxLevel.
        /// A refusal calls back false without a request.
        /// </summary>
        public void SendAddToQueue(string name, Action<bool> onResponse)
        {
            List<string> queue = GetQueue();

            ScienceInfo science = GetScience(name);

            int expectedScienceLevel = science.level;

            if (_storage.studiedScience != null && _storage.studiedScience.name == name)
            {
                expectedScienceLevel += 1;
            }

            foreach (string scienceName in queue)
            {
                if (scienceName == name)
                {
                    expectedScienceLevel += 1;
                }
            }

            // Any pending study or queued copy makes expected differ from level, and then one is
            // taken back. With level 2, studied now and queued once: 2 + 1 + 1 = 4, then 3. With
            // nothing pending it stays 2.
            if (science.level != expectedScienceLevel)
            {
                expectedScienceLevel -= 1;
            }

            // The limit is checked against the stored queue, not the local copy, so it reflects
            // what the server last confirmed.
            var queueFlag = instance.Storage.studiedQueue.Count >= ScienceConfig.Instance.maxCountQueue;
            var expectedScienceLvlFlag = expectedScienceLevel >= science.maxLevel;

            if (expectedScienceLvlFlag || queueFlag)
            {
                if (null != onResponse)
                {
                    onResponse(false);
                }
                return;
            }

            queue.Add(name);
            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Builds a new list each call, so callers can reorder or edit it without touching storage.
        /// Names repeat when a science is queued for several levels.
        /// </summary>
        public static List<string> GetQueue()
        {
            List<string> scienceNamesQueue = new List<string>();

            foreach (ScienceQueueInfo science in instance.Storage.studiedQueue)
            {
                scienceNamesQueue.Add(science.name);
            }

            return scienceNamesQueue;
        }

        public void SendLearnScience(string name)
        {
            SendLearnScience(name, null);
        }

        public void SendSetQueue(List<string> queue)
        {
            SendSetQueue(queue, null);
        }

        public void SendActivateScience(string name)
        {
            SendActivateScience(name, null);
        }

        /// <summary>
        /// The command responder starts the study locally through onStartStudyScience or shows an
        /// alert through onLearnScienceFault. The second responder only reports success or failure
        /// to the optional callback.
        /// </summary>
        public void SendLearnScience(string name, Action<bool> onResponse)
        {
            var responder = Command
                .ExecuteWithUIResponder(new StudyScienceCommand(name))
                .AddResponderWithCommand<StudyScienceCommand>(onStartStudyScience, onLearnScienceFault);
            responder.AddResponder(new Responder(
                response =>
                {
                    if( null != onResponse )
                    {
                        onResponse( true );
                    }
                },
                ( ServiceException Exception ) =>
                {
                    if( null != onResponse )
                    {
                        onResponse( false );
                    }
                } ) );
        }

        /// <summary>
        /// A failure in the command responder goes to onFault, which wipes local science data and
        /// reloads storage. The separate responder reports the result to the callback.
        /// </summary>
        public void SendActivateScience(string name, Action<bool> onResponse)
        {
            var responder = Command
                .ExecuteWithUIResponder(new ActivateScienceCommand(name), (ServiceException Exception) =>
                {
                    if (null != onResponse)

                    {
                        onResponse(false);
                    }
                })
                .AddResponderWithCommand<ActivateScienceCommand>(onActivateScience, onFault);
            responder.AddResponder(new Responder(
                response =>
                {
                    if( null != onResponse )
                    {
                        onResponse( true );
                    }
                },
                ( ServiceException Exception ) =>
                {
                    if( null != onResponse )
                    {
                        onResponse( false );
                    }
                } ) );
        }

        /// <summary>
        /// Sends the complete queue, not a change to it. On success onSetQueueResponse rebuilds the
        /// stored queue from the sent list. On failure onFault reloads storage.
        /// </summary>
        public void SendSetQueue( List<string> queue, Action<bool> onResponse )
        {
            var responder = Command
                .ExecuteWithUIResponder( new UpdateScienceQueueCommand( queue ) )
                .AddResponderWithCommand<UpdateScienceQueueCommand>( onSetQueueResponse, onFault );
            responder.AddResponder( new Responder(
                response =>
                {
                    if( null != onResponse )
                    {
                        onResponse( true );
                    }
                },
                ( ServiceException Exception ) =>
                {
                    if( null != onResponse )
                    {
                        onResponse( false );
                    }
                } ) );
        }

        /// <summary>
        /// Only the callback is attached here, so this method changes no local science state
        /// itself.
        /// </summary>
        public void DebugLearnAllSciences(Action<bool> onResponse)
        {
            var responder = Command.ExecuteWithUIResponder(new FakeCompleteScienceLearningCommand()).AddResponder(new Responder(
                response =>
                {
                    if( null != onResponse )
                    {
                        onResponse( true );
                    }
                },
                ( ServiceException Exception ) =>
                {
                    if( null != onResponse )
                    {
                        onResponse( false );
                    }
                } ) );
        }

        /// <summary>
        /// Goes straight to NetworkCommandsProcessor instead of the Command pipeline. It asks for
        /// the science's current level plus one and reads success from the response data.
        /// </summary>
        public void SendDebugLearn(string name, Action<bool> onResponse)
        {
            NetworkCommandsProcessor.SendToServer(
                NetworkCommandsProcessor.GetSetScienceCommand(ScienceConfig.Instance.GetScienceCategory(name).ToString(),
                    name, GetScience(name).level + 1), ( CommandData responseData, CommandData requestData ) =>
                    {
                        if( null != onResponse )
                        {
                            onResponse( NetworkCommandsProcessor.GetSuccess( responseData ) );
                        }
                    } );
        }

        /// <summary>
        /// Each subscription added here has a matching removal in unregisterNotifications; keep the
        /// two in step.
        /// </summary>
        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnNotificcationReceived;

            DebugPanel.OnClearAccount += OnClearAccount;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnNotificcationReceived;

            DebugPanel.OnClearAccount -= OnClearAccount;
        }

        /// <summary>
        /// Full reload. The response passes through the Response overload of onGetScienceStorage,
        /// which unwraps its "data" node.
        /// </summary>
        private void loadScienceStorage()
        {
            Command
                .ExecuteWithUIResponder(new GetScienceStorageCommand())
                .AddResponder<Response>(onGetScienceStorage, null);
        }

        /// <summary>
        /// Clears every science, the studied science and the queue before the reload, so nothing
        /// from the failed state stays shown while the request is pending. The exception is not
        /// read; OnClearAccount passes null. The loop runs over a copy of allSciences.
        /// </summary>
        private void onFault(ServiceException exception)
        {
            if (_storage != null)
            {
                List<ScienceInfo> tmpSciences = new List<ScienceInfo>();
                tmpSciences.AddRange(_storage.allSciences);
                foreach (ScienceInfo scienceInfo in tmpSciences)
                {
                    scienceInfo.resetData();
                }

                _storage.studiedScience = null;

                _storage.studiedQueue.Clear();
            }

            loadScienceStorage();
        }

        private void onLearnScienceFault(ServiceException exception)
        {
            PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
        }

        /// <summary>
        /// The start time is computed before listeners are notified, so they see consistent timing.
        /// The sound event fires last.
        /// </summary>
        private void onStartStudyScience(StudyScienceCommand command)
        {
            _storage.setLearnScience(command.science);
            calculateStartTimeForScience(_storage.studiedScience);

            fireScienceStorageUpdated();

            if( null != OnStartScience )
            {
                OnStartScience.Invoke();
            }
        }

        /// <summary>
        /// Marks the science activated locally and then adds its buff. Listeners are notified
        /// before the buff is added.
        /// </summary>
        private void onActivateScience(ActivateScienceCommand command)
        {
            command.science.isActivated = true;
            command.science.state = ScienceState.ACTIVATED;
            fireScienceStorageUpdated();

            BuffsController.AddScienceBuff(PlayerModel.CurrPlayer.Id, command.science);
        }

        /// <summary>
        /// Rebuilds the stored queue from the list that was sent. Each entry is paired with the
        /// science's nextLevel at the moment of the response.
        /// </summary>
        private void onSetQueueResponse(UpdateScienceQueueCommand command)
        {
            List<ScienceQueueInfo> tmpQueueList = new List<ScienceQueueInfo>();
            foreach (string scienceName in command.queue)
            {
                ScienceInfo science = GetScience(scienceName);
                tmpQueueList.Add(new ScienceQueueInfo(science, science.nextLevel));
            }
            _storage.setScienceQueue(tmpQueueList);

            fireScienceStorageUpdated();
        }

        /// <summary>
        /// Ignored unless it is a science notification and storage is loaded. It applies the new
        /// science data and refreshes requirements, and adds the buff if the science is activated.
        /// If the science matches the one being studied by key and level, it moves on to the next
        /// study, recomputes its start time and raises the finish event.
        /// </summary>
        private void OnNotificcationReceived(Notification notification)
        {
            if (!notification.IsScience || _storage == null)
                return;

            ScienceNotification scienceNotification = notification as ScienceNotification;
            ScienceInfo receivedScience = _storage.scienceByName(scienceNotification.key);
            receivedScience.delay = 0;
            receivedScience.ApplyCommandData(scienceNotification.data);

            _storage.applyRequirementsForScience(receivedScience);

            if (receivedScience.isActivated)
            {
                BuffsController.AddScienceBuff(PlayerModel.CurrPlayer.Id, receivedScience);
            }

            if (_storage.studiedScience != null && _storage.studiedScience.key.Equals(receivedScience.key) && _storage.studiedScience.level == receivedScience.level)
            {
                _storage.learnNextScience();
                calculateStartTimeForScience(_storage.studiedScience);

                if( null != OnScienceFinished )
                {
                    OnScienceFinished.Invoke();
                }
            }

            // Unlike a full load, this checks that OortCloudConfig exists before it reads it, and
            // otherwise leaves the flag unchanged.
            if (ConfigController.Instance.ConfigExists<OortCloudConfig>())
            {
                OortCloudConfig config = ConfigController.Instance.getConfig<OortCloudConfig>();
                _isOwnNube = !_storage.IsScienceStudied(config.scienceRequirementForAsteroidMovement.name, config.scienceRequirementForAsteroidMovement.level);
            }

            fireScienceStorageUpdated();
        }

        private void onGetScienceStorage(Response response)
        {
            onGetScienceStorage(response.data.GetCommandData("data"));
        }

        /// <summary>
        /// Reached from OnServerReady with the "sciences" node and from a reload with the "data"
        /// node. OortCloudConfig must exist here because it is read without a check.
        /// </summary>
        private void onGetScienceStorage( CommandData data )
        {
            _storage = Binding.init<ScienceStorageInfo>();
            _storage.ApplyCommandData( data );
            calculateStartTimeForScience(_storage.studiedScience);

            OortCloudConfig config = ConfigController.Instance.getConfig<OortCloudConfig>();
            _isOwnNube = ! _storage.IsScienceStudied(config.scienceRequirementForAsteroidMovement.name, config.scienceRequirementForAsteroidMovement.level);

            fireScienceStorageUpdated();
        }

        /// <summary>
        /// Reuses the fault path to wipe local science data and request fresh storage.
        /// </summary>
        private void OnClearAccount()
        {
            onFault( null );
        }

        /// <summary>
        /// Order: the static event, then the observers, then the guild controller.
        /// </summary>
        private void fireScienceStorageUpdated()
        {
            // The observers and guild are notified even when the static event has no subscribers.
            if( null != OnScienceStorageUpdated )
            {
                OnScienceStorageUpdated.Invoke();
            }

            _scienceObservable.NotifyObservers();

            GuildController.OnScienceLearned();
        }

        /// <summary>
        /// Requires storage to be loaded, because it reads through the singleton instance.
        /// </summary>
        public static bool IsScienceStudied( string name, int level )
        {
            return instance.Storage.IsScienceStudied( name, level );
        }

        /// <summary>
        /// An empty sequence returns true. The first unmet requirement returns false.
        /// </summary>
        public static bool AreSciencesStudied(IEnumerable<ScienceRequirementsForProduct> sciences)
        {
            foreach(var science in sciences)
            {
                if(!IsScienceStudied(science.Name, science.Level))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Joins category and name with an underscore, so category Military and name Lasers give
        /// Military_Lasers. This is the lookup key used by scienceByName.
        /// </summary>
        public static string GetKey(string scienceName)
        {
            return ScienceConfig.Instance.GetScienceCategory(scienceName).ToString() + "_" + scienceName;
        }

        public static ScienceInfo GetScience( string scienceName )
        {
            return instance.Storage.scienceByName( GetKey(scienceName) );
        }

        /// <summary>
        /// Returns an empty string, not null, when nothing is being studied.
        /// </summary>
        public static string StudiedScience
        {
            get
            {
                if( instance.Storage.studiedScience == null )
                {
                    return string.Empty;
                }

                return instance.Storage.studiedScience.name;
            }
        }
    }
}
