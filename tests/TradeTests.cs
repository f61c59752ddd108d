using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Buildings.View;
using AstroLords.Commands;
using AstroLords.Commands.Auction;
using AstroLords.Commands.OortCloud;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Auction;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class TradeTests
    {
        static void Pilot()
        {
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
        }

        /// <summary>
        /// The pilot's outpost (base 2), which has the pilot's market, shown (BaseModel.SelectBase) and its market button pressed
        /// (BuildingPopup.OpenMarket, which opens the window for the shown base's market, TradeController.cs:79-89); the window asks
        /// for the markets of the player's bases, and the outpost's comes with the lots given.
        /// </summary>
        static TradeController OpenMarket(string lots)
        {
            Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
            BuildingPopup.OpenMarket();
            PlayerLoop.RunFrame();
            ServerData.Waiting<TradeGetMarketCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":[{\"baseId\":2,\"extraLots\":0," +
                "\"sellingLots\":[],\"autoPurchaseSlots\":[],\"lots\":[" + lots + "]}]}"));
            return TradeController.Instance;
        }

        [Fact]
        public void AuctionAnswerSortsLotsByCurrentPriceAndMarksThePlayersBid()
        {
            Pilot();
            new ConfigGeneralVisualization(ServerData.Json("{}"));
            var command = new AuctionGetCommand();
            List<LotInfo> lots = null;
            command.AsyncToken.AddResponder<AuctionGetCommandResponse>(response => lots = response.lots, e => throw e);

            command.OnCommandResult(ServerData.Json("{\"success\":true,\"data\":{\"lastUpdateTime\":5,\"lots\":[" +
                "{\"id\":\"a\",\"tritium\":100,\"initialCost\":300,\"expireAt\":10}," +
                "{\"id\":\"b\",\"tritium\":50,\"initialCost\":100,\"expireAt\":20,\"lastBid\":{\"username\":\"" +
                PlayerModel.CurrPlayerName.ToLower() + "\",\"bid\":400,\"date\":1}}," +
                "{\"id\":\"c\",\"tritium\":10,\"initialCost\":200,\"expireAt\":30,\"lastBid\":{\"username\":\"rival\",\"bid\":250,\"date\":1}}]}}"));

            // A lot's price is its last bid, or its starting cost while nobody has bid.
            lots.Sort(new LotInfoComparer { sortType = AuctionSortType.ByPrice });
            Assert.Equal(new[] { "c", "a", "b" }, lots.ConvertAll(lot => lot.lotId));
            Assert.False(lots[0].lastBid.isMyOne);
            Assert.True(lots[2].lastBid.isMyOne);
        }

        [Fact]
        public void MarketAnswerGroupsEachBasesLotsByResourceAtConfiguredPrices()
        {
            Pilot();
            global::Battle.Weapons.ShellConfig.Init();
            ConfigController.Instance.AddConfig(new MarketConfig(ServerData.Json("{\"initialCapacity\":100,\"initialLotsLimit\":3," +
                "\"tax\":0.1,\"increasingAutoPurchaseSlotLimitPriceInDeuterium\":1,\"increasingExtraLotsQuantityPriceInDeuterium\":1," +
                "\"extraLotsLimit\":2,\"disableTimeIntervalBeforeAttack\":0," +
                "\"lots\":{\"TRITIUM\":{\"minPrice\":2,\"maxPrice\":9,\"recommendedPrice\":4,\"packSize\":10}}}")));
            var model = new TradeModel();

            model.ApplyDataToMarkets(ServerData.Json("{\"data\":[{\"baseId\":7,\"extraLots\":1,\"sellingLots\":[],\"autoPurchaseSlots\":[],\"lots\":[" +
                "{\"id\":1,\"type\":701,\"price\":2.5,\"quantity\":3,\"username\":\"seller\",\"base\":{},\"expireAt\":0,\"global\":false}," +
                "{\"id\":2,\"type\":600,\"price\":1,\"quantity\":5,\"username\":\"seller\",\"base\":{},\"expireAt\":0}," +
                "{\"id\":3,\"type\":701,\"price\":3,\"quantity\":1,\"username\":\"seller\",\"base\":{},\"expireAt\":0}]}]}"));

            MarketData market = model.getMarketByBase(7);
            List<PurchaseTradeLotInfo> tritium = market.purchaseLotsMap[EntityType.Tritium];
            Assert.Equal(new long[] { 1, 3 }, tritium.ConvertAll(lot => lot.id));
            Assert.True(tritium[0].IsLocal);
            Assert.Equal(8, tritium[0].totalPrice);
            Assert.Equal(0.25f, tritium[0].pricePerPack);
            Assert.Equal(5, Assert.Single(market.purchaseLotsMap[EntityType.Minerals]).quantity);
            Assert.Equal(2, TradeController.GetMinPrice(PlayerModel.CurrPlayer.Id, 7, EntityType.Tritium));
        }

        [Fact]
        public void TheMarketWindowTakesTheBasesLotsAndSendsAPurchase()
        {
            // The desktop UI (SignedInServer.Pilot): the purchase window opens over the market.
            SignedInServer.Pilot(data =>
            {
                // The market window, with a local lot of minerals, which the pilot's 200 credits pay.
                OpenMarket("{\"id\":9,\"type\":600,\"price\":2,\"quantity\":10,\"username\":\"seller\",\"base\":{\"id\":5,\"name\":\"Depot\"}," +
                    "\"expireAt\":0,\"global\":false}");

                // The window's local tab button shows the local lot in the products filter's count (TradeController.OnTabChanged).
                var tabs = (TabButtonsView)Frames.Part(TradeController.Instance, "_tabs");
                ((List<TabButtonsView.Tab>)Frames.Part(tabs, "_tabs"))[1].Button.gameObject.SendMessage("OnClick");
                var counts = (List<System.Func<string>>)Frames.Part(Frames.Part(TradeController.Instance, "_productsFilterCombobox"), "_secondaryTexts");
                Assert.Equal("1", counts[0]());

                // The lot of minerals is bought from its window (its buy button, TradeUIController.OnMakePurchaseClick).
                PurchaseTradeLotInfo lot = Assert.Single(TradeController.Instance.model.CurrentMarket.purchaseLots);
                MakePurchasePopUpObserver.Show(new PurchasePopUpData(lot));
                PopUpController.Instance.getLastActivePopUp().GetComponent<MakePurchasePopUpObserver>().OnProcessPurchase();

                Assert.NotNull(ServerData.Waiting<TradeMakePurchaseCommand>());
            });
        }

        [Fact]
        public void TheGlobalRefreshAsksItsPriceAndIsRefusedWithoutEnoughDeuterium()
        {
            SignedInServer.Pilot(data =>
            {
                // The market window's global refresh (TradeController.OnUpdateGlobalMarketPressed) asks to confirm the server's price,
                // which each refresh takes from the pilot's 100 deuterium, 16 times.
                TradeController market = OpenMarket("");
                for (int deuterium = 100; deuterium >= 6; deuterium -= 6)
                {
                    market.OnUpdateGlobalMarketPressed();
                    var confirmation = PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>();
                    Assert.Equal("6", ((UILabel)Frames.Part(confirmation, "_price")).text);
                    confirmation.OnOkPressed();
                    ServerData.Answer(ServerCommand.MarketGlobalLotsUpdate, answer => { });
                    Assert.Equal(deuterium - 6, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
                }

                // The 4 left are too little for another: it is refused, nothing sent.
                market.OnUpdateGlobalMarketPressed();
                Assert.Equal("General/PlayThroughPopup", PopUpController.Instance.getLastActivePopUp().name);
                Assert.DoesNotContain(ALNetwork.CommandsUnderWaiting, c => c.GetServerCommand() == ServerCommand.MarketGlobalLotsUpdate);
            });
        }

        [Fact]
        public void AnAutoPurchaseIsAddedOnThePilotsOwnSlotAndCancelled()
        {
            // The pilot's buffs hold its auto-purchase slot.
            SignedInServer.Pilot(data =>
            {
                // The market window's add button (TradeUIController.OnAddAutoPurchaseLotClick) opens the auto-purchase window while
                // the pilot's slot is free; 10 minerals are asked for there.
                TradeController market = OpenMarket("");
                var ui = (TradeUIController)Frames.Part(market, "_uiController");
                ui.OnAddAutoPurchaseLotClick();
                GameObject window = PopUpController.Instance.getLastActivePopUp();
                Assert.Equal("Market/MarketAutopurchasePopup", window.name);
                window.GetComponent<MakeAutoPurchasePopUpObserver>().OnSetQuantity(10);
                window.GetComponent<MakeAutoPurchasePopUpObserver>().OnMakeAutoPurchaseClick();
                ServerData.Waiting<TradeAddAutoPurchaseSlotCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":{\"id\":7,\"type\":" +
                    (int)EntityType.Minerals + ",\"quantity\":10,\"price\":2,\"purchasedQuantity\":0}}"));
                AutoTradeLotInfo slot = Assert.Single(market.model.CurrentMarket.autoLots);

                // The slot taken, the add button asks to buy more slots instead (TradeUIController.OnBuyAutoPurchasePremiumClick).
                ui.OnAddAutoPurchaseLotClick();
                Assert.Equal("General/SpendingConfirmationPopup", PopUpController.Instance.getLastActivePopUp().name);

                // The slot's cancel button (TradeController.OnCancelAutoPurchaseLotClick) cancels it; the server gives back its credits.
                market.OnCancelAutoPurchaseLotClick(slot);
                ServerData.Waiting<TradeCancelAutoPurchaseSlotCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":2}"));
                Assert.Empty(market.model.CurrentMarket.autoLots);
                Assert.Equal(0, market.model.AutoSlotsCount);
            });
        }

        [Fact]
        public void ASalesProfitGoesToThePlayersCreditsWhileNoBaseOfTheirsIsShown()
        {
            SignedInServer.Pilot(data =>
            {
                try
                {
                    // Signed in as BaseModel.OnLogin leaves it (its trade service and the notices' handlers, BaseModel.cs:824, :870), with a
                    // neighbour shown whose bases the client doesn't hold yet, so that no base is shown, the server tells of a sale of 5 at
                    // 2 credits.
                    SignedInServer.SetLoggedIn(true);
                    BaseService<TradeService>.instance.OnLogin();
                    AstroLords.Notifications.NotificationManager.RegisterHandlers();
                    int credits = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits);
                    PlayerModel.AddPlayer("neighbour", false, false);
                    SignedInServer.Show("NEIGHBOUR", 5);
                    ServerData.Push(ServerCommand.TradeNotificationSale, "{\"data\":{\"lotId\":9,\"price\":2,\"quantity\":5,\"lastBuyerUserName\":\"buyer\"}}");

                    Assert.Equal(credits + 10, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits));
                }
                finally
                {
                    SignedInServer.SetLoggedIn(false);
                    AstroLords.Notifications.NotificationManager.UnRegisterHandlers();
                }
            });
        }

        [Fact]
        public void TheAuctionWindowTakesTheLotsAndSendsABid()
        {
            SignedInServer.Windows(data =>
            {
                ScienceService.instance.OnLogin();
                ScienceService.instance.OnServerReady(data);

                // The auction button opens the window, which asks for the lots and lists them in rows once the binding tells its list.
                AuctionView.Show();
                var lots = Assert.Single(PopUpController.Instance.getLastActivePopUp().GetComponentsInChildren<AuctionMainBehaviors>());
                ServerData.Waiting<AuctionGetCommand>().OnCommandResult(ServerData.Json("{\"success\":true,\"data\":{\"lastUpdateTime\":5,\"lots\":[" +
                    "{\"id\":\"a\",\"tritium\":100,\"initialCost\":300,\"expireAt\":" + (AppGlobalVariables.ServerTick + 60000) + "}]}}"));
                Frames.RunUntil(() => lots.allLots.Count == 1);

                // The row's bid slot raises the bid by a step, the auction config's 5 percent of the lot's cost, and sends it.
                lots.allLots[0].fullInfSlot.RaiseBid();
                lots.allLots[0].fullInfSlot.OnApplyClick();

                AuctionMakeBidCommand bid = ServerData.Waiting<AuctionMakeBidCommand>();
                Assert.Equal(("a", 315), (bid.lotId, bid.lotBid));
            },
            // The server's new player, who has studied the auction.
            player => player.SetCommandData("sciences", ServerData.Json(
                "{\"sciences\":[{\"category\":1,\"name\":\"auction\",\"level\":1,\"state\":" + (int)ScienceState.ACTIVATED + "}],\"queue\":[]}")));
        }
    }
}
