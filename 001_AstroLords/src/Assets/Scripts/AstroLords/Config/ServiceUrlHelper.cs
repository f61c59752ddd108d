/*
 * Builds the relative paths of the configuration and localization files the client loads. Plain
 * game settings are compile-time constant file names. Localization and UI visualization paths are
 * static properties rebuilt on every read, so localization paths follow the current
 * AppGlobalVariables.ClientLanguage. ConfigZipLoader puts the config server address and a slash in
 * front of CommonZipUrl and of the result of GetLocalizationZipUrl, and caches each downloaded
 * archive under a name derived from the same path.
 */
namespace Assets.Scripts.AstroLords.Config
{
    public class ServiceUrlHelper
    {
        /// <summary>
        /// Format template whose single placeholder takes the client language;
        /// GetLocalizationZipUrl fills it, so a language value of en yields config/ui/en.zip.
        /// </summary>
        private const string _localizationZipUrlTemplate = "config/ui/{0}.zip";

        private const string ConfigsFolder = "";
        /// <summary>
        /// Extension appended to every settings and localization file name below; the constants
        /// concatenate it at compile time, so changing it changes every derived name at once.
        /// </summary>
        private const string FileExt = "json";

        /// <summary>
        /// Bare file names with no folder and no leading slash. The requested file is the string
        /// literal, which does not always match the constant's name: ConfigConveyorsUrl resolves to
        /// configBuildingConveyers.json.
        /// </summary>
        public const string ConfigBasesUrl = "configBases." + FileExt;
        public const string ConfigBuildingsUrl = "configBuildings." + FileExt;
        public const string ConfigLifeCyclesUrl = "configBuildingsLifeCycle." + FileExt;
        public const string ConfigConveyorsUrl = "configBuildingConveyers." + FileExt;
        public const string ConfigProductsUrl = "configConveyerProductions." + FileExt;

        /// <summary>
        /// Names in this group begin with a slash, unlike the groups above and below, so the two
        /// forms are not interchangeable when joined to a base path. Several literals differ from
        /// their constant names, such as configDailyGifts.json for ConfigDailyRewardsUrl and
        /// configStat.json for ConfigStatsUrl.
        /// </summary>
        public const string ConfigAuctionUrl = "/configAuction." + FileExt;
        public const string ConfigRatingUrl = "/configRating." + FileExt;
        public const string ConfigBossUrl = "/configBoss." + FileExt;
        public const string ConfigDailyRewardsUrl = "/configDailyGifts." + FileExt;
        public const string ConfigQuestsUrl = "/configQuests." + FileExt;
        public const string ConfigScienceUrl = "/configScience." + FileExt;
        public const string ConfigSkillsUrl = "/configSkills." + FileExt;
        public const string ConfigArtifactsUrl = "/configArtifacts." + FileExt;
        public const string ConfigImprovesUrl = "/configImproves." + FileExt;
        public const string ConfigOfficersUrl = "/configOfficers." + FileExt;
        public const string ConfigStatsUrl = "/configStat." + FileExt;
        public const string ConfigDiplomacyUrl = "/configDiplomacy." + FileExt;
        public const string ConfigProfileUrl = "/configProfile." + FileExt;
        public const string ConfigInternalMailUrl = "/configInternalMail." + FileExt;
        public const string ConfigMissionUrl = "/configMission." + FileExt;
        public const string ConfigUserUrl = "/configUser." + FileExt;
        public const string ConfigWeaponUrl = "/configWeapons." + FileExt;
        public const string ConfigShopUrl = "/configShop." + FileExt;
        public const string ConfigContractsUrl = "/configContracts." + FileExt;
        public const string ConfigShopPricesUrl = "/configShopPrices." + FileExt;
        public const string ConfigMarketUrl = "/configMarket." + FileExt;
        public const string ConfigEventsUrl = "/configEvent." + FileExt;
        public const string ConfigOortCloudUrl = "/configOortCloud." + FileExt;
        public const string ConfigStarbaseUrl = "/configStarbase." + FileExt;
        public const string ConfigShipUrl = "/configShip." + FileExt;

        public const string ConfigSoundUrl = "configSound." + FileExt;

        public const string ConfigPremiumServicesUrl = "configPremiumServices." + FileExt;
        /// <summary>
        /// This value names the battle-repeat settings file.
        /// </summary>
        public const string ConfigBattleRepeatURL = "configBattleRepeat." + FileExt;

        public const string ConfigMobileInAppUrl = "configMobileInApp." + FileExt;
        public const string ConfigVersionUrl = "configVersion." + FileExt;
        public const string ConfigLordUrl = "configLord." + FileExt;
        public const string ConfigLordExperienceUrl = "configLordExperience." + FileExt;
        public const string ConfigAutoJoinBattlesUrl = "configAutoJoinBattles." + FileExt;
        public const string ConfigChatUrl = "configChat." + FileExt;

        public const string ConfigUserNameUrl = "configUserName." + FileExt;
        public const string ConfigCurrencyExchangeUrl = "configCurrencyExchange." + FileExt;
        public const string ConfigLordPresetsUrl = "configLordPresets." + FileExt;
        public const string ConfigBattleRetreatUrl = "configBattleRetreat." + FileExt;
        public const string ConfigBattlePresetsUrl = "configBattlePresets." + FileExt;

        public const string ConfigClanUrl = "configClan." + FileExt;
        public const string ConfigClanSkillsUrl = "configClanSkills." + FileExt;
        public const string ConfigFractionUrl = "configFraction." + FileExt;
        public const string ConfigTimedBuffsUrl = "configTimedBuffs." + FileExt;
        public const string ConfigBuffsLimitUrl = "configBuffLimits." + FileExt;

        /// <summary>
        /// Full server-relative paths with a leading slash and their own folder, unlike the bare
        /// names above; both name json files directly rather than going through FileExt.
        /// </summary>
        public const string MasterConfigPath = "/config/master/configMaster.json";
        public const string VersionConfigPath = "/config/common/configVersion.json";

        /// <summary>
        /// Archive of common settings used by ConfigZipLoader.CommonConfigLoader. With no leading
        /// slash it joins as ConfigServer + "/" + "config/common/common.zip", and its cached copy
        /// is stored as config_common_common.zip in the persistent data folder.
        /// </summary>
        public const string CommonZipUrl = "config/common/common.zip";

        /// <summary>
        /// Folder prefix shared by every localization and visualization path below; it has no
        /// leading slash and ends with one, so suffixes append directly.
        /// </summary>
        private static string ConfigUiUrl = "config/ui/";

        /// <summary>
        /// Language-specific prefix, read again on every access; with ClientLanguage en it gives
        /// config/ui/UILocalization_en_, to which each localization property appends its section
        /// name and extension.
        /// </summary>
        private static string ConfigLocalizationUrl
        {
            get => ConfigUiUrl + "UILocalization_" + AppGlobalVariables.ClientLanguage + "_";
        }

        /// <summary>
        /// Shows the pattern every localization property follows: with ClientLanguage en this
        /// returns config/ui/UILocalization_en_common.json. A language change is picked up on the
        /// next read because nothing is cached.
        /// </summary>
        public static string UiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "common." + FileExt;
        }

        public static string AstroLordLocalizationUrl
        {
            get => ConfigLocalizationUrl + "items." + FileExt;
        }

        public static string ErrorCodeLocalizationUrl
        {
            get => ConfigLocalizationUrl + "alertErrorCode." + FileExt;
        }

        public static string ScienceUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "science." + FileExt;
        }

        public static string AuctionUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "auction." + FileExt;
        }

        public static string HangarUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "hangar." + FileExt;
        }

        public static string ShopUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "shop." + FileExt;
        }

        public static string DiplomacyUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "diplomacy." + FileExt;
        }

        public static string ProfileUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "profile." + FileExt;
        }

        public static string MissionsUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "mission." + FileExt;
        }

        public static string InternalMailUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "internalMail." + FileExt;
        }

        public static string OortCloudUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "oortCloud." + FileExt;
        }

        public static string QuestsUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "quests." + FileExt;
        }

        public static string NotificationsUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "notifications." + FileExt;
        }

        public static string PremiumServicesLocalizationUrl
        {
            get => ConfigLocalizationUrl + "premiumServices." + FileExt;
        }

        public static string TutorialLocalizationUrl
        {
            // Section suffixes are used exactly as written, so the capitalized ones here and below
            // (Tutorial, LoadingHints, Chat, Arena, Construction, UICurrentBuildingDialog) request
            // differently cased file names from the lowercase ones.
            get => ConfigLocalizationUrl + "Tutorial." + FileExt;
        }

        public static string LoadingHintsLocalizationUrl
        {
            get => ConfigLocalizationUrl + "LoadingHints." + FileExt;
        }

        public static string LoadingHintsBattleFrontLocalizationUrl
        {
            get => ConfigLocalizationUrl + "LoadingHintsBattleFront." + FileExt;
        }

        public static string ChatLocalizationUrl
        {
            get => ConfigLocalizationUrl + "Chat." + FileExt;
        }

        public static string WeaponLocalizationUrl
        {
            get => ConfigLocalizationUrl + "weapons." + FileExt;
        }

        public static string NewsLocalizationUrl
        {
            get => ConfigLocalizationUrl + "news." + FileExt;
        }

        public static string CurrentBuildingDialogUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "UICurrentBuildingDialog." + FileExt;
        }

        public static string ArenaUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "Arena." + FileExt;
        }

        public static string ConstructionUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "Construction." + FileExt;
        }

        public static string EventsUiLocalizationUrl
        {
            get => ConfigLocalizationUrl + "events." + FileExt;
        }

        /// <summary>
        /// Visualization files sit in the same config/ui/ folder but have no language part, so
        /// every client language reads the same file, e.g. config/ui/configBuildingsUI.json.
        /// </summary>
        public static string ConfigBuildingsUIUrl
        {
            get => ConfigUiUrl + "configBuildingsUI." + FileExt;
        }

        public static string GeneralVisualizationUrl
        {
            get => ConfigUiUrl + "configGeneralVisualization." + FileExt;
        }

        public static string GamePortalsUrl
        {
            get => ConfigUiUrl + "configGamePortals." + FileExt;
        }

        public static string DebugSettignsUrl
        {
            get => ConfigUiUrl + "configDebug." + FileExt;
        }

        public static string ConfigQuestsUIUrl
        {
            get => ConfigUiUrl + "configQuestsVisualization." + FileExt;
        }

        public static string ConfigTutorialUIUrl
        {
            get => ConfigUiUrl + "configTutorialVisualization." + FileExt;
        }

        public static string ConfigWeaponVisualizationUrl
        {
            get => ConfigUiUrl + "configWeaponsUI." + FileExt;
        }

        public static string ConfigScienceVisualizationUrl
        {
            get => ConfigUiUrl + "configScienceUI." + FileExt;
        }

        public static string ConfigQuestBattleVisualizationUrl
        {
            get => ConfigUiUrl + "configQuestBattleUI." + FileExt;
        }

        /// <summary>
        /// Resolves the language archive path at call time. ConfigZipLoader stores this method as a
        /// delegate and calls it on each load and cache lookup, so the archive and its cache key
        /// follow the language current at that moment.
        /// </summary>
        public static string GetLocalizationZipUrl()
        {
            return string.Format(_localizationZipUrlTemplate, AppGlobalVariables.ClientLanguage);
        }
    }
}
