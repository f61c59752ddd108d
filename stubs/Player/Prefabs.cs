// Stands in for the engine's prefab files: what a prefab that the client loads by path holds beyond blank parts, its windows
// (through PopUpController) and its models (through DLC.Load). Set on the engine stand-in with the scene table (Scenes.Use):
// Contents for each prefab loaded by path, PartContents for each part that a fill adds.
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Hangar;
using AstroLords.InternalMail;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.Services;
using AstroLords.Shop;
using AstroLords.UI;
using AstroLords.UI.Base;
using AstroLords.UI.DailyPrize;
using AstroLords.UI.Missions;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using UnityEngine;

namespace EnginePlayer
{
    public static class Prefabs
    {
        // The windows that PopUpController opens by their path (under UI/Desktop/ or UI/Mobile/): the behaviour at
        // each one's root that the code needs there, and what the code reads in it beyond blank parts.
        static readonly Dictionary<string, Action<GameObject>> Popups = new Dictionary<string, Action<GameObject>>
        {
            // PaymentMethodSelection.cs:60 opens the converter; its input tells it of typing through an
            // InputChangedRouter (TritiumConverter.cs:59-62).
            { "DeuteriumExchangeGUI/TritiumConverterPopup", TritiumConverterPopup },
            // DailyPrizeController.cs:72-75 shows the prizes through DailyPrizeView.Instance.
            { "DailyPrize/DailyPrizePopup", DailyPrizePopup },
            // HireLordView.cs:88/94 open it with data, which reaches its observer (PopUpController.cs:305).
            { "Arena/HireLordView", HireLordPopup },
            // ScienceViewPopup.cs:126-128 reads its Instance after opening it.
            { "Science/SciencePopup", SciencePopup },
            // The science info popup (ScienceItemView.cs:196-200) is the full view of a science: the levels, the
            // requirements and the learn buttons that the short view of the tree leaves out (ScienceItemView.cs:343-348).
            { "Science/ScienceInfoPopup", ScienceInfoPopup },
            // OortUiController.cs:208 and SabotagePopUpObserver.cs:27 open them with data, which reaches their observer.
            { "OortCloud/TransportationPopup", Root(typeof(TransportationPopUpObserver)) },
            { "Diplomacy/SabotagePopup", Root(typeof(SabotagePopUpObserver)) },
            // OortAsteroidUIView.cs:779-791 opens the maneuver-only window, an asteroid view that keeps a refused flight's plan and
            // closes after a started flight or maneuver, on its cancel and when another own base is selected (OortAsteroidUIView.cs:
            // 105, 632-639, 706-708, 723-731, 813-815).
            { "OortCloud/AsteroidManeuringPopup", popup => Scenes.Set(Placeholders.AddFilled(popup,
                typeof(AstroLords.Domain.OortCloud.OortAsteroidUIView)), "_onlyManeuringWindow", true) },
            // BuildingPopup.cs:337 and AuctionView.cs:31 open them; their controllers run them: the market's purchases go
            // through TradeController.Instance (MakePurchasePopUpObserver.cs:100), the auction's lots are asked for in
            // AuctionController.Init (AuctionController.cs:15-32) and given to its model's lots (:45-52), to which the window's lots
            // list is bound (AuctionModel.cs:18-28), whose rows are copies of its lot row, each with its bid slot
            // (AuctionMainBehaviors.cs:61-67, 96-146; AuctionLot.cs:62-69). The market's tabs are its global, local, selling and
            // auto lots (TradeController.cs:190-208).
            { "Market/MarketPopup", popup => TabButtons((Component)Scenes.Get(Placeholders.AddFilled(popup, typeof(TradeController)), "_tabs"), 4) },
            { "Auction/AuctionPopup", popup => Scenes.Set(Part<AuctionMainBehaviors>(Placeholders.AddFilled(popup, typeof(AuctionController)), "Lots"),
                "EventName", "lots") },
            // Opened plain, each runs by itself (its OnEnable, Start or Update) or through its Instance:
            // SkillInfoView.cs:248 asks for its generic base (Popup2Parameters.cs:72-75); UIConstructionWindow.cs:282, its
            // previews' clicks read its Instance (UIBuildingPreview.cs:190); GraphicsSettingBehaviour.cs:84, OnEnable fills
            // the settings (:241-244), its quality list sending its selection to the window's OnSelectionChange (PopupListWithIcons.cs:
            // 19-21, 362-364; GraphicsSettingBehaviour.cs:45, 455-458); LeaveBattlePopup.cs:35, OnEnable picks the retreat buttons
            // (:81-104); RespawnWindow.cs:27, Update counts down (:48-61); ChatView.cs:49, OnEnable
            // makes it the visible chat (:57-59); OortSettingsTabView.cs:31, OnEnable shows the saved layers (:43-56);
            // OfferwallView.cs:23, OnEnable lists the offers (:32-38); PaymentMethodSelection.cs:32, its buttons (:35-41, 51-56);
            // InventoryPopup.cs:26, OnEnable shows the cards (:29-40); PremiumServicesController.cs:469, whose check
            // BuySubscriptionPopup.cs:95 runs again to bring it back, OnEnable picks its texts (BuySubscriptionPopup.cs:24-39).
            { "Hangar/SkillInfoPopup", Root(typeof(SkillInfoView)) },
            { "Base/Buildings/SelectBuilding", Root(typeof(UIConstructionWindow)) },
            { "Base/SettingsPopup", popup => ListReceiver(Placeholders.AddFilled(popup, typeof(GraphicsSettingBehaviour)), "_qualityList", "OnSelectionChange") },
            { "Battle/LeaveBattlePopup", Root(typeof(LeaveBattlePopup)) },
            { "Battle/RespawnPopup", Root(typeof(RespawnWindow)) },
            { "Chat/ChatPopup", Root(typeof(ChatView)) },
            { "OortCloud/LayersPopup", Root(typeof(OortSettingsTabView)) },
            { "Offerwall/OfferwallPopup", Root(typeof(OfferwallView)) },
            { "DeuteriumExchangeGUI/PaymentMethodSelectionPopup", Root(typeof(PaymentMethodSelection)) },
            { "Profile/ProfileInventoryPopUp", Root(typeof(InventoryPopup)) },
            { "Premium/BuySubscriptionPopup", Root(typeof(BuySubscriptionPopup)) },
            // PremiumServicesView.cs:169-171 opens it on its tabs, the account, global and local services (:31-36, 88-152); a service
            // that a tab shows is an item of its activated item prefab, a global item in the global tab and a local one in the local
            // tab (PremiumServicesTabView.cs:96-113). The account tab's interval list sends its selection to the tab's
            // OnIntervalSelectionChanged, which shows the interval's price (PremiumAccountTabView.cs:75-76, 422-430).
            { "Premium/PremiumServicesPopup", PremiumServicesPopup },
            // StarbasePopup.cs:38 opens it; its OnEnable shows the starbase (StarbasePopup.cs:45-50) through its main info views
            // (StarbasePopup.cs:21, 69-72), one here, whose switch is a StarbaseSwitchView (StarbaseMainInfo.cs:19, 112-114). Its
            // tabs are the armory, the cards and the radars (StarbasePopup.cs:12-15), the armory first (:52-56), each a panel and
            // a button (UITabControl.cs:34-38, 103-109); the cards' and radars' buttons send OnCardsTabShown and OnRadarsTabShown,
            // which fill those tabs (:121-131) and which no code line calls: the buttons' messages.
            { "Hangar/StarbasePopup", StarbaseWindow },
            // PopUpLordTraining.cs:22 opens it; its training button asks the question of its serialized key (:18, 96), the hangar
            // texts' TRAINING_QUESTION.
            { "Hangar/GeneralTrainingPopup", popup => Scenes.Set(Placeholders.AddFilled(popup,
                typeof(AstroLords.Hangar.Training.PopUpLordTraining)), "_trainingConfirmationQuestionKey", "TRAINING_QUESTION") },
            // PopUpTrainingLordInProgress.cs:35 opens it; its cancel button asks the question of its serialized key (:31, 122), the
            // hangar texts' CANCEL_TRAINING_QUESTION.
            { "Hangar/GeneralTrainingInProgressPopup", popup => Scenes.Set(Placeholders.AddFilled(popup,
                typeof(AstroLords.Hangar.Training.PopUpTrainingLordInProgress)), "cancelTrainingQuestionKey", "CANCEL_TRAINING_QUESTION") },
            // BuyPremiumAsteroidView.cs:156 opens it; its OnEnable shows a page of three asteroids, a preview button
            // each (BuyPremiumAsteroidView.cs:27-31, 55-60, 103-116); a bought one closes it through its Instance
            // (PremiumAsteroidView.cs:152).
            { "Base/PremiumAsteroidsPopUp", popup => Scenes.Set(Placeholders.AddFilled(popup, typeof(BuyPremiumAsteroidView)),
                "_asteroidSelections", Parts<PremiumAsteroidView>(popup.transform, "Asteroid", 3)) },
            // Opened with data, which reaches their observer: GeneralLevelUpPopup.cs:24, BuyPremiumShipButton.cs:46,
            // ChatManageUI.cs:64, PopUpController.cs:685/689 (the message, shown only by StringAlertPopup.2.cs:12-13),
            // DiplomacyController.cs:334 and :351, PirateRaidController.cs:107 (EspionageArrivedPopUpObserver.cs:16, the
            // espionage result popup) and :85 (the raid in progress, which SendSpiesInProgressObserver.cs:36-39 closes once it
            // has a result), OortUiController.cs:250, ShopItemInfoPopup.cs:124-149.
            { "Battle/LevelUpPopup", Root(typeof(GeneralLevelUpPopup)) },
            { "Hangar/BuyPremiumShipPopup", Root(typeof(BuyPremiumShipPopup)) },
            { "Chat/ChatBanWindow", Root(typeof(ChatBanWindow)) },
            { "General/AlertWithButton", Root(typeof(AlertWithButton)) },
            { "General/AlertWithButtonLoading", Root(typeof(AlertWithButton)) },
            { "Diplomacy/Espionage/contr_espionage_pop_up", Root(typeof(CounterEspionagePopUpObserver)) },
            { "Missions/Espionage/send_spy_window", Root(typeof(SendSpiesPopUpObserver)) },
            { "Missions/Espionage/EspionageResultsPopup", Root(typeof(EspionageArrivedPopUpObserver)) },
            { "Missions/PirateRaid/send_spy_popupInProgess", Root(typeof(SendSpiesInProgressObserver)) },
            { "Missions/Explorers/send_explorers_popup", Root(typeof(SendExplorersPopUpDataBehaviour)) },
            { "Shop/ShopItemInfoPopup", Root(typeof(ShopItemInfoPopup)) },
            // DiplomacyPopup.cs:18 opens it (the diplomacy buttons, SceneButtonsView.cs:122-124, ControlPanel.cs:200): its controller,
            // DiplomacyController, whose model the binding assembly makes (BaseTypeSceneController.cs:19) and whose OnDiplomacyClose
            // closes it (DiplomacyController.cs:617-620), and the relations screen, DiplomacyRelationsView, which no other window holds.
            { "Diplomacy/DiplomacyPopup", DiplomacyPopup },
            // AccountSettingsView2.cs:20 opens it (the profile's settings and avatar buttons, ProfileView2.cs:565, :638) on a tab of its
            // TabButtonsView, whose tabs follow AccountSettingsView2.Tabs (:21-30): the login and password (ChangePersonalInfoView), the
            // avatar (ChangeAvatarView) and the name (ChangeNameView). AccountSettingsBehaviour.cs:52 opens the name's view alone.
            { "Profile/ProfileAccountSettingsPopup", AccountSettingsPopup },
            { "Profile/ProfileChangeNamePopUp", Root(typeof(ChangeNameView)) },
            // VersionController.cs:58 shows the old-version notice (OldVersionPopup.cs:7) when the master config names a newer version;
            // its update button opens the update address (:10-14).
            { "OldVersionPopup", Root(typeof(OldVersionPopup)) },
            // SendExplorersPopUpDataBehaviour.cs:75 opens the deuterium confirmation with a OneTimePremiumPopUpData, the price and its
            // receiver (MissionConfig.cs:230-235), which reaches the data observer at its root (PopUpController.cs:305); the root passes
            // it on to its accept and cancel buttons (DataReferenceObserverBehaviour.cs:8-13; "." takes the parent's data,
            // DataBindingController.cs:74-77), data buttons that send onOneTimePremiumAcceptClick and onOneTimePremiumCancelClick to the
            // data's receiver (DataButtonObserverBehaviour.cs:91-95; SendExplorersPopUpDataBehaviour.cs:85, :96), and to the label of its
            // price, which no code reads but a bound label (PremiumPopUpData.cs:11-18): a label observer whose ".deuterium" takes that
            // field of the parent's data (BaseRecursiveDataTypeObserverBehaviour.cs:26-59, BaseDataTypeObserverBehaviour.cs:103-108) and
            // writes it to its label (LabelObserverBehaviour.cs:24-34).
            { "Premium/Deuterium_confirm", DeuteriumConfirm },
            // A supporter's debug button opens the debug object popup (BaseNavigationPanel.cs:186), whose inputs name what it turns off
            // or on (DisableGameObjectPopup.cs:9-10, 24-32).
            { "Debug/DisableGameObjectPopup", Root(typeof(DisableGameObjectPopup)) },
            // When the master config forces it, a player with a login is sent to the update link and one without sets a login and
            // password first (ForceLoginPassUpdateController.cs:22-31): both windows hold the view of its link and apply buttons
            // (ForceLoginPassUpdatePopupView.cs:14-28).
            { "Profile/ForceLinkUpdatePopup", Root(typeof(ForceLoginPassUpdatePopupView)) },
            { "Profile/ForceLoginPassUpdatePopup", Root(typeof(ForceLoginPassUpdatePopupView)) },
            // EventsQuestsView.cs:458 opens it; its events tab's controller takes the window's Instance when the tab is enabled
            // (EventsController.cs:61-75), which the window sets in its own OnEnable (EventsQuestsView.cs:116-117), so the
            // window's behaviour is at its root.
            { "EventsQuests/EventsQuests", Root(typeof(EventsQuestsView)) },
            // FractionConfigView.cs:222-238 opens it (a fraction's OnClick); the window lists the fraction's allies and enemies in fixed
            // slots, one for each of the most that a fraction of the fractions config has (FractionConfigView.cs:24, 30, 118-157;
            // FractionsConfig.cs:96-121).
            { "Fractions/FractionInfoPopup", FractionInfoPopup },
            // ProfileComponentBehaviour.cs:351 opens the gift choice; ChooseGiftView's OnEnable fills tab 0 (:354-360), and its tabs
            // are the friends', the enemies' and the holiday gifts, shown in its one table (:374-386, 397-405).
            { "Profile/ProfileChooseGiftPopUp", popup => TabButtons((Component)Scenes.Get(Placeholders.AddFilled(popup, typeof(ChooseGiftView)), "_tabs"), 3) },
        };

        // Prefabs that the client loads by path through DLC.Load (DLC.cs:189-191): from Resources under "<quality>/Full/", or from a
        // bundle by the path itself (StreamedAssetLoader.cs:22-28, 36-50, 59-67).
        static readonly Dictionary<string, Action<GameObject>> PrefabsByPath = new Dictionary<string, Action<GameObject>>
        {
            // BaseResourceContainer.cs:321-329: a building's workers, each a copy of the single worker, which plays a clip of the list of
            // its state and footprint (WorkersBunchView.cs:16-25, 57-109), one each; a worker's animation is its active child's
            // (WorkerHolderView.cs:9-13, WorkerView.cs:7).
            { "Buildings/Other/WorkersBunchHolder", WorkersBunchHolder },
            // BaseResourceContainer.cs:263-290: the scaffolding of a building under construction or upgrade, by its footprint,
            // which its Awake requires (ConstructionScaffoldingView.cs:21-27).
            { "Buildings/Other/Scaffolding1Hex", Scaffolding(BaseLogic.BuildingPositionType.SingleHex) },
            { "Buildings/Other/Scaffolding3Hex", Scaffolding(BaseLogic.BuildingPositionType.TripleHex) },
            { "Buildings/Other/Scaffolding7Hex", Scaffolding(BaseLogic.BuildingPositionType.SevenHex) },
        };

        // What a part holds wherever a prefab has it, by its type.
        static readonly Dictionary<Type, Action<Component>> PartsByType = new Dictionary<Type, Action<Component>>
        {
            // A ship's "fixed 13 weapon slots" each go under their own parent (ShipViewNotBattle.cs:501-510).
            { typeof(ShipViewNotBattle), ship => Scenes.Set(ship, "_slotViewParents", Children(ship, "Slot", 13)) },
            // The shop shows its storage with isInShop (ShopView2.cs:266), whose slots are ShopSlotViews (StorageView.cs:1008-1014).
            { typeof(ShopView2), ShopStorage },
            // The mail window's slider holds a page for each of its sub-windows, in their order (MailPopupView.cs:14-21,
            // 190-197; ContentSlider.cs:59-68).
            { typeof(MailPopupView), MailPages },
            // An asteroid's hexes: line 0 is the centre hex, line L (up to MAP_MAX_LINES - 1) has L * 6 (Hexagon.cs:46-52,
            // 142-215); HexBuilder.Start finds the first two (HexBuilder.cs:654-658). Each holds its neighbours (Hexagon.cs:13-14),
            // which placing a three-hex building reads (HexBuilder.cs:174-180) and no code computes at run time: as the client's
            // own method computes them (Hexagon.cs:142-215).
            { typeof(HexBuilder), Hexes },
            // A building's model has no animation of its own (BuildingView.cs:30-35): the clips that StartEndAnimationManager
            // plays are named by the kinds of it (BuildingAnimationManager.cs:8-12), and art is missing.
            { typeof(BuildingView), view => NoPart(view, "_animationView") },
            // A building's status icons: the three slots that SetState fills in the order pause, overlimit, queue, all three
            // when each is shown (BuildingStatusIcon.cs:20-21, 27-44).
            { typeof(BuildingStatusIcon), icons => Scenes.Set(icons, "_icons", Parts<UISprite>(icons, "Icon", 3)) },
            // A tab control shows its first panel at its start and on each enable (UITabControl.cs:63-69, 79-81); the captain
            // window opens on its armory tab or its statistics tab, 0 or 3 of its four (CaptainPopup.cs:131-168).
            { typeof(UITabControl), tabs => Panels(tabs, 1) },
            { typeof(CaptainPopup), popup => Panels((Component)Scenes.Get(popup, "_tabButtons"), 4) },
            // Sliders that hold a page for each of their indices, in order: the missions' headers and details
            // (MissionsPopup.cs:15-16, 537, 569), the quests' lists and the quest, event and text details (EventsQuestsView.cs:22-25,
            // 562, 585, 602); a slide reads both pages (ContentSlider.cs:129-130). The events tab holds the events' controller, which
            // takes the window's Instance as it is enabled, lists the player's events and writes the window's total
            // (EventsController.cs:61-86, 143-212; EventsQuestsView.cs:54, 247-253). The quest details tell the window's quests tab
            // of their toggle, as the list's quests do (QuestView.cs:77, 917; EventsQuestsView.cs:55, 71).
            { typeof(MissionsPopup), popup => Pages(popup, "_slider", "Headers", "Details") },
            { typeof(EventsQuestsView), view =>
                {
                    Pages(view, "_contentSlider", "Lists", "QuestDetails", "EventDetails", "TextDetails");
                    Placeholders.AddFilled(((EventsQuestsView)view).EventsTab, typeof(AstroLords.UI.Events.EventsController));
                    Holder((Component)Scenes.Get(view, "_questDetails"), "QuestsTabViewObject", ((EventsQuestsView)view).QuestsTab);
                } },
            // A quest's progress bars, one for each that its data gives, the rest disabled (QuestView.cs:121, 1118-1139; QuestModel.cs:
            // 242-279); its layout marks three (QuestView.cs:302).
            { typeof(QuestView), view => Scenes.Set(view, "_progessbars", Parts<ProgressbarView>(view, "Progressbar", 3)) },
            // The login and password view slides between its four contents in the order of its ContentTypes (ChangePersonalInfoView.cs:13-19,
            // 71, 111-129).
            { typeof(ChangePersonalInfoView), view => Pages(view, "_contentSlider", "Overview", "SetLogin", "ChangePass", "ChangeMail") },
            // Building buffs and a card's shown without a predicate (UIBuildWindow.cs:229, SwitchableBuildingView.cs:266,
            // SetUnsetCardPopup.cs:120) have no total limit line, which is read from the predicate (BuffsView.cs:99-104) and which
            // none gives (BuffConfig.cs:679-681). The build window's production item expands through its button tween's target,
            // which holds a tweener (UIBuildWindow.cs:176-181); the code names no kind of it: it is the UI kit's scale tween.
            { typeof(UIBuildWindow), BuildWindow },
            { typeof(AstroLords.Buildings.View.SwitchableBuildingView), BuffsWithoutTotalLimit },
            { typeof(SetUnsetCardPopup), popup => NoPart((Component)Scenes.Get(popup, "_buffs"), "_totalLimit") },
            // A drop-down list's items open in a tweener, which its Awake and its opening move (PopupListWithIcons.cs:70-73,
            // 432-436, which names the TweenPosition), unless it opens the selection popup instead.
            { typeof(PopupListWithIcons), ListTweener },
            { typeof(BitwisePopupList), ListTweener },
            // Parts that refer to the object that holds them: the desktop chat's view opens and closes it (ChatView.cs:119-125,
            // 269); a quest of the list tells its tab of its toggle (QuestView.cs:917); a tree item's drop hands the item to the
            // tree's drag handler (ScienceItemDragging.cs:44), which redraws the tree (ScienceDragging.cs:26).
            { typeof(ChatDesktopView), desktop => Holder((Component)Scenes.Get(desktop, "_view"), "_desktopView", desktop) },
            { typeof(QuestsTabView), QuestsTab },
            { typeof(ScienceItemView), view => Holder((Component)Scenes.Get(view, "_dragging"), "_view", view) },
            // A building's info shows one block at a time, all switched off before one is shown (CurrentBuildingInfoContent.cs:5-7,
            // 64-133): in the prefab they are off, as a panel's rows read the building that the popup's Init sets only after its parts
            // are enabled (BuildingBuffView.cs:41; BuildingPopup.cs:57-59, 76). Each block shown holds the panel of its kind, which
            // lists its rows in its OnEnable: a mine's crystal production (FilteredCrystalsProductionPanel.cs:37-95), the weapon
            // production of the weapon support (FilteredWeaponProductionPanel.cs:36-94), a power plant's consumers
            // (FilteredEnergyConsumptionPanel.cs:24-55) and the starbase support's bonuses, the one FilteredBuffsPanel, which the
            // content also refreshes (StarbaseSupportFilteredBuffsPanel.cs:14, 27-88; CurrentBuildingInfoContent.cs:34, 191-196).
            // The nano block is never shown (CurrentBuildingInfoContent.cs:181-185 has no caller).
            { typeof(CurrentBuildingInfoContent), BuildingInfoPanels },
            // A building buff row fills a value label and an icon for each buff of its source, the first on Show and the others as
            // a panel adds them to the row of their source (BuildingBuffView.cs:16-17, 58, 63-94; FilteredPanel.cs:35-43): two, the
            // starbase's health and weapon bonuses that the starbase support shows (StarbaseSupportFilteredBuffsPanel.cs:50-71).
            { typeof(AstroLords.Buildings.View.BuildingBuffView), BuffRow },
            // A factory shows a product and a conveyor for each conveyor slot of its last level and a level lock for each slot
            // after the first (FactoryView.cs:19-21, 45-75, 85-94): as many as the most slots of a production building of the
            // buildings config (BuildingModelDeserializer.cs:46-52). Its detail buttons are optional (FactoryView.cs:70, 90).
            { typeof(AstroLords.Buildings.View.FactoryView), FactorySlots },
            // The branch chooser: a button and a title for each of its three branch clicks, in their order (BuildingChooseBranchView.cs:
            // 31-33, 109-137, 140-151; the building and at most two branches, BuildingUpgradeIcons.cs:11-21); a title's parent shows it
            // when there are two or more to choose from (BuildingChooseBranchView.cs:118), so each title has a parent of its own.
            { typeof(AstroLords.Buildings.View.BuildingChooseBranchView), BranchButtons },
            // The upgrade icons of a branching building: one for each branch that the chooser shows (BuildingUpgradeIconsRow.cs:9, 17-31).
            { typeof(AstroLords.Buildings.View.BuildingUpgradeIconsRow), row => Scenes.Set(row, "_branchViews",
                Parts<AstroLords.Buildings.View.BuildingUpgradeIconWithLevels>(row, "Branch", 3)) },
            // A ship's presets: a slot whose index is its place in the list (PresetsView.cs:11, 28-36); no code fixes their number.
            { typeof(PresetsView), view => Scenes.Set(view, "_presets", Parts<PresetItemView>(view, "Preset", 1)) },
            // A replay team's ship views: a starbase's or boss's large view takes the first two, the others one per ship, the last
            // giving way to the "too many" mark (ReplayTeamView.cs:39, 92-122); no code fixes their number: two and one ship.
            { typeof(ReplayTeamView), team => Scenes.Set(team, "_shipViews", Parts<ReplayShipView>(team, "Ship", 3)) },
            // An avatar's clan badge shows the clan's name (AvatarView.cs:51, 296-301; ClanView.cs:80-82): it holds none of the clan
            // window's parts that its null checks leave out, its members' counts, list and rows and the leave and dismiss buttons, which
            // read the player's own membership (ClanView.cs:86-119).
            { typeof(AvatarView), avatar => ClanBadge((Component)Scenes.Get(avatar, "_clanView")) },
            // The diplomacy window's fractions part, which its controller covers while the configs keep fractions under development
            // (DiplomacyController.cs:624-631), shows the player's fraction, its attack aftereffects and its change button, the only
            // opener of the change window (FractionView.cs:14-15, 53-132; ChangeFractionView.cs:26-28); no code makes it.
            { typeof(DiplomacyController), controller => Part<AstroLords.Fractions.FractionView>(controller, "Fraction") },
        };

        public static void Contents(string path, GameObject prefab)
        {
            foreach (var asset in PrefabsByPath)
                if (path == asset.Key || path.EndsWith("/Full/" + asset.Key, StringComparison.Ordinal)) asset.Value(prefab);
            foreach (var ui in new[] { PopUpController.DesktopUIPath, PopUpController.MobileUIPath })
            {
                Action<GameObject> contents;
                if (path.StartsWith(ui, StringComparison.Ordinal) && Popups.TryGetValue(path.Substring(ui.Length), out contents))
                    contents(prefab);
            }
        }

        public static void PartContents(Component part)
        {
            Action<Component> contents;
            if (PartsByType.TryGetValue(part.GetType(), out contents)) contents(part);
        }

        static Action<GameObject> Root(Type type)
        {
            return popup => Placeholders.AddFilled(popup, type);
        }

        // The login tab holds the list of sign-in methods to link, which no line places: it is the account window's (its controller,
        // AccountSettingsController, and the link and unlink of its items, AuthTypeLinkingView.cs:42, 72). Its item is the one method
        // that the linking takes, STEAM (AccountSettingsController.cs:414-420), shown where the master config allows it
        // (AuthTypesLinkingView.cs:40-55).
        static void AccountSettingsPopup(GameObject popup)
        {
            Tabs((Component)Scenes.Get(Placeholders.AddFilled(popup, typeof(AccountSettingsView2)), "_tabs"),
                popup, typeof(ChangePersonalInfoView), typeof(ChangeAvatarView), typeof(ChangeNameView));
            var linking = Part<AuthTypesLinkingView>(Child(popup.transform, "Content0").transform, "Linking");
            var steam = Part<AuthTypeLinkingView>(linking, "STEAM");
            Scenes.Set(steam, "_auth", Assets.Scripts.AstroLords.Config.AuthType.STEAM);
            Scenes.Set(linking, "_authItems", new List<AuthTypeLinkingView> { steam });
        }

        static void SciencePopup(GameObject popup)
        {
            var tree = Placeholders.AddFilled(popup, typeof(ScienceViewPopup));
            foreach (var dragging in tree.GetComponentsInChildren<ScienceDragging>(true)) Holder(dragging, "_view", tree);
        }

        // Its item is dragged nowhere: the drag handler's view and drop targets are the tree's (ScienceDragging.cs:14-20),
        // and an item view may have none (ScienceItemView.cs:338-341).
        static void ScienceInfoPopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(ScienceItemView));
            Scenes.Set(view, "_shortView", false);
            NoPart(view, "_dragging");
        }

        // The tab's list is made of copies of its quest view (QuestsTabView.cs:276-280), not by a dynamic panel's content view
        // (QuestsTabView.cs:266-273), which no class of the client is (IDynamicContentView). Its endless scroll gives a page of
        // _pageSize quests a view each (AppUtils.cs:538-547); the page is that of the window's other list, its events
        // (EventsTableObserverBuilder.cs:17-18, whose items the window details, EventsQuestsView.cs:73).
        static void QuestsTab(Component tab)
        {
            Holder(((QuestsTabView)tab).QuestViewPrefab, "QuestsTabViewObject", tab);
            NoPart(tab, "DynamicContentPanel");
            Scenes.Set(tab, "_pageSize", 5);
        }

        // The relations screen starts at item size 1 and indexes its item prefabs (DiplomacyRelationView) and its scale values by
        // the size (DiplomacyRelationsView.cs:57-63, 105-109, 162-164, 321-326): two sizes, the smaller one's positions drawn closer.
        // Each group's position list holds a position for each slot that UpdateView places in it (:445-641): the slots that the
        // diplomacy config gives, a locked one for each level of the group's science (:352, :383, :409) and one to buy more (:355,
        // :385, :410), and in the unions' group the offers in and out that the config allows, placed after the unions (:343-356,
        // :477-483); the aggressions, which no config limits (:427-429), as many as the largest. Its - and + buttons send
        // OnMinusClicked and OnPlusClicked (:201-209, 320-322), which no code line calls: the buttons' messages.
        static void DiplomacyPopup(GameObject popup)
        {
            Placeholders.AddFilled(popup, typeof(DiplomacyController));
            var view = Part<DiplomacyRelationsView>(popup.transform, "Relations");
            Scenes.Set(view, "_itemPrefabsBySizes", Parts<DiplomacyRelationView>(view, "Item", 2));
            Scenes.Set(view, "_scaleValues", new List<float> { 0.5f, 1f });
            int unions = Slots(DiplomacyConfig.Instance.unionsNumLimit + DiplomacyConfig.Instance.inputUnionOffersNumLimit
                + DiplomacyConfig.Instance.outputUnionOffersNumLimit, ScienceConfig.UnionsScienceName);
            int raids = Slots(DiplomacyConfig.Instance.raidSlotsLimit, ScienceConfig.PirateRaidsScienceName);
            int espionages = Slots(DiplomacyConfig.Instance.warSlotsLimit, ScienceConfig.EspionageScienceName);
            Positions(view, "_unionPositions", unions);
            Positions(view, "_pirateRaidPositions", raids);
            Positions(view, "_espionagePositions", espionages);
            Positions(view, "_agressionPositions", Math.Max(unions, Math.Max(raids, espionages)));
            ButtonMessage((Component)Scenes.Get(view, "_minusButton"), view, "OnMinusClicked");
            ButtonMessage((Component)Scenes.Get(view, "_plusButton"), view, "OnPlusClicked");
        }

        static int Slots(int limit, string science)
        {
            return limit + ScienceService.GetScience(science).maxLevel + 1;
        }

        static void Positions(Component view, string group, int count)
        {
            Scenes.Set(view, group, Children(view, group, count).ConvertAll(position => position.transform));
        }

        static void DeuteriumConfirm(GameObject popup)
        {
            Placeholders.AddFilled(popup, typeof(DataReferenceObserverBehaviour));
            DataButton(popup, "Accept", "onOneTimePremiumAcceptClick");
            DataButton(popup, "Cancel", "onOneTimePremiumCancelClick");
            Scenes.Set(Child(popup.transform, "Price").AddComponent<LabelObserverBehaviour>(), "EventName", ".deuterium");
        }

        // A button that sends a message with the data that its parent passes on.
        static void DataButton(GameObject popup, string name, string method)
        {
            var button = Child(popup.transform, name).AddComponent<DataButtonObserverBehaviour>();
            Scenes.Set(button, "EventName", ".");
            button.functionName = method;
        }

        static void TritiumConverterPopup(GameObject popup)
        {
            var converter = Placeholders.AddFilled(popup, typeof(TritiumConverter));
            var router = Placeholders.AddFilled<InputChangedRouter>(((Component)Scenes.Get(converter, "_tritiumInput")).gameObject);
            router._target = popup;
            router._functionName = "OnInputChanged";
        }

        // The view reads a day's state for each of its 5 days, the activate button of each day from the second on
        // (DailyPrizeView.cs:356, 612-615, 856-873), and a grid for each of its 5 slot machines (DailyPrizeView.cs:354, 639-650).
        // Its multiplier's blocks light in turn, those of the first half failing and the others succeeding (DailyPrizeView.cs:
        // 1100-1172); no code fixes their number: one of each.
        static void DailyPrizePopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(DailyPrizeView));
            Scenes.Set(view, "dayStateLabel", Parts<UILabel>(view, "DayLabel", 5));
            Scenes.Set(view, "dayStateBlackout", Parts<UISprite>(view, "DayBlackout", 5));
            Scenes.Set(view, "dayStateShineness", Parts<UISprite>(view, "DayShine", 5));
            Scenes.Set(view, "dayStateEmptyCellSprite", Parts<UISprite>(view, "DayEmpty", 5));
            Scenes.Set(view, "dayActivateButton", Children(view, "DayActivate", 4));
            Scenes.Set(view, "dayStateActivateButtons", Parts<Collider>(view, "DayActivateCollider", 4));
            Scenes.Set(view, "_slotParentGrids", Parts<UIGrid>(view, "Slot", 5));
            Scenes.Set(view, "_blocks", Parts<UISprite>(view, "Block", 2));
        }

        // The view reads only the icon at a position by class, one for each of the 7 captain classes that it
        // offers (HireLordView.cs:49-57, 154-156).
        static void HireLordPopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(HireLordView));
            Scenes.Set(view, "_lordsPositionsIcons", Parts<UISprite>(view, "LordIcon", 7));
        }

        static void BuildingInfoPanels(Component info)
        {
            foreach (var block in new[] { "EnergyProduction", "MineCrystalProduction", "Science", "Academy", "MDIWeaponryProduction",
                "StarbaseSupportInfo", "NanoProduction", "ArmoryInfo", "MinibotsWarehouseInfo" })
                ((GameObject)Scenes.Get(info, block)).SetActive(false);
            Part<FilteredCrystalsProductionPanel>(((GameObject)Scenes.Get(info, "MineCrystalProduction")).transform, "Panel");
            Part<FilteredWeaponProductionPanel>(((GameObject)Scenes.Get(info, "MDIWeaponryProduction")).transform, "Panel");
            Part<FilteredEnergyConsumptionPanel>(((GameObject)Scenes.Get(info, "EnergyProduction")).transform, "Panel");
            Scenes.Set(info, "_buffsPanels", new List<FilteredBuffsPanel> {
                Part<StarbaseSupportFilteredBuffsPanel>(((GameObject)Scenes.Get(info, "StarbaseSupportInfo")).transform, "Panel") });
        }

        static void BuffRow(Component row)
        {
            Scenes.Set(row, "_valueLabels", Parts<UILabel>(row, "Value", 2));
            Scenes.Set(row, "_displayedEntityTypePics", Parts<UISprite>(row, "Pic", 2));
        }

        static void FactorySlots(Component factory)
        {
            int slots = 0;
            foreach (var config in Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingsListCopy())
                if (config.IsProductionBuilding && config.BuildingType != EntityType.MainBuilding)
                    slots = Math.Max(slots, config.GetLevelConfig(config.MaxLevel).ConveyorSlots.Count);
            Scenes.Set(factory, "_conveyorViews", Parts<AstroLords.Buildings.View.ConveyorView>(factory, "Conveyor", slots));
            Scenes.Set(factory, "_productViews", Parts<AstroLords.Buildings.View.ProductInfoView>(factory, "Product", slots));
            Scenes.Set(factory, "_levelLocks", Children(factory, "LevelLock", Math.Max(0, slots - 1)));
        }

        static void BranchButtons(Component view)
        {
            Scenes.Set(view, "_branchButtons", Parts<AstroLords.Buildings.View.BuildingBranchButton>(view, "Branch", 3));
            var titles = new List<UILabel>();
            foreach (var parent in Children(view, "BranchTitle", 3)) titles.Add(Part<UILabel>(parent.transform, "Title"));
            Scenes.Set(view, "_branchTitles", titles);
        }

        static void FractionInfoPopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(AstroLords.Fractions.FractionConfigView));
            int allies = 0, enemies = 0;
            foreach (var fraction in AstroLords.Fractions.FractionsConfig.Instance.Fractions.Values)
            {
                allies = Math.Max(allies, fraction.Union.Count);
                enemies = Math.Max(enemies, fraction.War.Count);
            }
            Scenes.Set(view, "_alliancesViews", Parts<AstroLords.Fractions.FractionConfigView>(view, "Ally", allies));
            Scenes.Set(view, "_warViews", Parts<AstroLords.Fractions.FractionConfigView>(view, "Enemy", enemies));
        }

        static void WorkersBunchHolder(GameObject holder)
        {
            var view = Placeholders.AddFilled(holder, typeof(WorkersBunchView));
            foreach (var clips in new[] { "_working1Hex", "_working3Hex", "_working7Hex", "_idle7Hex" })
                Scenes.Set(view, clips, new List<AnimationClip> { (AnimationClip)Placeholders.Blank(typeof(AnimationClip), clips, null) });
            Part<WorkerView>((Component)Scenes.Get(view, "_singleWorkerPrefab"), "Worker");
        }

        static void PremiumServicesPopup(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(PremiumServicesView));
            ActivatedItem((Component)Scenes.Get(view, "_globalTab"), typeof(PremiumServiceGlobalItemView));
            ActivatedItem((Component)Scenes.Get(view, "_localTab"), typeof(PremiumServiceLocalItemView));
            ListReceiver((Component)Scenes.Get(view, "_accountTab"), "_intervalCombobox", "OnIntervalSelectionChanged");
        }

        static void ActivatedItem(Component tab, Type item)
        {
            NoPart(tab, "_activatedItemPrefab");
            Scenes.Set(tab, "_activatedItemPrefab", Placeholders.AddFilled(Child(tab, "ActivatedItem"), item));
        }

        static void StarbaseWindow(GameObject popup)
        {
            var view = Placeholders.AddFilled(popup, typeof(StarbasePopup));
            Scenes.Set(view, "_mainInfoViews", Parts<StarbaseMainInfo>(popup.transform, "MainInfo", 1));
            var tabs = (Component)Scenes.Get(view, "_tabButtons");
            Panels(tabs, 3);
            var buttons = Parts<UIEventListener>(tabs, "Tab", 3);
            Scenes.Set(tabs, "_tab_buttons", buttons);
            ButtonMessage(buttons[1], view, "OnCardsTabShown");
            ButtonMessage(buttons[2], view, "OnRadarsTabShown");
        }

        static Action<GameObject> Scaffolding(BaseLogic.BuildingPositionType footprint)
        {
            return scaffolding => Scenes.Set(Placeholders.AddFilled(scaffolding, typeof(ConstructionScaffoldingView)), "_positionType", footprint);
        }

        static void ClanBadge(Component badge)
        {
            if (badge == null) return;
            foreach (var part in new[] { "_membersCount", "_invitesCount", "_memberViewPrefab", "_invitationViewPrefab", "_membersParent",
                "_leaveClanButton", "_dismissClanButton" })
                NoPart(badge, part);
        }

        static void ShopStorage(Component shop)
        {
            var storage = (Component)Scenes.Get(shop, "_storage");
            NoPart(storage, "_countableItemViewPrefab");
            Scenes.Set(storage, "_countableItemViewPrefab", Placeholders.Blank(typeof(ShopSlotView), "ShopSlot", null));
        }

        static void MailPages(Component view)
        {
            var pages = new List<Transform>();
            foreach (var subWindow in new[] { "_dialogsListView", "_dialogView", "_contactsView", "_writeMessageView", "_savedView" })
                pages.Add(((Component)Scenes.Get(view, subWindow)).transform);
            Scenes.Set(Scenes.Get(view, "_contentSlider"), "_contents", pages);
        }

        static void Hexes(Component builder)
        {
            var hexes = new List<Hexagon>();
            for (int line = 0; line < 6; line++)
                for (int position = 0; position < Math.Max(1, line * 6); position++)
                {
                    var hex = Part<Hexagon>(builder, "Hex" + line + "_" + position);
                    Scenes.Set(hex, "line", line);
                    Scenes.Set(hex, "linePosition", position);
                    hexes.Add(hex);
                }
            Scenes.Set(builder, "_hexes", hexes);
            foreach (var hex in hexes) hex.CalculateNeighbours((HexBuilder)builder);
        }

        static void Pages(Component owner, string slider, params string[] pages)
        {
            var slides = (Component)Scenes.Get(owner, slider);
            Scenes.Set(slides, "_contents", new List<Transform>(Array.ConvertAll(pages, page => Child(slides, page).transform)));
        }

        // A TabButtonsView's tabs, in order, each with its button and, where the code names one, its content (TabButtonsView.cs:11-17,
        // 84-97), a part of the window.
        static void Tabs(Component tabs, GameObject window, params Type[] contents)
        {
            var list = new List<TabButtonsView.Tab>();
            for (int i = 0; i < contents.Length; i++)
                list.Add(new TabButtonsView.Tab { Button = Part<UIEventListener>(tabs, "Tab" + i),
                    Content = contents[i] == null ? null : Placeholders.AddFilled(Child(window.transform, "Content" + i), contents[i]).gameObject });
            Scenes.Set(tabs, "_tabs", list);
        }

        // Tabs whose content the window shows in its own parts: a button each.
        static void TabButtons(Component tabs, int count)
        {
            Tabs(tabs, null, new Type[count]);
        }

        static void Panels(Component tabs, int count)
        {
            Scenes.Set(tabs, "_panels", Children(tabs, "Panel", count));
        }

        static void BuffsWithoutTotalLimit(Component view)
        {
            NoPart((Component)Scenes.Get(view, "_buffsView"), "_totalLimit");
        }

        static void BuildWindow(Component window)
        {
            BuffsWithoutTotalLimit(window);
            var item = (Component)Scenes.Get(window, "_itemPrefabProduction");
            Placeholders.AddFilled(Placeholders.AddFilled<UIButtonTween>(item.gameObject).tweenTarget, typeof(TweenScale));
        }

        static void ListTweener(Component list)
        {
            if (!(bool)Scenes.Get(list, "_useSelectionPopup")) Scenes.Set(list, "_popupList", Part<TweenPosition>(list, "PopupList"));
        }

        // A button that sends its click to a method of the window's, by its name (the UI kit's button message).
        static void ButtonMessage(Component button, Component target, string method)
        {
            var message = button.gameObject.AddComponent<UIButtonMessage>();
            message.target = target.gameObject;
            message.functionName = method;
        }

        // A drop-down list of the view's that sends its selection to a method of the view's, by its name (PopupListWithIcons.cs:
        // 19-21, 362-364).
        static void ListReceiver(Component view, string list, string method)
        {
            var popupList = (Component)Scenes.Get(view, list);
            NoPart(popupList, "_eventReceiver");
            Scenes.Set(popupList, "_eventReceiver", view.gameObject);
            Scenes.Set(popupList, "_functionName", method);
        }

        // A part's field that the prefab points at the object holding the part (or at another part of it), in place of the blank
        // one of its own.
        static void Holder(Component part, string field, Component holder)
        {
            if (part == null) return;
            NoPart(part, field);
            Scenes.Set(part, field, holder);
        }

        // A part that the fill made for a field and the prefab doesn't hold.
        internal static void NoPart(Component owner, string field)
        {
            var part = Scenes.Get(owner, field);
            var go = part as GameObject ?? (part is Component ? ((Component)part).gameObject : null);
            if (go != null) UnityEngine.Object.DestroyImmediate(go);
            Scenes.Set(owner, field, null);
        }

        // A blank child of the object, made where the object is (in a scene or in a prefab), as the placeholders make
        // one when it is asked for (Transform.Find).
        static GameObject Child(Component owner, string name)
        {
            return owner.transform.Find(name).gameObject;
        }

        internal static List<GameObject> Children(Component owner, string name, int count)
        {
            var list = new List<GameObject>();
            for (int i = 0; i < count; i++) list.Add(Child(owner, name + i));
            return list;
        }

        static T Part<T>(Component owner, string name) where T : Component
        {
            return (T)Placeholders.AddFilled(Child(owner, name), typeof(T));
        }

        static List<T> Parts<T>(Component owner, string name, int count) where T : Component
        {
            var list = new List<T>();
            for (int i = 0; i < count; i++) list.Add(Part<T>(owner, name + i));
            return list;
        }
    }
}
