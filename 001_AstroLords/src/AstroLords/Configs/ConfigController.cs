#define CONFIG_MODE_EMBEDDED_LOCAL
#define CONFIG_MODE_USE_ZIP_CONFIGS
namespace AstroLords.Configs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.Client;
    using Assets.Scripts.Clean.Configuration;
    using Assets.Scripts.Utilities;
    using AstroLords.Clans;
    using AstroLords.Commands;
    using AstroLords.Configs.General;
    using AstroLords.Configs.MVC;
    using AstroLords.Configs.MVC.Battles;
    using AstroLords.Domain;
    using AstroLords.Domain.Config;
    using AstroLords.Fractions;
    using AstroLords.Premium;
    using AstroLords.Quests;
    using AstroLords.UI.DailyPrize;
    using Astrolords.Datatypes;
    using UnityEngine;
    using Random = UnityEngine.Random;
    using WWW = UnityEngine.WWW;
    using AstroLords.InternalMail;

    public class ConfigController : BaseController
    {
        #region static
        private static ConfigController SingletonInstance;

        public static readonly List<ConfigAssetType> CommonConfigAssetsToDownload;
        public static readonly List<ConfigAssetType> LocalizationConfigAssetsToDownload;

        static ConfigController()
        {
            CommonConfigAssetsToDownload = new List<ConfigAssetType>();
            LocalizationConfigAssetsToDownload = new List<ConfigAssetType>();
        }
        #endregion
        public ConfigController()
        {
        }

        public event Action OnDownloadConfigCompleteEvent;

        private Dictionary<ConfigAssetType, ConfigAssetStruct> _assetStructs = new Dictionary<ConfigAssetType, ConfigAssetStruct>();
        private Dictionary<ConfigAssetType, string> _namesByAssetTypes = new Dictionary<ConfigAssetType, string>();
        private readonly List<KeyValuePair<ConfigAssetType, string>> _downloadedConfigs = new List<KeyValuePair<ConfigAssetType, string>>();
        private Dictionary<object, BaseConfigInfo> _configMap = new Dictionary<object, BaseConfigInfo>();

        public static bool IsCacheConfigs { get { return false; } }

        public bool IsDownloadedAllConfigs { get; private set; }

        private int _downloadedConfigsCount = 0;
        private bool _isDownloadConfigsWasInitiated = false;

        void OnDestroy()
        {
        }

        public static ConfigController Instance
        {
            get
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = new ConfigController();
                }

                return SingletonInstance;
            }
        }

        public override void dealloc()
        {
            _configMap.Clear();
            _configMap = null;

            _assetStructs.Clear();
            _assetStructs = null;

            _namesByAssetTypes.Clear();
            _namesByAssetTypes = null;
        }

        public int DownloadedConfigsCount()
        {
            return _downloadedConfigsCount;
        }

        public float StartDownloadingConfigsTime { get; private set; }

        public void DownloadConfigs()
        {
            StartDownloadingConfigsTime = Time.time;
            StatisticsConfigInfo.Reset();
            ArtifactConfigInfo.Init();
            OfficerConfigInfo.Init();
            ImproveConfigInfo.Init();
            _isDownloadConfigsWasInitiated = true;
            IsDownloadedAllConfigs = false;

            if (ConfigZipLoader.InProgress)
            {
                Debug.Log("DownloadConfigs cant exist - ConfigZipLoader.InProgress==true");
                return;
            }
            _downloadedConfigsCount = 0;
            ConfigZipLoader.Reset();
            ConfigZipLoader.CommonConfigLoader.LoadZipConfig(OnCommonConfigsZipDownloaded);
        }

        void OnCommonConfigsZipDownloaded()
        {
            ConfigZipLoader.LocalizationConfigLoader.LoadZipConfig(OnLocalizationConfigsZipDownloaded);
        }

        void OnLocalizationConfigsZipDownloaded()
        {
            OnZipConfigsDownloaded(LocalizationConfigAssetsToDownload);
            OnZipConfigsDownloaded(CommonConfigAssetsToDownload);
            BasesConfig.Instance.OnConfigsDownloaded();
        }

        void OnZipConfigsDownloaded(List<ConfigAssetType> configAssetsToDownload)
        {
            foreach (var configType in configAssetsToDownload)
            {
                DownloadFile(configType);
            }
        }

        public TimeEnhancementConfigInfo timeEnhancementConfigByKey(string key)
        {
            CheckKey<TimeEnhancementConfigInfo>(key);

            return (TimeEnhancementConfigInfo)_configMap[key];
        }

        public bool enhancementConfigByKeyExists(string key)
        {
            return _configMap.ContainsKey(key);
        }

        public EnhancementConfigInfo enhancementConfigByKey(string key)
        {
            CheckKey<EnhancementConfigInfo>(key);

            return (EnhancementConfigInfo)_configMap[key];
        }

        public AuctionConfigInfo auctionConfigByKey(string key)
        {
            CheckKey<AuctionConfigInfo>(key);

            return (AuctionConfigInfo)_configMap[key];
        }

        public TypeSciencesConfigInfo typeSciencesConfigInfoByKey(TreeScienceType key)
        {
            CheckKey<TypeSciencesConfigInfo>(key);

            return (TypeSciencesConfigInfo)_configMap[key];
        }

        public T getConfig<T>() where T : BaseConfigInfo
        {
            object key = typeof(T).Name;
            CheckKey<T>(key);

            return (T) _configMap[key];
        }

        public bool ConfigExists<T>() where T : BaseConfigInfo
        {
            object key = typeof(T).Name;
            if (!_configMap.ContainsKey(key))
            {
                return false;
            }
            return true;
        }

        public object valueByKey(object key)
        {
            return _configMap[key];
        }

        public void ProcessConfigsIfDownloaded()
        {
            if (_downloadedConfigs.Count > 0)
            {
                DoProcessConfigsIfDownloaded();
            }
            VerifOnLoadComplete();
        }

        void DoProcessConfigsIfDownloaded()
        {
            lock (_downloadedConfigs)
            {
                for (int i = _downloadedConfigs.Count - 1; i >= 0; i--)
                {
                    if (_downloadedConfigs[i].Value != null)
                    {
                        if (_assetStructs.ContainsKey(_downloadedConfigs[i].Key))
                        {
                            ProcessDownloadedConfig(_downloadedConfigs[i]);
                        }
                    }
                    _downloadedConfigs.RemoveAt(i);
                }
            }
        }

        public void AddConfig(BaseConfigInfo instance)
        {
            if (_configMap.ContainsKey((instance.key)))
            {
                _configMap.Remove(instance.key);
            }

            _configMap.Add(instance.key, instance);

        }

        void ProcessDownloadedConfig(KeyValuePair<ConfigAssetType, string> arg)
        {
            var assetStruct = _assetStructs[arg.Key];
            try
            {
                OnDownloadConfigComplete(assetStruct, arg.Value);
            }
            catch (Exception e)
            {
                var commandException = new CommandException("Unable to parse config from " + PathUtils.getNameWithoutExtensionByPath(assetStruct.uri.ToString()), e);
                Debug.LogException(commandException);
            }
        }

        void CheckKey(object key)
        {
        }

        void CheckKey<T>(object key)
        {
        }

        public void SetConfigStructs()
        {
            _assetStructs.Clear();
            _namesByAssetTypes.Clear();

            AddConfigStruct(ConfigAssetType.ConfigOfficers, true, new ConfigAssetStruct("/configOfficers.json", typeof(OfficerConfigInfo)));
            AddConfigStruct(ConfigAssetType.ConfigArtefacts, true, new ConfigAssetStruct("/configArtifacts.json", typeof(ArtifactConfigInfo)));
            AddConfigStruct(ConfigAssetType.ConfigImproves, true, new ConfigAssetStruct("/configImproves.json", typeof(ImproveConfigInfo)));
            AddConfigStruct(ConfigAssetType.ConfigStatistics, true, new ConfigAssetStruct("/configStat.json", typeof(StatisticsConfigInfo)));
            AddConfigStruct(ConfigAssetType.ConfigSkills, true, new ConfigAssetStruct("/configSkills.json", typeof(SkillConfig)));
            AddConfigStruct(ConfigAssetType.ConfigRating, true, new ConfigAssetStruct("/configRating.json", typeof(RatingConfig)));
            AddConfigStruct(ConfigAssetType.ConfigBoss, true, new ConfigAssetStruct("/configBoss.json", typeof(ConfigBoss)));
            AddConfigStruct(ConfigAssetType.ConfigDailyRewards, true, new ConfigAssetStruct("/configDailyGifts.json", typeof(DailyRewardConfig)));
            AddConfigStruct(ConfigAssetType.ConfigQuests, true, new ConfigAssetStruct("/configQuests.json", typeof(QuestsConfig)));
            AddConfigStruct(ConfigAssetType.ConfigScience, true, new ConfigAssetStruct("/configScience.json", typeof(ScienceConfig)));
            AddConfigStruct(ConfigAssetType.ConfigAuction, true, new ConfigAssetStruct("/configAuction.json", typeof(AuctionConfigInfo)));
            AddConfigStruct(ConfigAssetType.ConfigProfile, true, new ConfigAssetStruct("/configProfile.json", typeof(ProfileConfig)));
            AddConfigStruct(ConfigAssetType.ConfigDiplomacy, true, new ConfigAssetStruct("/configDiplomacy.json", typeof(DiplomacyConfig)));
            AddConfigStruct(ConfigAssetType.ConfigInternalMail, true, new ConfigAssetStruct("/configInternalMail.json", typeof(InternalMailConfig)));
            AddConfigStruct(ConfigAssetType.ConfigMissons, true, new ConfigAssetStruct("/configMission.json", typeof(MissionConfig)));
            AddConfigStruct(ConfigAssetType.ConfigUser, true, new ConfigAssetStruct("/configUser.json", typeof(UserConfig)));
            AddConfigStruct(ConfigAssetType.ConfigWeapon, true, new ConfigAssetStruct("/configWeapons.json", typeof(WeaponConfig)));

            AddConfigStruct(ConfigAssetType.ConfigWeaponVisualization, true, new ConfigAssetStruct(ServiceUrlHelper.ConfigWeaponVisualizationUrl, typeof(WeaponVisualizationConfig)));
            AddConfigStruct(ConfigAssetType.ConfigScienceVisualization, true, new ConfigAssetStruct(ServiceUrlHelper.ConfigScienceVisualizationUrl, typeof(SciencesVisualizationConfig)));
            AddConfigStruct(ConfigAssetType.ConfigQuestBattleVisualization, true, new ConfigAssetStruct(ServiceUrlHelper.ConfigQuestBattleVisualizationUrl, typeof(BattleVisualizationConfig)));
            AddConfigStruct(ConfigAssetType.ConfigBattleRetreat, true, new ConfigAssetStruct("configBattleRetreat.json", typeof(ConfigBattleRetreat)));
            AddConfigStruct(ConfigAssetType.ConfigContracts, true, new ConfigAssetStruct("/configContracts.json", typeof(ConfigContracts)));
            AddConfigStruct(ConfigAssetType.ConfigShop, true, new ConfigAssetStruct("/configShop.json", typeof(ShopConfig)));
            AddConfigStruct(ConfigAssetType.ConfigLord, true, new ConfigAssetStruct("configLord.json", typeof(ConfigLord)));
            AddConfigStruct(ConfigAssetType.ConfigLordExperience, true, new ConfigAssetStruct("configLordExperience.json", typeof(ConfigLordExperience)));
            AddConfigStruct(ConfigAssetType.ConfigTimedBuffs, true, new ConfigAssetStruct("configTimedBuffs.json", typeof(ConfigTimedBuffs)));
            AddConfigStruct(ConfigAssetType.ConfigBuffsLimit, true, new ConfigAssetStruct("configBuffLimits.json", typeof(ConfigBuffsLimit)));
            AddConfigStruct(ConfigAssetType.ConfigAutoJoinBattles, true, new ConfigAssetStruct("configAutoJoinBattles.json", typeof(ConfigAutoJoinBattle)));
            AddConfigStruct(ConfigAssetType.ConfigPremiumServices, true, new ConfigAssetStruct("configPremiumServices.json", typeof(PremiumServicesConfig)));
            AddConfigStruct(ConfigAssetType.ConfigBattleRepeat, true, new ConfigAssetStruct("configBattleRepeat.json", typeof(ConfigBattleRepeat)));
            AddConfigStruct(ConfigAssetType.ConfigMobileInApp, true, new ConfigAssetStruct("configMobileInApp.json", typeof(ConfigMobileInApp)));
            AddConfigStruct(ConfigAssetType.ConfigShopPrices, true, new ConfigAssetStruct("/configShopPrices.json", typeof(ShopPricesConfig)));
            AddConfigStruct(ConfigAssetType.ConfigMarket, true, new ConfigAssetStruct("/configMarket.json", typeof(MarketConfig)));
            AddConfigStruct(ConfigAssetType.ConfigOortCloud, true, new ConfigAssetStruct("/configOortCloud.json", typeof(OortCloudConfig)));
            AddConfigStruct(ConfigAssetType.ConfigEvents, true, new ConfigAssetStruct("/configEvent.json", typeof(EventsConfig)));
            AddConfigStruct(ConfigAssetType.ConfigShip, true, new ConfigAssetStruct("/configShip.json", typeof(ShipsConfig)));
            AddConfigStruct(ConfigAssetType.ConfigSound, true, new ConfigAssetStruct("configSound.json", typeof(SoundConfig)));
            AddConfigStruct(ConfigAssetType.ConfigStarbase, true, new ConfigAssetStruct("/configStarbase.json", typeof(StarbaseConfig)));
            AddConfigStruct(ConfigAssetType.ConfigChat, true, new ConfigAssetStruct("configChat.json", typeof(ConfigChat)));
            AddConfigStruct(ConfigAssetType.ConfigUserName, true, new ConfigAssetStruct("configUserName.json", typeof(ConfigUserName)));
            AddConfigStruct(ConfigAssetType.ConfigCurrencyExchange, true, new ConfigAssetStruct("configCurrencyExchange.json", typeof(ConfigCurrencyExchange)));
            AddConfigStruct(ConfigAssetType.ConfigGeneralPresets, true, new ConfigAssetStruct("configLordPresets.json", typeof(ConfigGeneralPresets)));
            AddConfigStruct(ConfigAssetType.ConfigBattlePresets, true, new ConfigAssetStruct("configBattlePresets.json", typeof(BattlePresetsConfig)));

            AddConfigStruct(ConfigAssetType.ConfigClans, true, new ConfigAssetStruct("configClan.json", typeof(ClanConfig)));
            AddConfigStruct(ConfigAssetType.ConfigClanSkills, true, new ConfigAssetStruct("configClanSkills.json", typeof(ClanSkillsConfig)));

            AddConfigStruct(ConfigAssetType.ConfigFractions, true, new ConfigAssetStruct("configFraction.json", typeof(FractionsConfig)));
#if CONFIG_MODE_EMBEDDED_LOCAL
            AddConfigStruct(ConfigAssetType.LocalizationHints, false, new ConfigAssetStruct(ServiceUrlHelper.LoadingHintsLocalizationUrl, typeof(ConfigLoadingHints), AppGlobalVariables.ClientLanguage));
#endif

            AddConfigStruct(ConfigAssetType.LocalizationGlobal, false, new ConfigAssetStruct(ServiceUrlHelper.AstroLordLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationHangarUI, false, new ConfigAssetStruct(ServiceUrlHelper.HangarUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationShopUI, false, new ConfigAssetStruct(ServiceUrlHelper.ShopUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationUI, false, new ConfigAssetStruct(ServiceUrlHelper.UiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationScienceUI, false, new ConfigAssetStruct(ServiceUrlHelper.ScienceUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationAuctionUI, false, new ConfigAssetStruct(ServiceUrlHelper.AuctionUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationProfileUI, false, new ConfigAssetStruct(ServiceUrlHelper.ProfileUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationDiplomacyUI, false, new ConfigAssetStruct(ServiceUrlHelper.DiplomacyUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationMissionsUI, false, new ConfigAssetStruct(ServiceUrlHelper.MissionsUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationInternalMailUI, false, new ConfigAssetStruct(ServiceUrlHelper.InternalMailUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationOortCloudUI, false, new ConfigAssetStruct(ServiceUrlHelper.OortCloudUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationQuestsUI, false, new ConfigAssetStruct(ServiceUrlHelper.QuestsUiLocalizationUrl, typeof(QuestsLocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationNotificationsUI, false, new ConfigAssetStruct(ServiceUrlHelper.NotificationsUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationCurrentBuildingDialog, false, new ConfigAssetStruct(ServiceUrlHelper.CurrentBuildingDialogUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationArena, false, new ConfigAssetStruct(ServiceUrlHelper.ArenaUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationConstruction, false, new ConfigAssetStruct(ServiceUrlHelper.ConstructionUiLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationEventsUI, false, new ConfigAssetStruct(ServiceUrlHelper.EventsUiLocalizationUrl, typeof(EventsLocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationPremiumServices, false, new ConfigAssetStruct(ServiceUrlHelper.PremiumServicesLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationTutorial, false, new ConfigAssetStruct(ServiceUrlHelper.TutorialLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));

            AddConfigStruct(ConfigAssetType.LocalizationChat, false, new ConfigAssetStruct(ServiceUrlHelper.ChatLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));

            AddConfigStruct(ConfigAssetType.ErrorCodeLocalization, false, new ConfigAssetStruct(ServiceUrlHelper.ErrorCodeLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.LocalizationWeapon, false, new ConfigAssetStruct(ServiceUrlHelper.WeaponLocalizationUrl, typeof(LocalizationConfig), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.GeneralVisualization, false, new ConfigAssetStruct(ServiceUrlHelper.GeneralVisualizationUrl, typeof(ConfigGeneralVisualization), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.GamePortals, false, new ConfigAssetStruct(ServiceUrlHelper.GamePortalsUrl, typeof(ConfigGamePortals), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.DebugSettings, false, new ConfigAssetStruct(ServiceUrlHelper.DebugSettignsUrl, typeof(ConfigDebugSettings), AppGlobalVariables.ClientLanguage));
            AddConfigStruct(ConfigAssetType.ConfigQuestsVisualization, false, new ConfigAssetStruct(ServiceUrlHelper.ConfigQuestsUIUrl, typeof(QuestsVisualizationConfig)));
            AddConfigStruct(ConfigAssetType.ConfigTutorial, false, new ConfigAssetStruct(ServiceUrlHelper.ConfigTutorialUIUrl, typeof(TutorialConfig)));
            AddConfigStruct(ConfigAssetType.ConfigNews, true, new ConfigAssetStruct(ServiceUrlHelper.NewsLocalizationUrl, typeof(ConfigNews)));

            if (BasesConfig.ConfigAssetsToDownload == null)
            {
                BasesConfig.InitConfigURLs();
            }
        }

        void AddConfigStruct(ConfigAssetType type, bool isCommonOrUI, ConfigAssetStruct configStruct)
        {
            if (isCommonOrUI)
            {
                CommonConfigAssetsToDownload.Add(type);
            }
            else
            {
                LocalizationConfigAssetsToDownload.Add(type);
            }
            _assetStructs.Add(type, configStruct);
            _namesByAssetTypes.Add(type, PathUtils.getNameWithoutExtensionByPath(configStruct.uri.AbsolutePath));
        }

        private void DownloadFile(ConfigAssetType configType)
        {
            try
            {
                var configName = _namesByAssetTypes[configType];
                var jsonParsedConfigData = ConfigZipLoader.GetConfigJsonByName(configName);                
                OnFileDownloaded(configType, jsonParsedConfigData);                
            }
            catch (Exception)
            {                
                Debug.LogError(configType + " cant be downloaded");
                Debug.LogError("[" + DateTime.Now.ToString("HH:mm:ss:fff") + "] Can`t download file " + configType + " " + _assetStructs[configType].uri);
            }
        }

        void OnFileDownloaded(ConfigAssetType configType, string jsonData)
        {
            OnDownloadConfigFileComplete(configType, jsonData);
        }

        void OnDownloadConfigFileComplete(ConfigAssetType configAssetType, string jsonData)
        {
            try
            {
                lock (_downloadedConfigs)
                {
                    _downloadedConfigs.Add(new KeyValuePair<ConfigAssetType, string>(configAssetType, jsonData));
                }
                _downloadedConfigsCount++;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Can't load config " + configAssetType + " " + _assetStructs[configAssetType].uri);
                Debug.LogException(e);
            }
        }

        void OnDownloadConfigComplete(ConfigAssetStruct assetStruct, string jsonData)
        {
            if (ClassUtils.isSubClass<BaseJsonConfigInfo>(assetStruct.assetType))
            {
                InitConfig(assetStruct, new object[] { assetStruct, jsonData });
            }
            else if (ClassUtils.isSubClass<BaseDataConfigInfo>(assetStruct.assetType))
            {                
                if (assetStruct.ConfigName == "/configWeapons.json")
                {
                    jsonData = "{\"weapons\":" + jsonData + "}";
                }
                CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(jsonData, assetStruct.ConfigName);
                InitConfig(assetStruct, new object[] { commandData });
            }
            else if (ClassUtils.isSubClass<EnhancementConfigInfo>(assetStruct.assetType))
            {
                CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(jsonData, assetStruct.ConfigName);
                Dictionary<string, object> configTimeTable = commandData.GetCopyOfDictonary();
                string configName = string.Empty;
                foreach (var pair in configTimeTable)
                {
                    configName = pair.Key.ToString();
                }

                commandData = commandData.GetCommandData(configName);
                Dictionary<string, object> config = commandData.GetCopyOfDictonary();

                foreach (var pair in config)
                {
                    InitConfig(assetStruct, new object[] { pair.Value });
                }
            }
            else
            {
                List<CommandData> commandDatas = CommandDataConverter.FromJsonListStringToCommandDataArray(jsonData, assetStruct.ConfigName);

                foreach (CommandData cdatas in commandDatas)
                {
                    InitConfig(assetStruct, new object[] { cdatas });
                }
            }
        }

        void InitConfig(ConfigAssetStruct assetStruct, object[] args)
        {
            var info = (BaseConfigInfo)ClassUtils.createInstance(assetStruct.assetType, args);
            AddConfig(info);
        }

        void VerifOnLoadComplete()
        {
            if (IsDownloadedAllConfigs)
            {
                return;
            }

            if (ConfigZipLoader.InProgress || _downloadedConfigs.Count > 0 || !_isDownloadConfigsWasInitiated)
            {
                return;
            }

            IsDownloadedAllConfigs = true;

            if (OnDownloadConfigCompleteEvent != null)
            {
                OnDownloadConfigCompleteEvent();
            }
        }

        #region embedded_config
        /// <summary>
        /// Создает конфиги из встроенных локализаций.
        /// Нужен для того чтобы показать лоадинг-экран на языке клиента
        /// </summary>
        public void InitEmbeddedConfigs()
        {
            if (string.IsNullOrEmpty(AppGlobalVariables.ClientLanguage))
            {
                return;
            }            
            List<string> localizations = new List<string>
            {
                "UILocalization_Login"
            };
            foreach (var loc in localizations)
            {
                var path = "EmbededLocalizations/" + AppGlobalVariables.ClientLanguage + '/' + loc;
                var request = Resources.Load(path, typeof (TextAsset)) as TextAsset;
                var conf = new ConfigAssetStruct("NoURLEmbeddedConfig", typeof (LocalizationConfig), AppGlobalVariables.ClientLanguage);                
                InitConfig(conf, new object[] { conf, request.text });
            }
        }
        #endregion

        #region static_methods
        /// <summary>
        /// Очищает конфиги
        /// </summary>
        public static void ClearConfigs()
        {
            if (SingletonInstance != null)
            {
                if (SingletonInstance._configMap != null)
                {
                    SingletonInstance._configMap.Clear();
                }
            }

            SingletonInstance = null;
            BasesConfig.Reset();
            AstroLordsLocalization.ClearLocalization();
            StatisticsConfigInfo.Reset();
            ConfigZipLoader.Reset();
        }
        
        public static bool ConfigMasterAndVersionWasDownloaded
        {
            get
            {
                return NetworkClient.Instance.ConfigMasterWasDownloaded && !ActualConfigVersionUnknown;
            }
        }

        public static int ActualConfigVersion { get; private set; }
        public static bool ActualConfigVersionUnknown { get { return ActualConfigVersion <= 0; } }

        public static void StartActualizeConfigVersion(Action<bool, string> onResponse)
        {
            ActualConfigVersion = -1;
            GetActualConfigVersion((version, error) =>
            {
                ActualConfigVersion = version;
                if (onResponse != null)
                {
                    onResponse(version != -1, error);
                }
            });
        }

        static void GetActualConfigVersion(Action<int, string> onResponse)
        {
            MonoBehaviourInstance.Instance.StartCoroutine(DownloadingVersionConfig(onResponse));
        }

        static IEnumerator DownloadingVersionConfig(Action<int, string> onResponse)
        {
            string versionConfigUrl = AppGlobalVariables.ConfigServer + "/config/common/configVersion.json?" + Random.Range(0, 1000000);
            Debug.Log("Start downloading version config " + versionConfigUrl);
            WWW www = new WWW(versionConfigUrl);          
            yield return www;
            string json = www.text;

            CommandData data = CommandData.FromString(json, "Parsing " + versionConfigUrl);
            int configAssemblyInd = data.GetInt("config", -1);

            Debug.Log("End downloading version config, version = " + configAssemblyInd);
            if (onResponse != null)
            {
                onResponse(configAssemblyInd, www.error);
            }
        }
        #endregion
    }
}
