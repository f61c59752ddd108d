using Assets.Scripts.AstroLords.Config;
using AstroLords.Premium;
using AstroLords.Premium.Controller;
using Astrolords.Datatypes;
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
    }
}
