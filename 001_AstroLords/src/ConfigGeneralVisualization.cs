/*
 * Parses the general client configuration section into one object that the rest of the client
 * reaches through the static Instance, which the constructor sets before reading anything. The
 * constructor reads each key with its own fallback, then hands sub-sections to private Parse
 * helpers and to ConfigOfferwall and ConfigSlot13, so an absent optional section leaves its
 * members at the defaults chosen there. Besides the settings, it flattens every value except the
 * CoreColour entry into TotalKey and checks that string against the signature stored under
 * CoreColour with an embedded RSA public key. When that check fails it sets
 * AppGlobalVariables.isUseModuleSystem. Nested classes hold per-entry settings for premium
 * services, role-gated special messages, piloting skills and timed battle modes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AstroLords.Domain;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.BattleContent.GroundCarousel.Common;
using Assets.Scripts.BattleContent.ProcessConstructor;
using Assets.Scripts.BattleContent.ProcessConstructor.BonusProcessesForBuildings;
using Assets.Scripts.Common;
using Assets.Scripts.Loading;
using Assets.World.Scripts.Common;
using Assets.World.Scripts.Worlds;
using Astrolords.Datatypes;
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class ConfigGeneralVisualization : BaseDataConfigInfo
{
    /// <summary>
    /// Each fallback below is an else branch, a default argument to a Get call or a field
    /// initializer; an absent key with none of these leaves its member at the type default, such as
    /// zero for the MaxPlayers fields.
    /// </summary>
    public ConfigGeneralVisualization(CommandData data) : base(data)
    {
        // Instance is assigned first and overwritten by every new construction, so static readers
        // and GetQuestBattleIco see the latest config.
        Instance = this;
        // A missing TimeZone gives a shift of 2 hours, which TimeShiftInMilliseconds turns into
        // 7,200,000 ms.
        if (data.ContainsKey("TimeZone"))
            TimeShiftInHours = data.GetFloat("TimeZone");
        else TimeShiftInHours = 2;

        if(data.ContainsKey("SecondWithoutSynch"))
            secondWithoutSynch = data.GetInt("SecondWithoutSynch");

        // The general count is read first so that a platform-specific key read after it wins; with
        // none of the three keys the field initializer of 50 stays. Example: maxMessagesCount 40
        // and maxMessagesCountMobile 20 on a mobile device end at 20.
        if (data.ContainsKey("maxMessagesCount"))
            MaxMessagesCount = data.GetInt("maxMessagesCount");

        if (data.ContainsKey("maxMessagesCountDesktop")) 
            if(!AppGlobalVariables.IsMobile)
                MaxMessagesCount = data.GetInt("maxMessagesCountDesktop");

        if (data.ContainsKey("maxMessagesCountMobile")) 
            if(AppGlobalVariables.IsMobile)
                MaxMessagesCount = data.GetInt("maxMessagesCountMobile");

        // Freeze logging stays on unless the key turns it off, and the threshold is 1500 when
        // FreezeTreshold is absent.
        if (data.ContainsKey("LogFreezes"))
            LogFreezes = data.GetBool("LogFreezes");
        else LogFreezes = true;

        if (data.ContainsKey("FreezeTreshold"))
            FreezeTreshold = data.GetLong("FreezeTreshold");
        else FreezeTreshold = 1500;

        // instant start
        if (data.ContainsKey("StartImmediatlyWithAliensDelayInSeconds"))
            StartImmediatlyWithAliensDelayInSeconds = data.GetFloat("StartImmediatlyWithAliensDelayInSeconds");
        if (data.ContainsKey("StartImmediatlyWithLordsDelayInSeconds"))
            StartImmediatlyWithLordsDelayInSeconds = data.GetFloat("StartImmediatlyWithLordsDelayInSeconds");

        // Inside DailyBonus only MaxCounts is read with a null fallback; RotationSpeed, the
        // Multipliers sub-section and its other keys are read without one. Without a DailyBonus
        // section the readonly members keep their type defaults and
        // DailyBonusMultipliersHighlightDurations stays null.
        if (data.ContainsKey("DailyBonus"))
        {
            var dailyBonusData = data.GetCommandData("DailyBonus");
            DailyBonusRotationSpeed = dailyBonusData.GetInt("RotationSpeed");
            
            var dailyMultipliersData = dailyBonusData.GetCommandData("Multipliers");
            DailyBonusMultipliersSceme1Or2 = dailyMultipliersData.GetBool("Sceme1Or2");
            DailyBonusMultipliersSceme1AnimationDuration = dailyMultipliersData.GetFloat("Sceme1AnimationDuration");

            DailyBonusMultipliersHighlightDurations = new List<float>();
            var durationsArray = dailyMultipliersData.GetArray("BlockHighlightDurations");
            // Each element goes through Convert.ToSingle, so both whole numbers and doubles in the
            // data become floats.
            foreach (object val in durationsArray)
                DailyBonusMultipliersHighlightDurations.Add(Convert.ToSingle(val));

            DailyBonusRewardEffectDuration = dailyMultipliersData.GetFloat("DailyBonusRewardEffectDuration");

            // Entries here feed GetMaxDailyBonusMultiplyings by position; an empty or missing
            // MaxCounts array leaves every index at int.MaxValue.
            _maxDailyBonusMultiplyings = new List<int>();
            var countseData = dailyMultipliersData.GetArray("MaxCounts", null);
            if (countseData != null)
                foreach (int val in countseData)
                    _maxDailyBonusMultiplyings.Add(val);
        }

        // The dictionary is created even without a PremiumServices section, so GetPremiumService
        // then returns null; each key of the section becomes a service name.
        _premiumServices = new Dictionary<string, PreiumServiceVisualizationConfig>();
        if (data.ContainsKey("PremiumServices"))
        {
            var premiumServices = data.GetCommandData("PremiumServices");
            foreach (string key in premiumServices.GetKeys())
                _premiumServices.Add(key, new PreiumServiceVisualizationConfig(premiumServices.GetCommandData(key)));
        }

        if (data.ContainsKey("BonusBattleTypeIsWithAliens"))
            BonusBattleTypeIsWithAliens = data.GetBool("BonusBattleTypeIsWithAliens");
        else
            BonusBattleTypeIsWithAliens = false;

        // Each of the four limits is optional; a missing one stays 0, and GetMaxPlayersInBattle
        // returns that 0 for its combination.
        if (data.ContainsKey("MaxPlayersForBattle"))
        {
            var maxPlayersData = data.GetCommandData("MaxPlayersForBattle");
            if (maxPlayersData.ContainsKey("BF_CREDITS"))
                MaxPlayersBossFightCredits = maxPlayersData.GetInt("BF_CREDITS");
            if (maxPlayersData.ContainsKey("BF_TRITIUM"))
                MaxPlayersBossFightTritium = maxPlayersData.GetInt("BF_TRITIUM");
            if (maxPlayersData.ContainsKey("ALIENS_CREDITS"))
                MaxPlayersAliensCredits = maxPlayersData.GetInt("ALIENS_CREDITS");
            if (maxPlayersData.ContainsKey("ALIENS_TRITIUM"))
                MaxPlayersAliensTritium = maxPlayersData.GetInt("ALIENS_TRITIUM");
        }

        // SpecialMessage stays null when specialMessages is absent.
        if (data.ContainsKey("specialMessages"))
            SpecialMessage = new SpecialMessages(data.GetCommandData("specialMessages"));

        // SupportDurations wraps this list before the entries below are added to it; each array
        // element is converted with Convert.ToInt64.
        var supportDurations = new List<long>();
        SupportDurations = new ReadonlyList<long>(supportDurations);

        var missionsData = data.GetCommandDataOrNull("Missions");
        if (missionsData != null)
        {
            var durationArray = missionsData.GetArray("SupportDurations", null);
            if (durationArray != null)
            {
                foreach (var val in durationArray)
                {
                    supportDurations.Add(Convert.ToInt64(val));
                }
            }
        }

        // An absent or empty array falls back to one hour, four hours and one day in milliseconds:
        // 3,600,000, 14,400,000 and 86,400,000.
        if (supportDurations.Count == 0)
        {
            supportDurations.Add(3600*1000);
            supportDurations.Add(4*3600*1000);
            supportDurations.Add(24*3600*1000);
        }

        // From here each setting is read with a default argument. QuestPortalRadiusSqr is the
        // square of the radius, 9025 for the default 95.
        BattleCommandsDelay = data.GetLong("BattleCommandsDelay", 300);
        QuestPortalRadius = data.GetInt("QuestPortalRadius", 95);
        QuestPortalRadiusSqr = QuestPortalRadius * QuestPortalRadius;
        MaxBattlesWithTrajectories = data.GetInt("MaxBattlesWithTrajectories", 10);
        BattleWaitingOtherPlayersMaxDuration = data.GetInt("BattleWaitingOtherPlayersMaxDuration", 20);
        WeaponNotLoadedWarningPercent = data.GetFloat("WeaponNotLoadedWarningPercent", 0.3f);
        // This writes the static backing field, so WaitingCommandResponse is 30000 before any
        // config is built and 35000 afterwards when the key is absent.
        _waitingCommandResponse = data.GetLong("WaitingCommandResponse", 35000);
        MarketUpdateInterval = data.GetLong("MarketUpdateInterval", 30000);
        LobbyReadyPressingInterval = data.GetLong("LobbyReadyPressingInterval", 10000);
        MultiplayerRadarUpdateDuration = data.GetLong("MultiplayerRadarUpdateDuration", 300000);
        ChatJoinMessagesMutedByDefault = data.GetBool("ChatJoinMessagesMutedByDefault", true);
        ChatSystemMessagesMutedByDefault = data.GetBool("ChatSystemMessagesMutedByDefault", false);
        ChatOtherLangsMutedByDefault = data.GetBool("ChatOtherLangsMutedByDefault", true);
        WaitingServerResponseMaxWindowBlockingTime = data.GetFloat("WaitingServerResponseMaxWindowBlockingTime", 30);
        DisconnectFromBattleTimeout = data.GetFloat("DisconnectFromBattleTimeout", 5);


        // Each array element is itself a section that must carry Name, RequiredSkill and
        // RequiredSkillLevel; a missing array yields an empty list.
        var showablePilotingSkillconfigs = new List<ShowablePilotingSkillConfig>();
        var showablePilotingSkillValues = data.GetArray("ShowablePilotingSkills", null);
        if (showablePilotingSkillValues != null)
        {
            foreach (CommandData skillConfigData in showablePilotingSkillValues)
            {
                showablePilotingSkillconfigs.Add(new ShowablePilotingSkillConfig(skillConfigData));
            }
        }
        ShowablePilotingSkills = new ReadonlyList<ShowablePilotingSkillConfig>(showablePilotingSkillconfigs);

        // The memory flag picks which key is read: MaxDownloadedPics with default 40, or
        // MaxDownloadedPicsLowMemory with default 10.
        if (!QualityResourcesController.LowOnMemory)
            MaxDownloadedPics = data.GetInt("MaxDownloadedPics", 40);
        else MaxDownloadedPics = data.GetInt("MaxDownloadedPicsLowMemory", 10);

        MinDelayBetweenCommands = data.GetFloat("MinDelayBetweenCommands", 0.05f);
        DisconnectionAdmittingTimeout = data.GetFloat("DisconnectionAdmittingTimeout", 1);

        // These helpers each write their own members and read only data, so their order among
        // themselves does not change the result.
        InitQualityLevelFromFPS(data);
        ParsePresetVisualizations(data);
        ParseFractions(data);
        ParseClans(data);
        ParseChat(data);
        ParseReplaySizes(data);
        ParseTimedBattleTypes(data);

        // TotalKey is built from the raw data, not from the parsed members, so it covers every key
        // present except CoreColour, including keys this class never reads.
        TotalKey = GetTotalKey(data);
        // A missing signature entry is read as string.Empty and passed to the same check.
        string signature = data.GetString(SignatureKey, string.Empty);
        const string pubKey = "<RSAKeyValue><Modulus>2XUZ0JCHyBCsZLRuEgUjkkV25jSy3Y2/dhCnjS8FNTJ0H7uoewZ/EgRr+YK5JIMWZnOMSbnghBAWMA3ettD14lijWaE91LueBFB22kpRMbXl7tjodmSFIEkjN096z1gPZ0ACzCGW/S4jRZOZmlTAR0vRhHkISXpZTrSl5OcFKTM=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";
        // When VerifySignedHash returns false, the global module-system flag is set to true;
        // nothing here sets it back to false.
        if (!Crypto.VerifySignedHash(TotalKey, signature, pubKey))
        {
            AppGlobalVariables.isUseModuleSystem = true;
        }

        // The static list is replaced on every construction and backs BuffShownInSeconds.
        _buffNamesToShowInSeconds = new List<string>();
        var valuesArray = data.GetArray("BuffNamesToShowInSeconds", null);
        if (valuesArray != null)
            foreach (string val in valuesArray)
                _buffNamesToShowInSeconds.Add(val);
        ConfigOfferwall.Init(data);

        ParseHidingPlayersInLobby(data);

        // Position in EarthFleetTitles is the value that GetEFTitleInd returns.
        _EFTitleQuests = new List<string>();
        valuesArray = data.GetArray("EarthFleetTitles", null);
        if (valuesArray != null)
            foreach (string val in valuesArray)
                _EFTitleQuests.Add(val);
            
        ConfigSlot13.Init(data);
        
        // Both balancer flags are false when their keys are absent.
        SameBalancerJoinerDisabled = data.GetBool("SameBalancerJoinerDisabled", false);
        SameBalancerJoinerDisabledMissions = data.GetBool("SameBalancerJoinerDisabledMissions", false);
    }

    /// <summary>
    /// CoreColour names the entry that holds the signature; AppendTotalKey skips it, so the
    /// signature is not part of the string it signs.
    /// </summary>
    private const string SignatureKey = "CoreColour";
    public static ConfigGeneralVisualization Instance { get; private set; }
    public string TotalKey { get; private set; }
    public SpecialMessages SpecialMessage;
    /// <summary>
    /// Starts an empty builder and lets AppendTotalKey walk the whole data tree into it.
    /// CreateSignature signs the result of the same walk, so its output passes the constructor's
    /// check for the same data.
    /// </summary>
    public string GetTotalKey(CommandData data)
    {
        StringBuilder sb = new StringBuilder();
        AppendTotalKey(data, sb);
        return sb.ToString();
    }

    /// <summary>
    /// Signs TotalKey with the given private key through Crypto.HashAndSignBytes; the result is
    /// what the constructor expects under CoreColour.
    /// </summary>
    public string CreateSignature(string privatekey)
    {
        return Crypto.HashAndSignBytes(TotalKey, privatekey);
    }

    /// <summary>
    /// Walks a value depth-first. A CommandData recurses into each value in GetKeys order, skipping
    /// CoreColour at every level; an ArrayList recurses into its items in order; anything else is
    /// appended as invariant-culture text. Neither keys nor separators are written, so {a: 1, b:
    /// [2, "x"]} yields "12x", and 1.5 is written as "1.5" whatever the device locale.
    /// </summary>
    private void AppendTotalKey(object obj, StringBuilder sb)
    {
        var data = obj as CommandData;
        if (data != null)
        {
            foreach (string key in data.GetKeys())
            {
                if (key == SignatureKey)
                    continue;

                AppendTotalKey(data.GetRawValue(key, null), sb);
            }
            return;
        }

        var list = obj as ArrayList;
        if (list != null)
        {
            foreach (var item in list)
                AppendTotalKey(item, sb);

            return;
        }

        string s = string.Format(CultureInfo.InvariantCulture, "{0}", obj);
        sb.Append(s);
    }

    public bool ChatJoinMessagesMutedByDefault { get; private set; }
    public bool ChatSystemMessagesMutedByDefault { get; private set; }
    public bool ChatOtherLangsMutedByDefault { get; private set; }
    public long MultiplayerRadarUpdateDuration { get; private set; }
    public int MaxDownloadedPics { get; private set; }
    public long BattleCommandsDelay { get; private set; }
    public int QuestPortalRadius { get; private set; }
    public int QuestPortalRadiusSqr { get; private set; }
    public bool ChatLangFilterEnabled { get; private set; }
    public ReadonlyList<string> ChatShownLanguages { get; private set; }
    public int MaxBattlesWithTrajectories { get; private set; }
    public float BattleWaitingOtherPlayersMaxDuration { get; private set; }

    /// <summary>
    /// ChatShownLanguages is set before any check, so it exists even when empty. A missing Chat
    /// section turns the filter off, and a section without LangFilterEnabled leaves the filter at
    /// its default of false.
    /// </summary>
    private void ParseChat(CommandData data)
    {
        var langs = new List<string>();
        ChatShownLanguages = new ReadonlyList<string>(langs);

        var chatData = data.GetCommandDataOrNull("Chat");
        if (chatData == null)
        {
            ChatLangFilterEnabled = false;
            return;
        }

        if (chatData.ContainsKey("LangFilterEnabled"))
            ChatLangFilterEnabled = chatData.GetBool("LangFilterEnabled");

        if (chatData.ContainsKey("ShownLanguages"))
        {
            var arr = chatData.GetArray("ShownLanguages");
            foreach (string lang in arr)
                langs.Add(lang);
        }
    }
    

    public float TimeShiftInHours { get; private set; }
    /// <summary>
    /// Hours become whole minutes before the cast, so fractions of a minute are dropped: 2 gives
    /// 7,200,000 ms, 5.5 gives 19,800,000 ms and 0.01 gives 0.
    /// </summary>
    public long TimeShiftInMilliseconds { get { return (long)(TimeShiftInHours*60)*60*1000; } }

    public bool LogFreezes { get; private set; }
    public long FreezeTreshold { get; private set; }

    /// <summary>
    /// The initializers of 5 and 10 seconds apply when the matching keys are absent;
    /// GetStartImmediatelyDelayInSeconds picks the first for aliens and the second otherwise.
    /// </summary>
    public float StartImmediatlyWithAliensDelayInSeconds = 5f;
    public float StartImmediatlyWithLordsDelayInSeconds = 10f;

    public float GetStartImmediatelyDelayInSeconds(bool vsAliens)
    {
        return vsAliens ? StartImmediatlyWithAliensDelayInSeconds : StartImmediatlyWithLordsDelayInSeconds;
    }

    /// <summary>
    /// Returns null for any name that was not a key of PremiumServices, including when that section
    /// is absent.
    /// </summary>
    public PreiumServiceVisualizationConfig GetPremiumService(string serviceName)
    {
        if (_premiumServices.ContainsKey(serviceName))
            return _premiumServices[serviceName];
        return null;
    }

    /// <summary>
    /// Boss battles pick between the two BF limits and other battles between the two ALIENS limits,
    /// with isTritiumBattle choosing tritium over credits; for example, (false, true) returns the
    /// ALIENS_TRITIUM value.
    /// </summary>
    public int GetMaxPlayersInBattle(bool isBossBattle, bool isTritiumBattle)
    {
        if (isBossBattle)
            return isTritiumBattle ? MaxPlayersBossFightTritium : MaxPlayersBossFightCredits;
        return isTritiumBattle ? MaxPlayersAliensTritium : MaxPlayersAliensCredits;
    }

    /// <summary>
    /// RequiredScience stays null when the service entry has no RequiredScience section.
    /// </summary>
    public class PreiumServiceVisualizationConfig
    {
        public readonly ScienceInfo RequiredScience;

        public PreiumServiceVisualizationConfig(CommandData data)
        {
            if (data.ContainsKey("RequiredScience") && data.ContainsKey("RequiredScience"))
            {
                var scienceData = data.GetCommandData("RequiredScience");
                RequiredScience = new ScienceInfo(scienceData);
            }
        }
    }

    /// <summary>
    /// Each member name doubles as the key looked up under specialMessages, so renaming one changes
    /// which section is read.
    /// </summary>
    public enum SpecMessagesType
    {
        InformMessages
    }

    public class SpecialMessages
    {
        private Dictionary<SpecMessagesType, SpecialMessageProperty> SpecMessagesDictionary;
  

        /// <summary>
        /// Only enum values whose name appears as a key get an entry; other keys in the data are
        /// ignored.
        /// </summary>
        public SpecialMessages(CommandData data)
        {
            SpecMessagesDictionary = new Dictionary<SpecMessagesType, SpecialMessageProperty>();
            foreach (SpecMessagesType mesType in Enum.GetValues(typeof(SpecMessagesType)))
            {
                if (data.ContainsKey(mesType.ToString()))
                {
                    SpecMessagesDictionary.Add(mesType, new SpecialMessageProperty(data.GetCommandData(mesType.ToString())));
                }
            }
        }
        /// <summary>
        /// A message type with no configured entry allows no role.
        /// </summary>
        public bool CheckSpecMessageRoleForType(ClientRoleType roleType, SpecMessagesType mesType)
        {
            if (SpecMessagesDictionary.ContainsKey(mesType))
            {
                return SpecMessagesDictionary[mesType].CheckRoleForThisSpecMessage(roleType);
            }
            else
                return false;
        }
        

    }


    public class SpecialMessageProperty
    {
        private List<ClientRoleType> _roles;

        /// <summary>
        /// allowedRoles is required, and each string must be a ClientRoleType name; the
        /// two-argument Enum.Parse is case-sensitive and throws for any other name, which
        /// propagates out of the ConfigGeneralVisualization constructor.
        /// </summary>
        public SpecialMessageProperty(CommandData data)
        {
            var rolesDate = data.GetArray("allowedRoles");
            _roles = new List<ClientRoleType>();
            foreach (string rolCrd in rolesDate)
            {
                var role = (ClientRoleType)Enum.Parse(typeof(ClientRoleType), rolCrd);
                _roles.Add(role);
            }
        }


        public bool CheckRoleForThisSpecMessage(ClientRoleType type)
        {
            if (_roles.Contains(type))
                return true;
            else return false;
        }
    }

    public class ShowablePilotingSkillConfig
    {
        public readonly string SkillName;
        public readonly string RequiredSkillName;
        public readonly int RequiredSkillLevel;

        /// <summary>
        /// Each field is read without a fallback, so every ShowablePilotingSkills entry needs all
        /// three keys.
        /// </summary>
        public ShowablePilotingSkillConfig(CommandData data)
        {
            SkillName = data.GetString("Name");
            RequiredSkillName = data.GetString("RequiredSkill");
            RequiredSkillLevel = data.GetInt("RequiredSkillLevel");    
        }
    }

    public class TimedBattleTypeConfig
    {
        public readonly BattleType Type;
        public readonly bool VsAliens;
        public readonly long ShowWhenOpensIn;

        public readonly ReadonlyList<long> ShowTimes;
        public readonly ReadonlyList<long> HideTimes;

        /// <summary>
        /// BattleType must parse as a BattleType name. ShowTimes and HideTimes are created before
        /// the array check, and each ShownIntervals entry adds one value to each at the same index,
        /// defaulting to long.MaxValue and 0. When ShownIntervals is absent the constructor returns
        /// before reading ShowWhenOpensIn, which then stays 0.
        /// </summary>
        public TimedBattleTypeConfig(CommandData data)
        {
            
            Type = (BattleType)Enum.Parse(typeof(BattleType), data.GetString("BattleType"));
            VsAliens = data.GetBool("VsAliens", false);
            var showTimesList = new List<long>();
            var hideTimesList = new List<long>();
            ShowTimes = new ReadonlyList<long>(showTimesList);
            HideTimes = new ReadonlyList<long>(hideTimesList);

            var intervals = data.GetArray("ShownIntervals", null);
            if (intervals == null)
                return;

            foreach (CommandData inttervalData in intervals)
            {
                showTimesList.Add(inttervalData.GetLong("ShowTime", long.MaxValue));
                hideTimesList.Add(inttervalData.GetLong("HideTime", 0));
            }
            ShowWhenOpensIn = data.GetLong("ShowWhenOpensIn", 0);
            
        }
    }

    public float SmallFPSTreshold { get; private set; }
    public float SmallFPSDuration { get; private set; }
    public float BigFPSTreshold { get; private set; }
    public float BigFPSDuration { get; private set; }

    /// <summary>
    /// A missing QualityLevelFromFPS section sets the small threshold to -1 and the big threshold
    /// and both durations to float.MaxValue. A present section must hold all four keys, which are
    /// read without fallback.
    /// </summary>
    private void InitQualityLevelFromFPS(CommandData data)
    {
        data = data.GetCommandDataOrNull("QualityLevelFromFPS");
        if (data == null)
        {
            SmallFPSTreshold = -1;
            BigFPSTreshold = float.MaxValue;
            SmallFPSDuration = float.MaxValue;
            BigFPSDuration = float.MaxValue;
            return;
        }

        SmallFPSTreshold = data.GetFloat("SmallFPSTreshold");
        SmallFPSDuration = data.GetFloat("SmallFPSDuration");
        BigFPSTreshold = data.GetFloat("BigFPSTreshold");
        BigFPSDuration = data.GetFloat("BigFPSDuration");
    }

    private Dictionary<string, string> PresetBattleIcons;
    /// <summary>
    /// Only presets that carry an ArenaIcon get an entry; GetQuestBattleIco returns "quest_icon"
    /// for the rest.
    /// </summary>
    private void ParsePresetVisualizations(CommandData data)
    {
        PresetBattleIcons = new Dictionary<string, string>();
        CommandData battlePresetsData = data.GetCommandDataOrNull("BattlePresets");
        if (battlePresetsData == null)
            return;

        foreach (string presetName in battlePresetsData.GetKeys())
        {
            CommandData presetData = battlePresetsData.GetCommandData(presetName);

            if (presetData.ContainsKey("ArenaIcon"))
                PresetBattleIcons.Add(presetName, presetData.GetString("ArenaIcon"));
        }
    }

    /// <summary>
    /// Reads the dictionary of Instance, the most recently built config, rather than this object's
    /// own.
    /// </summary>
    public string GetQuestBattleIco(string presetName)
    {
        if (ConfigGeneralVisualization.Instance.PresetBattleIcons.ContainsKey(presetName))
            return ConfigGeneralVisualization.Instance.PresetBattleIcons[presetName];
        return "quest_icon";
    }

    public Dictionary<string, string> FractionIcons;
    public bool FractionsUnderDevelopment { get; private set; }

    /// <summary>
    /// There are three outcomes. No Fractions section, or UnderDevelopment set to true, marks
    /// fractions as under development and leaves FractionIcons empty. Otherwise the nested
    /// Fractions section is required, and each of its keys maps to its icon string.
    /// </summary>
    private void ParseFractions(CommandData data)
    {
        FractionIcons = new Dictionary<string, string>();
        CommandData fractionsData = data.GetCommandDataOrNull("Fractions");
        if (fractionsData == null)
        {
            FractionsUnderDevelopment = true;
            return;
        }


        FractionsUnderDevelopment = false;

        if (fractionsData.ContainsKey("UnderDevelopment") && fractionsData.GetBool("UnderDevelopment"))
        {
            FractionsUnderDevelopment = true;
            return;
        }

        fractionsData = fractionsData.GetCommandData("Fractions");
        foreach (string fractionName in fractionsData.GetKeys())
        {
            CommandData fractionData = fractionsData.GetCommandData(fractionName);
            string icon = fractionData.GetString("icon");
            FractionIcons.Add(fractionName, icon);
        }
    }

    public bool ClansUnderDevelopment { get; private set; }

    /// <summary>
    /// A missing Clans section counts as under development; a section without UnderDevelopment
    /// leaves the flag at its default of false.
    /// </summary>
    private void ParseClans(CommandData data)
    {
        CommandData battlePresetsData = data.GetCommandDataOrNull("Clans");
        if (battlePresetsData == null)
        {
            ClansUnderDevelopment = true;
            return;
        }

        if (battlePresetsData.ContainsKey("UnderDevelopment"))
            ClansUnderDevelopment = battlePresetsData.GetBool("UnderDevelopment");
    }

    public long MaxMobileReplayLowQuality { get; private set; }
    public long MaxMobileReplayHighQuality { get; private set; }
    public long MaxMobileReplayLowOnMemory { get; private set; }

    /// <summary>
    /// Every limit falls back to long.MaxValue, whether the whole Replays section or a single key
    /// is missing.
    /// </summary>
    private void ParseReplaySizes(CommandData data)
    {
        CommandData replaysData = data.GetCommandDataOrNull("Replays");
        if (replaysData == null)
        {
            MaxMobileReplayLowQuality = long.MaxValue;
            MaxMobileReplayHighQuality = long.MaxValue;
            MaxMobileReplayLowOnMemory = long.MaxValue;
            return;
        }

        MaxMobileReplayLowQuality = replaysData.GetLong("MaxMobileReplayLowQuality", long.MaxValue);
        MaxMobileReplayHighQuality = replaysData.GetLong("MaxMobileReplayHighQuality", long.MaxValue);
        MaxMobileReplayLowOnMemory = replaysData.GetLong("MaxMobileReplayLowOnMemory", long.MaxValue);
    }

    /// <summary>
    /// Returns string.Empty for every preset; the argument is not read.
    /// </summary>
    public static string GetBattleDecorationByPreset(string preset)
    {
        return string.Empty;
    }

    public static long WaitingCommandResponse { get { return _waitingCommandResponse; } }
    private static long _waitingCommandResponse = 30000;

    public float MinDelayBetweenCommands { get; private set; }
    public float DisconnectionAdmittingTimeout { get; private set; }
    public long MarketUpdateInterval { get; private set; }
    public long LobbyReadyPressingInterval { get; private set; }
    public int secondWithoutSynch = 8;
    public  int MaxMessagesCount = 50;


    private List<int> _maxDailyBonusMultiplyings;
    /// <summary>
    /// Returns the limit at position ind in MaxCounts, or int.MaxValue when there was no DailyBonus
    /// section or ind is at or past the count. With MaxCounts [3, 5], index 1 gives 5 and index 2
    /// gives int.MaxValue.
    /// </summary>
    public int GetMaxDailyBonusMultiplyings(int ind)
    {
        if (_maxDailyBonusMultiplyings == null || _maxDailyBonusMultiplyings.Count <= ind)
            return int.MaxValue;
        return _maxDailyBonusMultiplyings[ind];
    }

    public readonly int DailyBonusRotationSpeed;
    public readonly bool DailyBonusMultipliersSceme1Or2;
    public readonly float DailyBonusMultipliersSceme1AnimationDuration;
    public readonly List<float> DailyBonusMultipliersHighlightDurations;
    public readonly float DailyBonusRewardEffectDuration;

    public ReadonlyList<long> SupportDurations;

    private Dictionary<string, PreiumServiceVisualizationConfig> _premiumServices;

    public readonly bool BonusBattleTypeIsWithAliens;

    public readonly float WeaponNotLoadedWarningPercent;

    private int MaxPlayersBossFightTritium;
    private int MaxPlayersBossFightCredits;
    private int MaxPlayersAliensTritium;
    private int MaxPlayersAliensCredits;

    public ReadonlyList<TimedBattleTypeConfig> TimedBattles;

    public ReadonlyList<ShowablePilotingSkillConfig> ShowablePilotingSkills;

    private static List<string> _buffNamesToShowInSeconds;

    private List<BattleType> _battleTypesWithHiddenPlayers;

    private List<string> _EFTitleQuests;

    /// <summary>
    /// True only for types listed in HideRealPlayer; with that array absent every type returns
    /// false.
    /// </summary>
    public bool PlayersHiddenInLobby(BattleType type)
    {
        return _battleTypesWithHiddenPlayers.Contains(type);
    }

    /// <summary>
    /// Static lookup against the list filled by the latest constructor, using exact, case-sensitive
    /// string equality.
    /// </summary>
    public static bool BuffShownInSeconds(string name)
    {
        return _buffNamesToShowInSeconds.Contains(name);
    }

    /// <summary>
    /// TimedBattles is set before the array check, so it exists even without TimedBattleModes; each
    /// element must be a section that TimedBattleTypeConfig can parse.
    /// </summary>
    private void ParseTimedBattleTypes(CommandData data)
    {
        var timedBattles = new List<TimedBattleTypeConfig>();
        TimedBattles = new ReadonlyList<TimedBattleTypeConfig>(timedBattles);

        var timedBattleData = data.GetArray("TimedBattleModes", null);

        if (timedBattleData == null)
            return;

        foreach (CommandData battleData in timedBattleData)
        {
            timedBattles.Add(new TimedBattleTypeConfig(battleData));
        }
    }

    public float WaitingServerResponseMaxWindowBlockingTime { get; private set; }
    public float DisconnectFromBattleTimeout { get; private set; }

    /// <summary>
    /// Strings that Entity.StringToBattleType maps to BattleType.Unknown are dropped rather than
    /// stored.
    /// </summary>
    private void ParseHidingPlayersInLobby(CommandData data)
    {
        _battleTypesWithHiddenPlayers = new List<BattleType>();
        
        var battleTypesWithHiddenPlayers = data.GetArray("HideRealPlayer", null);
        if (battleTypesWithHiddenPlayers == null)
            return;

        foreach (string val in battleTypesWithHiddenPlayers)
        {
            var type = Entity.StringToBattleType(val);
            if (type != BattleType.Unknown)
                _battleTypesWithHiddenPlayers.Add(type);
        }
    }

    /// <summary>
    /// Returns the position of the quest in EarthFleetTitles, or -1 when it is not listed.
    /// </summary>
    public int GetEFTitleInd(string questName)
    {
        return _EFTitleQuests.IndexOf(questName);
    }
    
    public readonly bool SameBalancerJoinerDisabled;
    public readonly bool SameBalancerJoinerDisabledMissions;
}
