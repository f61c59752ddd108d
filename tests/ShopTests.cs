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

        [Fact]
        public void TheDailyPrizeWindowShowsTheDaysPrizesAtSignIn()
        {
            FieldInfo loggedIn = typeof(Assets.Scripts.Base.Logic.BaseModel).GetField("_loggedIn", BindingFlags.NonPublic | BindingFlags.Static);
            SignedInServer.Windows(data =>
            {
                try
                {
                    loggedIn.SetValue(null, true);

                    // The sign-in hands the server's first day, with a prize in each slot, to the daily prize (BaseModel.cs:881-882).
                    DailyPrizeController.Instance.DeserializeDailyBonus(data.GetCommandData("dailyGiftSlotContent"));
                    Frames.RunUntil(() => DailyPrizeView.Instance != null);

                    Assert.Equal("DailyPrize/DailyPrizePopup", PopUpController.Instance.getLastActivePopUp().name);
                    Assert.True(DailyPrizeView.Opened);
                }
                finally
                {
                    loggedIn.SetValue(null, false);
                    DailyPrizeController.OnLogout();
                }
            });
        }

        [Fact]
        public void TheShopWindowShowsTheServersLotsAndBuysOne()
        {
            SignedInServer.Windows(data =>
            {
                int minerals = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1);
                int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium, 1);

                // The shop asks for its lots; the server offers 100 minerals.
                ShopView2.Show();
                ServerData.Answer(ServerCommand.ShopGet, answer => answer.SetCommandData("shop", ServerData.Json(
                    "{\"basics\":[{\"sector\":1,\"lots\":[{\"id\":5,\"type\":\"MINERALS\",\"quantity\":100}]}],\"unique\":[],\"improves\":[]}")));
                PlayerLoop.RunFrame();
                var slot = ((List<ShopSlotView>)Frames.Part(ShopView2.Instance, "_shopItemViewsCountable")).Single();

                // Its slot opens the lot's window, whose button asks to spend 20 deuterium, and the purchase is sent.
                slot.OnClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ShopBuyLotPopup>().OnOkPressed();
                PopUpController.Instance.getLastActivePopUp().GetComponent<SpendingConfirmationPopup>().OnOkPressed();
                CommandData request = ServerData.Answer(ServerCommand.ShopBuy, answer => answer.SetCommandData("resources", ServerData.Json("{\"countables\":{\"MINERALS\":100}}")));

                Assert.Equal(5, request.GetLong("lotId"));
                Assert.Equal(minerals + 100, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
                Assert.Equal(deuterium - 20, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium, 1));
            });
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
