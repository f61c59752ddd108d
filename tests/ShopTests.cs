using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Premium.Controller;
using AstroLords.Shop;
using AstroLords.UI.DailyPrize;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    // The server time is one static clock that the player loop moves on: tests that set it run apart.
    [Collection("PlayerLoop")]
    public class ShopTests
    {
        [Fact]
        public void DurableServiceIsActiveBeforeItsEndTimeAndNotAfterItNorWhileSuspended()
        {
            var service = new DurablePremiumService(ServerData.Json("{\"name\":\"PREMIUM\",\"id\":3,\"endTime\":5000,\"autoprolong\":true,\"suspend\":false}"));
            IDurablePremiumServiceControllable control = service;

            AppGlobalVariables.SyncWithServerTime(4000);
            Assert.True(service.Active);
            control.SetSuspended(true);
            Assert.False(service.Active);
            control.SetSuspended(false);
            AppGlobalVariables.SyncWithServerTime(5001);
            Assert.False(service.Active);
        }

        [Fact]
        public void ProlongingAddsTheIntervalToTheLaterOfTheEndAndTheServerTime()
        {
            new PremiumServicesConfig(ServerData.Json("{\"intervals\":{\"MONTH\":1000},\"services\":{}}"));
            var service = new DurablePremiumService(ServerData.Json("{\"name\":\"PREMIUM\",\"id\":3,\"endTime\":5000,\"autoprolong\":false,\"suspend\":false}"));
            IDurablePremiumServiceControllable control = service;

            control.Prolong("MONTH", 4000);
            Assert.Equal(6000, service.EndTime);
            control.Prolong("MONTH", 9000);
            Assert.Equal(10000, service.EndTime);
        }

        // The premium window opens on its account tab, at the premium account's month price, and shows the week's once it is picked;
        // its global tab holds the pilot's unlimited chat, whose item suspends and resumes it, and offers the limits' services; the
        // replays' limit, met at a save, offers its service for its price.
        [Fact]
        public void ThePremiumWindowShowsItsTabsSuspendsAndResumesAServiceFromItsItemAndTheReplaysLimitOffersItsService()
        {
            // The pilot with the sign-in's premium services (BaseModel.cs:875), on the base, whose UI camera the interval list takes
            // (PopupListWithIcons.cs:419); the client's commands then wait for the test's answers.
            SignedInServer.Pilot(data =>
            {
                SignedInServer.LoadBase();
                ALNetwork.Disconnect();
                var window = PremiumServicesView.Show();
                var account = (PremiumAccountTabView)Frames.Part(window, "_accountTab");
                Assert.True(account.gameObject.activeSelf);
                Assert.Equal("30", ((UILabel)Frames.Part(account, "_price")).text);
                var intervals = (PopupListWithIcons)Frames.Part(account, "_intervalCombobox");
                int week = ((List<string>)Frames.Part(intervals, "_textsForPopup")).IndexOf(AstroLordsLocalization.getValue("PREMIUM_INTERVALS_WEEK"));
                intervals.OnItemClicked(((List<PopupListWithIconsItem>)Frames.Part(intervals, "_itemsInPopup"))[week].gameObject);
                Assert.Equal("10", ((UILabel)Frames.Part(account, "_price")).text);

                // The local tab has no service; the global tab lists the unlimited chat as an item and offers the two limits.
                window.OnLocalTabClicked();
                var local = (PremiumServicesTabView)Frames.Part(window, "_localTab");
                Assert.True(local.gameObject.activeSelf);
                Assert.False(account.gameObject.activeSelf);
                window.OnGlobalTabClicked();
                var global = (PremiumServicesTabView)Frames.Part(window, "_globalTab");
                Assert.False(local.gameObject.activeSelf);
                var item = Assert.Single(global.GetComponentsInChildren<PremiumServiceGlobalItemView>());
                Assert.Equal(new[] { "INCREASING_AUTO_PURCHASE_SLOTS_LIMIT", "INCREASING_BATTLE_REPLAY_LIMIT" },
                    global.GetComponentsInChildren<PremiumServicePropositionItemView>().Select(offer => (string)Frames.Part(offer, "_serviceName")).OrderBy(name => name));

                // The item's manage button opens the service's window, whose switch suspends it and resumes it once the server agrees.
                var chat = (DurablePremiumService)Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetServices("UNLIMITED_CHAT_MODE").Single();
                item.OnManageClicked();
                var manage = PopUpController.Instance.getLastActivePopUp().GetComponent<ManagePremiumServicePopup>();
                foreach (bool suspend in new[] { true, false })
                {
                    manage.OnSuspendChanged();
                    Assert.Equal(suspend, ServerData.Answer(ServerCommand.ChangePremiumServiceSuspendState, answer => { }).GetBool("suspend"));
                    Assert.Equal(suspend, chat.IsSuspended);
                    Assert.Equal(suspend, ((GameObject)Frames.Part(manage, "_off")).activeSelf);
                }
                PopUpController.Instance.closeAllPopups();

                // The market of the pilot's outpost, shown, which its market button opens (TradeController.cs:79-89), and whose one
                // auto-purchase slot (the player's buff) the server's market answer fills, offers the limit's service for its price at
                // its auto-purchase button (TradeUIController.cs:229-252).
                Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
                AstroLords.Buildings.View.BuildingPopup.OpenMarket();
                PlayerLoop.RunFrame();
                ServerData.Waiting<AstroLords.Commands.OortCloud.TradeGetMarketCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":" +
                    "[{\"baseId\":2,\"extraLots\":0,\"sellingLots\":[],\"lots\":[]," +
                    "\"autoPurchaseSlots\":[{\"id\":9,\"type\":600,\"price\":2,\"quantity\":10,\"purchasedQuantity\":0}]}]}"));
                ((AstroLords.UI.Oort.TradeUIController)Frames.Part(AstroLords.UI.TradeController.Instance, "_uiController")).OnAddAutoPurchaseLotClick();
                Assert.Equal("5", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>(), "_price")).text);
                PopUpController.Instance.closeAllPopups();

                // A replay saved past the replays' limit (a replay's save button, BattleRepeatSlot.cs:177-216) offers the limit's service
                // on the global tab, for its price.
                BattleRepeatSlot.OnSaveRepeatPressed("replay1");
                var name = PopUpController.Instance.getLastActivePopUp().GetComponent<InputStringPopup>();
                ((UIInput)Frames.Part(name, "_input")).label.text = "duel";
                name.OnApplyClick();
                ServerData.Answer(ServerCommand.ProfileSaveBattleRepeat, answer =>
                {
                    answer.SetBool("success", false);
                    answer.SetString("error", "BATTLE_REPEAT_LIMIT");
                });
                var offer = Object.FindObjectOfType<SpendingConfirmationPopup>();
                Assert.Equal("5", ((UILabel)Frames.Part(offer, "_price")).text);
                Assert.True(((PremiumServicesTabView)Frames.Part(Object.FindObjectOfType<PremiumServicesView>(), "_globalTab")).gameObject.activeSelf);
            });
        }

        // The new player without its unlimited chat is offered it on the premium window's global tab; the offer's window, confirmed,
        // asks the server to activate it for its first interval, the month, and only the offer's window closes: the premium window
        // stays open below it (ManagePremiumServicePopup.OnOkPressed, CallResponseAction).
        [Fact]
        public void AnOfferedServiceConfirmedInItsWindowIsActivatedAndThePremiumWindowStaysOpen()
        {
            SignedInServer.Windows(data =>
            {
                SignedInServer.LoadBase();
                ALNetwork.Disconnect();
                SignedInServer.InitPremiumServices(data);
                var window = PremiumServicesView.Show();
                window.OnGlobalTabClicked();
                ((PremiumServicesTabView)Frames.Part(window, "_globalTab")).GetComponentsInChildren<PremiumServicePropositionItemView>()
                    .Single(offer => (string)Frames.Part(offer, "_serviceName") == "UNLIMITED_CHAT_MODE").OnManageClicked();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ManagePremiumServicePopup>().OnOkPressed();

                CommandData request = ServerData.Answer(ServerCommand.ActivatePremiumService, answer => answer.SetCommandData("premiumService",
                    ServerData.Json("{\"id\":2,\"name\":\"UNLIMITED_CHAT_MODE\",\"endTime\":4070908800000,\"autoprolong\":false,\"suspend\":false}")));
                Assert.Equal("UNLIMITED_CHAT_MODE", request.GetString("name"));
                Assert.Equal("MONTH", request.GetString("intervalName"));
                Assert.Same(window.gameObject, PopUpController.Instance.getLastActivePopUp());
            }, player => player.SetArray("premiumServices", new System.Collections.ArrayList()));
        }

        // The daily prize, shown at sign-in on the base, rolls and stops; it is rolled again for its price, moved to the next day
        // for that day's price, rolled, multiplied x2 for its price and collected, which gives the multiplied prizes.
        [Fact]
        public void TheDailyPrizeRollsStopsIsRolledAgainMovedToTheNextDayMultipliedAndCollected()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // The base, whose UI camera the window's sounds take (SoundController.cs:545); the client's commands then wait for the
                    // test's answers, given as the server would (the reroll and the next day come as the server's messages).
                    SignedInServer.LoadBase();
                    ALNetwork.Disconnect();
                    int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
                    int minerals = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1);
                    System.Func<int, string> slots = amount => "\"dailyGiftSlots\":[" + string.Join(",", Enumerable.Repeat(
                        "{\"resources\":{\"countables\":{\"MINERALS\":" + amount + "}}}", 5)) + "]";
                    System.Action<string> pay = price =>
                    {
                        var confirmation = PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>();
                        Assert.Equal(price, ((UILabel)Frames.Part(confirmation, "_price")).text);
                        confirmation.OnOkPressed();
                    };

                    // The sign-in hands the server's first day, with a prize in each slot, to the daily prize (BaseModel.cs:880-881), which
                    // is made once the player is logged in (DailyPrizeController.cs:45).
                    SignedInServer.SetLoggedIn(true);
                    DailyPrizeController.Instance.DeserializeDailyBonus(data.GetCommandData("dailyGiftSlotContent"));
                    SignedInServer.SetLoggedIn(false);
                    Frames.RunUntil(() => DailyPrizeView.Instance != null);
                    DailyPrizeView view = DailyPrizeView.Instance;
                    Assert.Equal("DailyPrize/DailyPrizePopup", PopUpController.Instance.getLastActivePopUp().name);

                    // The roll stops and shows the collect and roll-again buttons; rolled again for 1 deuterium, it stops again.
                    view.OnRollPressed();
                    Frames.RunUntil(() => view.collectButton.activeSelf);
                    view.OnRollAgainPressed();
                    pay("1");
                    ServerData.Push(ServerCommand.DailyBonusReroll, "{\"success\":true," + slots(6) + "}");
                    Assert.False(view.collectButton.activeSelf);
                    Frames.RunUntil(() => view.rerollButton.activeSelf);

                    // The next day opens for 2 deuterium with its own prizes, rolled in turn.
                    view.OnActivateNextSlotPressed();
                    pay("2");
                    ServerData.Push(ServerCommand.DailyBonusActivateNextDay, "{\"success\":true,\"day\":2," + slots(7) + "}");
                    Assert.True(view.rollButton.activeSelf);
                    view.OnRollPressed();
                    Frames.RunUntil(() => view.collectButton.activeSelf);

                    // The x2 multiplier, for 2 deuterium, succeeds: the window shows each prize doubled.
                    view.OnMultiplier0Pressed();
                    pay("2");
                    ServerData.Answer(ServerCommand.DailyGiftMultiply, answer => answer.SetBool("multiplied", true));
                    Frames.RunUntil(() => view.GetComponentsInChildren<DailyPrizeItemView>().Count(prize => ((UILabel)Frames.Part(prize, "_caption")).text == "14") == 5);

                    // Collected, the window closes and the player has the multiplied prizes, having paid 1, 2 and 2 deuterium.
                    view.OnCollectPressed();
                    ServerData.Answer(ServerCommand.DailyBonusCollect, answer => { });
                    Assert.False(DailyPrizeView.Opened);
                    Assert.Equal(minerals + 5 * 14, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
                    Assert.Equal(deuterium - 5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
                }
                finally
                {
                    SignedInServer.SetLoggedIn(false);
                    DailyPrizeController.OnLogout();
                }
            });
        }

        [Fact]
        public void TheShopWindowShowsTheServersLotsAndCardsBuysOneOfEachAndShowsItsSaleRefreshAndSurpriseBoxPrices()
        {
            SignedInServer.Windows(data =>
            {
                int minerals = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1);
                int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium, 1);

                // The shop asks for its lots; the server offers 10 minerals and, among the improvements, a card of each kind.
                ShopView2.Show();
                ServerData.Answer(ServerCommand.ShopGet, answer => answer.SetCommandData("shop", ServerData.Json(
                    "{\"basics\":[{\"sector\":1,\"lots\":[{\"id\":5,\"type\":\"MINERALS\",\"quantity\":10}]}],\"unique\":[],\"improves\":[{\"sector\":1,\"lots\":[" +
                    "{\"id\":6,\"type\":\"OFFICER\",\"name\":\"navigator\"},{\"id\":7,\"type\":\"ARTIFACT\",\"name\":\"compass\"},{\"id\":8,\"type\":\"IMPROVE\",\"name\":\"armor\"}]}]}")));
                PlayerLoop.RunFrame();
                var slot = ((List<ShopSlotView>)Frames.Part(ShopView2.Instance, "_shopItemViewsCountable")).Single();

                // Its slot opens the lot's window, whose button asks to spend 2 of the new player's 10 deuterium, and the purchase is sent.
                slot.OnClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ShopBuyLotPopup>().OnOkPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                CommandData request = ServerData.Answer(ServerCommand.ShopBuy, answer => answer.SetCommandData("resources", ServerData.Json("{\"countables\":{\"MINERALS\":10}}")));

                Assert.Equal(5, request.GetLong("lotId"));
                Assert.Equal(minerals + 10, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
                Assert.Equal(deuterium - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium, 1));

                // The base's microchip, pressed in the storage, is offered for sale at 3 credits.
                var storage = Frames.Part(ShopView2.Instance, "_storage");
                System.Func<string, EntityType, StorageSlotView> item = (list, type) =>
                    ((List<StorageSlotView>)Frames.Part(storage, list)).Single(view => view.gameObject.activeSelf && ((ShopLot)Frames.Part(view, "_lot")).Type == type);
                item("_slotViewsCountable", EntityType.Microchip).OnClick();
                Assert.Equal("3", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<ShopSellLotPopup>(), "_price")).text);
                PopUpController.Instance.closePopup();

                // Each tab shows its refresh price, 1, 2 and 3 deuterium, which the refresh button asks to spend.
                var refresh = (UILabel)Frames.Part(ShopView2.Instance, "_updatePrice");
                Assert.Equal("1", refresh.text);
                ShopView2.Instance.OnUniqueTabPressed();
                Assert.Equal("2", refresh.text);
                ShopView2.Instance.OnImprovesTabPressed();
                Assert.Equal("3", refresh.text);
                ShopView2.Instance.OnUpdateAssortmentPressed();
                Assert.Equal("3", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>(), "_price")).text);
                PopUpController.Instance.closePopup();

                // The improvements tab shows the cards at their prices, 5, 6 and 7 deuterium; the officer's purchase takes its 5.
                var cards = (List<ShopSlotView>)Frames.Part(ShopView2.Instance, "_shopItemViewsIdentifyable");
                Assert.Equal(new[] { "5", "6", "7" }, cards.Select(card => ((UILabel)Frames.Part(Frames.Part(card, "_priceView"), "_currencyPrice")).text));
                cards[0].OnClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ShopBuyLotPopup>().OnOkPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                ServerData.Answer(ServerCommand.ShopBuy, answer => answer.SetCommandData("resources", ServerData.Json("{\"identifiables\":{\"OFFICER\":[{\"id\":6,\"name\":\"navigator\"}]}}")));
                Assert.Equal(deuterium - 7, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium, 1));

                // The improvements tab's storage holds the player's surprise box, which opens for 4 deuterium.
                item("_slotViewsIdentifyable", EntityType.Surprise).OnActivateSurprizeClick();
                Assert.Equal("4", ((UILabel)Frames.Part(PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>(), "_price")).text);
            });
        }

        // A day after the shop's assortment was last updated, the game's update asks the server for the shop; when that answer is an
        // error, the next update asks again, and its answer brings the new assortment.
        [Fact]
        public void TheShopIsAskedForItsAssortmentAgainAfterAnUpdateThatFailed()
        {
            SignedInServer.Windows(data =>
            {
                try
                {
                    // On the base, signed in as BaseModel.OnLogin leaves it, the game controller updates the shop every frame
                    // (GameController.cs:81, 94-97); the client's commands then wait for the test's answers.
                    SignedInServer.LoadBase();
                    ALNetwork.Disconnect();
                    SignedInServer.InitPremiumServices(data);
                    SignedInServer.SetLoggedIn(true);
                    ServerData.Answer(ServerCommand.ShopGet, answer =>
                    {
                        answer.SetBool("success", false);
                        answer.SetString("error", "INTERNAL_ERROR");
                    });
                    long updated = AppGlobalVariables.ServerTick;
                    ServerData.Answer(ServerCommand.ShopGet, answer => answer.SetCommandData("shop",
                        ServerData.Json("{\"basics\":[],\"unique\":[],\"improves\":[],\"lastUpdateTime\":" + updated + "}")));
                    Assert.Equal(updated, ShopModel2.Instance.LastUpdateTime);
                }
                finally
                {
                    SignedInServer.SetLoggedIn(false);
                }
            }, player => player.GetCommandData("shop").SetLong("lastUpdateTime", AppGlobalVariables.ServerTick - ShopConfig.Instance.AssortmentUpdateInterval - 1));
        }

        [Fact]
        public void TritiumConverterShowsTheDeuteriumAtTheRateSendsTheConversionAndItsAnswerMovesTheCurrencies()
        {
            PlayerLoop.Reset();
            EnginePlayer.Scenes.Use();
            PopUpController.CreateInstance();
            PopUpController.Instance.PopupsInitedNotBetweenScene = true;
            new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            new GameObject("ui").AddComponent<UIRoot>();
            Entity.InitEntities();
            Buff.Init();
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.Tritium, 50);
            int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
            // The server's rate: 3 tritium to 1 deuterium.
            new ConfigCurrencyExchange(ServerData.Config("configCurrencyExchange.json"));
            // The connection stays closed: a sent command waits for its answer.
            new ALNetwork(new List<string> { "127.0.0.1" }, 9, 9, false);

            // The popup's prefab carries the converter; its input tells it of typing through a router.
            PaymentMethodSelection.ShowTritiumConverterPopup();
            GameObject popup = PopUpController.Instance.getLastActivePopUp();
            var converter = popup.GetComponent<TritiumConverter>();
            System.Func<string, Component> widget = name => (Component)typeof(TritiumConverter)
                .GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(converter);
            var input = (UIInput)widget("_tritiumInput");
            System.Func<IEnumerable<CommandData>> conversions = () =>
                ALNetwork.CommandsUnderWaiting.Where(c => c.GetServerCommand() == ServerCommand.ConverTritiumToDeuterium).ToList();
            try
            {
                PlayerLoop.RunFrame();
                input.selected = true;
                input.gameObject.SendMessage("OnInput", "30");
                Assert.Equal("10", ((UILabel)widget("_deuteriumLabel")).text);

                widget("_convertButton").gameObject.SendMessage("OnClick");
                Frames.RunUntil(() => conversions().Any());
                CommandData request = conversions().Single();
                Assert.Equal(30, request.GetInt("tritium"));
                NetworkCommandsProcessor.Instance.ProcessServerCommand(ServerData.Json("{\"cmd\":" + (int)ServerCommand.ConverTritiumToDeuterium +
                    ",\"messageId\":\"" + request.GetString("messageId") + "\",\"success\":true}"), request);
                Assert.Equal(20, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium));
                Assert.Equal(deuterium + 10, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

                // 30 again is more than the 20 left: refused with the shortage popup, nothing sent.
                widget("_convertButton").gameObject.SendMessage("OnClick");
                PlayerLoop.RunFrame();
                Assert.Equal("General/PlayThroughPopup", PopUpController.Instance.getLastActivePopUp().name);
                Assert.Single(conversions());
                Assert.Equal(20, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium));
            }
            finally
            {
                Object.Destroy(popup);
                PlayerLoop.RunFrame();
                ALNetwork.Disconnect();
            }
        }
    }
}
