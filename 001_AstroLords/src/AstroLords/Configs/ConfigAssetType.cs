/*
 * Kinds of config and localization assets, numbered implicitly from 0 in declaration order.
 * Inserting or reordering a member renumbers every member after it.
 */
namespace AstroLords.Configs
{
	public enum ConfigAssetType
	{
        LocalizationGlobal,
        LocalizationHangarUI,
        LocalizationShopUI,
        LocalizationScienceUI,
        LocalizationAuctionUI,
        LocalizationDiplomacyUI,
        LocalizationProfileUI,
        LocalizationMissionsUI,
        LocalizationInternalMailUI,
        LocalizationOortCloudUI,
        LocalizationQuestsUI,
        LocalizationNotificationsUI,
        LocalizationCurrentBuildingDialog,
        LocalizationArena,
        LocalizationHints,
        LocalizationHintsBattleFront,
        LocalizationConstruction,
        LocalizationUI,
        LocalizationEventsUI,
        LocalizationPremiumServices,
        LocalizationTutorial,

        /// <summary>
        /// ConfigShip is 21, right after the 21 localization members numbered 0 to 20.
        /// </summary>
        ConfigShip,
        ConfigSound,
        ConfigWeapon,
        ConfigOfficers,
        ConfigImproves,
        ConfigArtefacts,
        ConfigStatistics,
        ConfigSkills,
        ConfigRating,
        ConfigDailyRewards,
        ConfigQuests,
        ConfigScience,
        ConfigAuction,
        ConfigDiplomacy,
        ConfigMissons,
        ConfigProfile,
        ConfigInternalMail,
        ConfigShop,
        ConfigShopPrices,
        ConfigMarket,
        ConfigEvents,
        ConfigOortCloud,
        ConfigVersion,
        ConfigStarbase,
        ConfigUser,
        ConfigContracts,

        ConfigBoss,
        ConfigLord,
        ConfigAutoJoinBattles,
        ConfigPremiumServices,
        ConfigLordExperience,

        ConfigChat,

        ConfigMobileInApp,
        ConfigGeneralPresets,

        /// <summary>
        /// LocalizationChat, at 55, sits among the config members, so localization kinds do not
        /// form one contiguous range.
        /// </summary>
        LocalizationChat,

        ConfigUserName,
        LocalizationWeapon,

        ConfigQuestsVisualization,
        ConfigTutorial,
        ConfigCurrencyExchange,
        ConfigBattleRepeat,

        ErrorCodeLocalization,
        GeneralVisualization,
        ConfigWeaponVisualization,
        ConfigBattleRetreat,
        ConfigBattlePresets,
        ConfigQuestBattleVisualization,

        //buffs limits
        ConfigTimedBuffs,
        /// <summary>
        /// ConfigBuffsLimit is 69, following ConfigTimedBuffs at 68.
        /// </summary>
        ConfigBuffsLimit,
        ConfigClans,
        ConfigClanSkills,
        ConfigFractions,

        ConfigScienceVisualization,
        GamePortals,
        ConfigNews,
        /// <summary>
        /// DebugSettings is last, at 76.
        /// </summary>
        DebugSettings
    }
}
