/*
 * Holds the client's fixed settings: debug switches, limits, entity names, retry counts, server
 * endpoints, visual timings, error code strings and language codes. It also parses team names and
 * gives each team a color. Most members are const, and C# copies a const's value into every place
 * that uses it, so changing one means rebuilding the code that reads it. The color fields and the
 * ErrorCodes strings are static fields instead, so any code can reassign them at run time.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.ServerManaging;
using UnityEngine;

namespace Assets.Scripts.AstroLords.Config
{
    /// <summary>
    /// Game static constants
    /// </summary>
    public static class AppGlobalConstants
    {
        /// <summary>
        /// A getter with a fixed true result. Unlike the const flags below, it is read through a
        /// property call each time it is used.
        /// </summary>
        public static bool isUseDebugPanel { get { return true; } }

		
        public const string DefaultLang		= "EN";

        /// <summary>
        /// Evaluates to 100000. The unit comes from the code that waits on the cross-domain file.
        /// </summary>
        public const int CrossDomainXMLWaitingTimeout = 100*1000;
        public const int MaxCaptainsCount = 6;
        public const int MaxAsteroidsCount = 6;


        public const bool SHOW_RECEIVED_MESSAGE_IN_OUTSOURCE_MODULE = false;
        public const bool SHOW_SENDING_MESSAGE_IN_OUTSOURCE_MODULE = false;

        public const bool	SHOW_TRANSFER_CONFIG_DATA			= false;
        public const bool	SHOW_PARSING_CONFIG_DATA			= false;
        public const bool	SHOW_NETWORK_CONNECTION_DEBUG_DATA	= false;
        public const bool	IsUsingZipConfigs					= false;

        public const bool SHOW_ADDED_LOCALIZATION_KEYS = false;
        public const bool SHOW_MISSING_LOCALIZATION_KEYS = false;

        public const long QUEST_VIEWED_BATCHING_DURATION = 1000;

        public const int MAX_SMALL_ASTEROID_SIZE = 12;
        public const int MAX_MEDIUM_ASTEROID_SIZE = 17;

        public const float BATTLE_TUTORIAL_DELAY = 5.0f; //Seconds after message arrived.

        public const bool WITH_TESTING_BATTLE = true;

        public const string ALIEN_PLAYER_NAME = "Alien";
        public const string STARBASE_SHIP_NAME = "Starbase";
        public const string BOSS_PLAYER_NAME = "Boss";

        public const string NotLocalizedBuff = "none";

        public const string DefaultSite = "http://en.game.example/";

        public const int MAX_SPIES_PILOTS_COUNT_FOR_PREMIUM_SERVICE = 50;

        public const int MinDraggableRadarRadius = 4;

        public const bool FORCE_LOADING_SCENE = false;

        /// <summary>
        /// The three try counts are separate constants, so each download kind can get its own retry
        /// limit.
        /// </summary>
        public const int DLCChecksumesDownloadTryCount = 5;
        public const int BundleDownloadTryCount = 5;
        public const int MasterConfigDownloadTryCount = 5;

        public const string IpAddress = "devel.game.example";
        public const string ConfigServer = "cfg.devel.game.example";
        public const bool SSL_CONNECTION = true;
        /// <summary>
        /// Built when compiling by joining a prefix to IpAddress, so editing IpAddress also changes
        /// this value.
        /// </summary>
        public const string WebsiteAddress = "www." + IpAddress;
        public const int Port = 80;
        public const string MasterConfigURL = "http://www.devel.game.example/server/";

        public const int ShipSlotsCount		= 13;


        /// <summary>
        /// The Obsolete attribute makes the compiler warn wherever these two constants are still
        /// used.
        /// </summary>
        [Obsolete]public const string ConfigServerLogin				= "astrolords_config";
        [Obsolete]public const string ConfigServerPass					= "<config-server-password>";
        public const float Version							= 1.8f;
        public const int UniqueQuarter						= 5;
        public const bool EnableHandleTime					= true;

        //visualisation
        public const float BattleShieldChangeTime	= 1.3f;
        public const float BattleHealthChangeTime	= 2.2f;

        public const float DelayBeforeBattleResultsPopUp	= 1;
        public const float DelayBeforeBattleOverPopUp		= 6;

        public const string ChatSystemName = "SYSTEM";
        public const string NotInitedAutoload = "Add weapon in hangar before using autoload";

        public const float DelayForRefreshButton			= 10;

        public const int TimerFromRespawnBattle				= 15;
        public const string GUILayerName					= "GUI";

        /// <summary>
        /// Error has the value 0, which is also default(UserTeam), so a team field that was never
        /// set reads as Error rather than NoTeam (-1).
        /// </summary>
        public enum UserTeam
		{
			NoTeam		= -1,
			Error		= 0,
			Alpha		= 1,
			Beta		= 2
		}

        private static Dictionary<string, int> _visibilityLayersOrder = null;

        /// <summary>
        /// Upper-cases the input before matching, so "blue", "Blue" and "BLUE" all give Alpha, and
        /// any case of "red" gives Beta. Any other string logs an error and returns Error, never
        /// NoTeam. A null argument throws NullReferenceException at ToUpper, so callers must pass a
        /// string.
        /// </summary>
        public static UserTeam ParseUserTeam(string teamString)
        {
            teamString = teamString.ToUpper();

            switch (teamString)
            {
                case "BLUE":
                    return UserTeam.Alpha;
                case "RED":
                    return UserTeam.Beta;
                default:
                    Debug.LogError("Cant parse team by name "+teamString);
                    return UserTeam.Error;
            }
        }

        /// <summary>
        /// Only Alpha has its own color. Beta, NoTeam and Error all fall through to the same value
        /// as the Beta case.
        /// </summary>
        public static Color GetTeamColor(UserTeam team)
        {
            switch (team)
            {
                case UserTeam.Alpha:
                    return new Color(0.0f, 0.50980395f, 0.88235295f);
                case UserTeam.Beta:
                    return new Color(0.8627451f, 0.8627451f, 0.078431375f);
            }
            return new Color(0.8627451f, 0.8627451f, 0.078431375f);
        }

        /// <summary>
        /// These are plain static fields, not readonly, so any code can replace them. Color is a
        /// struct, so each read gives the caller its own copy.
        /// </summary>
        public static Color DeuteriumColor = new Color(1f, 22/255f, 1f);
        public static Color TritiumColor = new Color(0f, 1f, 0f);

        #region Color 

        public static Color AdminColorInChat = Color.magenta;
        public static Color PlayerColorInChat = new Color(0.2f, 0.8784314f, 1f);
        #endregion
        public static Color WarningLabelRedColor = Color.red;
        public static Color NormalLabelWhiteColor = Color.white;

        /// <summary>
        /// Holds the error code strings the client compares against. BattleCanNotJoin and
        /// AleadyInBattle have the same text, so a comparison against one of them also matches the
        /// other.
        /// </summary>
        public static class ErrorCodes
        {
            public static string None = string.Empty;

            public static string Unknown = "UNKNOWN_ERROR";
            public static string NoEmptyPlaceInTeam = "TEAM_SIZE_ERROR";
            public static string NotEnoughResources = "NOT_ENOUGH_RESOURCES";
            public static string NotEnoughMinibots = "NOT_ENOUGH_MINIBOTS";
            public static string NotEnoughMinibotsInShip = "NOT_ENOUGH_MINIBOTS_IN_SHIP";
            public static string BossIsInAFightWithAnotherPlayer = "BOSS_IS_BUSY";
            public static string BattleFail = "BATTLE_FAIL";
            public static string BattleCanNotJoin = "ALREADY_IN_BATTLE";
            public static string BattleNotFound = "BATTLE_NOT_FOUND";
            public static string BattleErrorOnJoin = "ERROR_ON_JOIN_BATTLE";
            public static string GetBattleInfoError = "GET_BATTLE_INFO_ERROR";
            public static string NotEnoughCredits = "NOT_ENOUGH_CREDITS";
            public static string AleadyWasInBattle = "ALREADY_WAS_IN_BATTLE";
            public static string AleadyInBattle = "ALREADY_IN_BATTLE";
            public static string FeatureInDevelopment = "FEATURE_IN_DEVELOPMENT";
            public static string LetterNotFound = "LETTER_NOT_FOUND";
            public static string NotEnoughDeuterium = "NOT_ENOUGH_DEUTERIUM";
            public static string NotEnoughTritium = "NOT_ENOUGH_TRITIUM";
            public static string NotEnoughSpies = "NOT_ENOUGH_SPIES";
            public static string NotEnoughMicrochips = "NOT_ENOUGH_MICROCHIPS";
            public static string InsufficientAccessLevel = "INSUFFICIENT_ACCESS_LEVEL";
            public static string NotEnoughPlace = "NOT_ENOUGH_PLACE";
            public static string NoBasesWithMarket = "NO_BASES_WITH_MARKET_FOUND";
            public static string UpgradeBuildingNeedToUpgradeScience = "UPGRADE_BUILDING_NEED_TO_UPGRADE_SCIENCE";
            public static string SubscriptionExpired = "EXPIRED_SUBSCRIPTION";
            public static string NotEnoughtResourcesForPayTax = "NOT_ENOUGHT_RESOURCES_FOR_PAY_TAX";
            public static string BattleFinished = "BATTLE_IS_ALREADY_FINISHED";
            public static string NotBattleMember = "NOT_BATTLE_MEMBER";
            public static string UnderDevelopment = "UNDER_DEVELOPMENT";
            public static string NoMasterConfigVersion = "NO_MASTER_CONFIG_VERSION";
            public static string Timeout = "TIMEOUT_ERROR";
            public static string ActionTemporaryRestricted = "ACTION_TEMPORARY_RESTRICTED";
        }

        /// <summary>
        /// Uses the same two-letter upper-case form as DefaultLang, which is "EN".
        /// </summary>
        public static class Languages
        {
            public const string RU = "RU";
            public const string EN = "EN";
            public const string FR = "FR";
            public const string DE = "DE";
            public const string PL = "PL";
            public const string TR = "TR";
        }
    }
}
