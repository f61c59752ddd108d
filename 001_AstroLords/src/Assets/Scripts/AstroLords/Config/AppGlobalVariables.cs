using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Ships;
using AstroLords.Services;
using Assets.Scripts.AstroLords.ServerManaging;
using Assets.Scripts.AstroLords.UI;
using Assets.Scripts.AstroLords.UIPopupManagement;
using Assets.Scripts.Base.Controller;
using UnityEngine;
using AstroLords.UI;
using Astrolords.ConfigServices.Datatypes;

namespace Assets.Scripts.AstroLords.Config
{
    public static class AppGlobalVariables
    {
        // present global definition changes
        public static bool ForEvvitra = false;
        public static bool ForNorviVel = false;
        public static bool ForZenteNex = false;
        public static bool ForRALMETEC = false;
        public static bool ForMacStore = false;
        public static bool ForVKweb = false;
        public static bool ForOKweb = false;
        public static bool ForSteam = false;
        public static bool ForIranBazaar = false;

        public static bool UnitTestsEnabled = false;

        public static bool TutorialEnabled;

        public static bool UseDLC = false;
        public static bool UseExternalDLC = false;        // use external map asset bundles (from website) in DLC folder near executable
        public static int DLCVersion = 1;			  // 2 - use new map positions

        public static string VersionNumber = "2.1.9";

        public static bool _loggingNetworkEnabled = false;

        public static bool DoNotResendCommands = false;
        public static bool ExtensiveLogging = false;
        public static EntityType ResourceToLog;

        public static int OverridenQualityLevel = -1;

        public static bool LogTutorial = false;

        public static bool AutoLoginSetting = false;

        public static bool IAPDisabled = true;

        public static bool MobileUI = true;

        public static string AuthTokenEvvitra = null;
        public static string AuthTokenSteam = null;
        
        public static ClientRoleType ClientRole;

        public static string CurrentUserEmail = null;

        public static string ClientId = null;

        public static bool ShowTrajectories = false;
        
        public static bool EmulateMobile;

        private static string _clientLanguage;

        public static string ClientLanguage
        {
            get { return _clientLanguage; }
            set
            {
                _clientLanguage = value;
                // The configs are reloaded and the UI relocalized only when the language really
                // changes, so setting the same value again costs nothing.
                if (Localization.instance.currentLanguage != _clientLanguage)
                {
                    Localization.instance.currentLanguage = _clientLanguage;
					global::AstroLords.Configs.ConfigController.Instance.InitEmbeddedConfigs();
                    AstroLordsLocalization.updateLanguage();
                }
            }
        }
        public static string CurrentLogin;
        public static bool LoggingNetworkEnabled
        {
            get
            {
                return _loggingNetworkEnabled;
            }
            set
            {
                // The setter returns early when the value is unchanged, so ALNetwork.Logging is
                // not touched and nothing is logged.
                if (_loggingNetworkEnabled == value)
                    return;
                _loggingNetworkEnabled = value;
                ALNetwork.Logging = value;

                if (_loggingNetworkEnabled)
                {
                    UnityEngine.Debug.Log("NETWORK LOGS ENABLED");
                }
                else
                {
                    UnityEngine.Debug.Log("NETWORK LOGS DISABLED");
                }

            }
        }

        public static string name = string.Empty;
        public static string pass = string.Empty;
        public static bool DebugDrawGeometryInBattle = false;

        public static EntityContainer PriceForStartSecondConveyour;

        public static bool isUseModuleSystem = false;

        public static int Port;

        public static List<BaseInfo> AllUserBases
        {
            get
            {
                return BasesService.instance.AllUserBases;
            }
        }

        public static RandomIpFromURLLoader RandomIpLoader { get; private set; }

        public static void SetIPLoader(RandomIpFromURLLoader randomIpLoader)
        {
            RandomIpLoader = randomIpLoader;
        }

        /// <summary>
        /// The epoch is built with an unspecified DateTime kind.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);
        private static long _serverDeltaTime;

        public static DateTime ServerTime
        {
            get
            {
                return GetDateFromTicks(ServerTick);
            }
        }

        /// <summary>
        /// !WARNING! DO NOT USE IN LOGIC !!! USE IN DEBUG ONLY
        /// </summary>
        public static string ServerTimeString
        {
            get
            {
                return System.DateTime.Now.ToString("dd:MM:yyyy HH:mm:ss:fff");
            }
        }

        /// <summary>
        /// Turns a server time in milliseconds since the epoch into a date; 1000 gives 1970-01-01
        /// 00:00:01.
        /// </summary>
        public static DateTime GetDateFromTicks(long time)
        {
            return UnixEpoch + TimeSpan.FromMilliseconds(time);
        }

        public static DateTime ShownTime
        {
            get
            {
                return LocalDateByTimestamp(ServerTick);
            }
        }

        public static DateTime DateByTimestamp(long timestamp)
        {
            // The visual time shift is added in milliseconds before the date is built.
            return UnixEpoch + TimeSpan.FromMilliseconds(timestamp + ConfigGeneralVisualization.Instance.TimeShiftInMilliseconds);
        }
        
        public static DateTime DateByTimestampWihtoutZoneOffset(long timestamp)
        {
            return UnixEpoch + TimeSpan.FromMilliseconds(timestamp);
        }

        public static long TicksByTimestamp(long timestamp)
        {
            return DateByTimestamp(timestamp).Ticks;
        }

        public static long LocalTicksByTimestamp(long timestamp)
        {
            return LocalDateByTimestamp(timestamp).Ticks;
        }

        public static DateTime LocalDateByTimestamp(long timestamp)
        {
            // long.MaxValue is treated as "no time" and returns default(DateTime); adding the
            // shift to it would overflow.
            if (timestamp == long.MaxValue)
                return default( DateTime );

            return UnixEpoch + TimeSpan.FromMilliseconds(GetLocalTime(timestamp));
        }

        public static long GetLocalTime(long timestamp)
        {
            return timestamp + ConfigGeneralVisualization.Instance.TimeShiftInMilliseconds;
        }

        public static long LocalServerTick
        {
            get
            {
                return GetLocalTime(ServerTick);
            }
        }

		public static float TimeScale
        {
            get
            {
				if (Battle.BattleRepeatController.ReplayIsPlaying)
				{
					return Battle.BattleRepeatController.Instance.TimeScale;
				}

                return 1f;
            }
        }

        /// <summary>
        /// in milliseconds
        /// </summary>
        public static long ServerTick
        {
            get
            {
                if (Battle.BattleRepeatController.ReplayIsPlaying)
                {
                    return Battle.BattleRepeatController.Instance.ServerBattleTime;
                }
                else
                {
                    // The server time is derived as ClientTick minus the delta. For example a
                    // client at 5000 ms with a delta of -1000 gives 6000.
                    return ClientTick - _serverDeltaTime;
                }
            }
        }

        private static void UpdateServerTickDelta()
        {
            // Called once per Update, so this is the server time passed since the last frame, in
            // ms.
            ServerTickDelta = ServerTick - _prevServerTick;
            _prevServerTick = ServerTick;
        }

        /// <summary>
        /// in milliseconds
        /// </summary>
        public static long ServerTickDelta { get; private set; }

        /// <summary>
        /// in milliseconds
        /// </summary>
        public static long ClientTick
        {
            get
            {
                // This reads the value cached in UpdateTime, so it changes only once per Update
                // and is 0 before the first one.
                return (long)(_realtimeSinceStartup * 1000);
            }
        }

        /// <summary>
        /// A hard sync: the smooth delta jumps to the new delta straight away, so there is no
        /// easing.
        /// </summary>
        public static void SyncWithServerTime( long tick )
        {
            long prevDelta = _serverDeltaTime;
            UpdateServerDeltaTime( tick );
            _smoothServerDeltaTime = _serverDeltaTime;
        }

        /// <summary>
        /// ! ONLY UPDATES DELTA !
        /// </summary>
        private static void UpdateServerDeltaTime( long tick )
        {
            // The stored delta is client minus server. For example client 10000 and server 12000
            // give -2000.
            _serverDeltaTime = ClientTick - tick;
        }

        public static void InitServerDeltaLog()
        {
            _serverDeltas = new List<long>();
        }

        /// <summary>
        /// Samples are only collected between InitServerDeltaLog and OutputServerDeltaLog. Each
        /// sample is stored relative to the first one so the stored numbers stay small.
        /// </summary>
        public static void OnServerBattleTimeReceived( long serverBattleTime )
        {
            if ( _serverDeltas == null )
                return;

            long delta = ClientTick - serverBattleTime;
            if ( _serverDeltas.Count == 0 )
            {
                _firstDelta = delta;
            }
            _serverDeltas.Add( delta - _firstDelta );
        }

        const int BigNumber = 200;
        const int SmallNumber = 10;
        private const float accelerationRatio = 3f;
        public const float MaxSpeedForShips = 300f;
        public const float MaxSpeedForBullets = 3000f;
        public static long _prevServerTick = 0;
        static long _firstDelta = 0;
        static List<long> _serverDeltas;
        
        private static long ServerDeltaMedian
        {
            get
            {
                if ( _serverDeltas == null || _serverDeltas.Count == 0 )
                    return 0;

                // This getter sorts the log in place. With more than 200 samples it drops the 10
                // lowest and 10 highest for good, so each read can shrink the log further.
                _serverDeltas.Sort();
                if ( _serverDeltas.Count > BigNumber )
                {
                    _serverDeltas.RemoveRange( 0, SmallNumber );
                    _serverDeltas.RemoveRange( _serverDeltas.Count - SmallNumber, SmallNumber );
                }
                // The middle element plus the first delta turns the stored value back into an
                // absolute delta.
                return _serverDeltas[_serverDeltas.Count / 2] + _firstDelta;
            }
        }
        
        public static void AppendServerDeltaLog( string str )
        {
        }

        public static void OutputServerDeltaLog()
        {
            _serverDeltas = null;
        }

        public static void SyncWithServerTimeMedianSmooth()
        {
            _serverDeltaTime = ServerDeltaMedian;
        }

        private static long _smoothServerDeltaTime;

        public static long SmoothServerTick
        {
            get
            {
                if (Battle.BattleRepeatController.ReplayIsPlaying)
                {
                    return Battle.BattleRepeatController.Instance.ServerBattleTime;
                }
                else
                {
                    return ClientTick - _smoothServerDeltaTime;
                }
            }
        }

        /// <summary>
        /// Only the target delta changes here; UpdateSmoothServerTime then moves the smooth delta
        /// toward it step by step.
        /// </summary>
        public static void SyncWithServerTimeSmooth( long serverTick )
        {
            UpdateServerDeltaTime( serverTick );
        }

        public static void DebugAddSecondToServerTime()
        {
            // Setting the server a second ahead lowers the delta by 1000 ms.
            UpdateServerDeltaTime( ServerTick + 1000 );
        }

        public static void UpdateSmoothServerTime()
        {
            // This local 2.0 hides the class-level accelerationRatio of 3.
            const float accelerationRatio = 2.0f;
            // The smooth delta may move at most 2 ms per ms of frame time. For example a 16 ms
            // frame lets it change by up to 32 ms.
            long maxAbsChange = Mathf.CeilToInt( accelerationRatio * Time.deltaTime * 1000 );
            if ( Mathf.Abs( _serverDeltaTime - _smoothServerDeltaTime ) <= maxAbsChange )
            {
                _smoothServerDeltaTime = _serverDeltaTime;
            }
            else
            {
                // Steps by maxAbsChange toward the target; the branch above stops it overshooting.
                _smoothServerDeltaTime += ( ( _serverDeltaTime - _smoothServerDeltaTime ) > 0 ? 1 : -1 ) * maxAbsChange;
            }
        }

        /// <summary>
        /// Returns delta in seconds.
        /// </summary>
        public static float GetSyncDelta( long serverTick )
        {
            // serverTick is not used. The result is the live delta minus the median, in seconds;
            // reading the median also sorts and trims the log.
            return (_serverDeltaTime - ServerDeltaMedian) * 0.001f;
        }

        public static readonly Dictionary<string, string> ErrorCodesLocalization = new Dictionary<string,string>();

        private static BaseUIStrategy _uiStrategy = new BaseUIStrategy();
        public static BaseUIStrategy getUIStrategy
        {
            get
            {
                return _uiStrategy;
            }
        }
        public static long startNotificationBarTime = 0;

        public static T getTypizedUIStrategy<T>() where T:BaseUIStrategy
        {
            return _uiStrategy as T;
        }

        public static BaseUIStrategy setUIStrategy
        {
            set {
                // The new strategy takes on state from the old one before it replaces it, so the
                // value must not be null.
                value.ApplyAnotherStrategy(_uiStrategy);
                _uiStrategy = value;
            }
            
        }
        /// <summary>
        /// UpdateTime must run first, so that the server tick delta is worked out from this frame's
        /// clock.
        /// </summary>
        public static void Update()
        {
            UpdateTime();
            UpdateServerTickDelta();
        }

        public static float GameTime { get; private set; }

		public static string NoWebsite = "no website";
		public static string ConfigServer = string.Empty;
        public static bool ZIP_TRAFFIC = false;

        public static List<string> MasterConfigAdresses;
        public static string VersionForMasterConfig = string.Empty;

        public static string BundleId;

        public static int PolicyServerPort = 80;
        
		public static bool IAPDebug = true;
		
        public static string AratogGoogleAnalyticsId = "<google-analytics-id>";
        public static string AratogGoogleAnalyticsAppName = "Astro Lords";

        public static string EvvitraGoogleAnalyticsId = "<google-analytics-id>";
        public static string EvvitraGoogleAnalyticsAppName = "Analytics Partner";

		public static bool NETWORK_DELAY_EMULATION_ENABLED = false;
		public static float NETWORK_DELAY_EMULATION = 1.5f;

		public static AuthType authType = AuthType.UNKNOWN;
		private static void UpdateTime()
        {
            // DT values are in seconds
            _realtimeSinceStartup = Time.realtimeSinceStartup;
            GameTime = Time.time;
        }

        /// <summary>
        /// This is true only when EmulateMobile is set; the platform is not checked.
        /// </summary>
        public static bool IsMobile
        {
            get
            {
                if (EmulateMobile)
                    return true;
                return false;
            }
        }
        private static float _realtimeSinceStartup;

        /// <summary>
        /// Editor platforms are reported as their matching player platforms, so platform checks act
        /// the same in the editor.
        /// </summary>
        public static RuntimePlatform PlatformWithoutEditor
        {
            get
            {
                if(UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
                {
                    return RuntimePlatform.OSXPlayer;
                }
                if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return UnityEngine.Application.platform;
            }
        }

        public static long LastDestinationBaseInTransportationPopup;
		public static long LastSourceBaseInTransportationPopup;
    }
}
