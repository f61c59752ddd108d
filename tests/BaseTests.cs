using AstroLords.Buffs;
using AstroLords.Player;
using Astrolords.Datatypes;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class BaseTests
    {
        // Another player whose buffs come from the server, under the given limits.
        static PlayerModel Neighbour(string name, string limits)
        {
            Buff.Init();
            Assets.Scripts.AstroLords.Config.AppGlobalVariables.LoggingNetworkEnabled = false; // the start turns it on
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            new ConfigBuffsLimit(ServerData.Json("{\"limits\":[" + limits + "]}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            return PlayerModel.AddPlayer(name, false, false);
        }

        [Fact]
        public void ServerBuffsRaiseAsteroidValuesByTheirSummedShareUpToTheConfiguredLimit()
        {
            PlayerModel neighbour = Neighbour("neighbour", "{\"predicate\":\"/BASE_ID/*/ENERGY_GENERATION/\",\"relativeMaximum\":0.6}");
            var first = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(5));
            var second = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(6));

            BuffsController.OnBuffsReceived(neighbour.Id, ServerData.Json("{\"buffs\":[" +
                "{\"name\":\"/BASE_ID/5/ENERGY_GENERATION/\",\"multiplier\":0.25}," +
                "{\"name\":\"/BASE_ID/5/ENERGY_GENERATION/\",\"multiplier\":0.25}," +
                "{\"name\":\"/BASE_ID/6/ENERGY_GENERATION/\",\"addition\":40}," +
                "{\"name\":\"/BASE_ID/((?!5).)*/ENERGY_GENERATION/\",\"addition\":30}]}").GetArray("buffs"));

            // Shares of one stage add up (not compound); a buff reaches only the asteroids it names.
            Assert.Equal(150, first.Value);
            // 170 (the "all but 5" buff included) is held to the limit: 60% over the unbuffed value.
            Assert.Equal(160, second.Value);
        }

        [Fact]
        public void AnIntApplyingOrderCountsFromZeroForTheFirstStage()
        {
            PlayerModel neighbour = Neighbour("orderly", "");
            var value = new BuffableInt(100, "ENERGY_GENERATION", neighbour.Id, new PredicatesCollection().AddBaseId(9));

            BuffsController.OnBuffsReceived(neighbour.Id, ServerData.Json("{\"buffs\":[" +
                "{\"name\":\"/BASE_ID/9/ENERGY_GENERATION/\",\"multiplier\":0.5,\"applyingOrder\":1}," +
                "{\"name\":\"/BASE_ID/9/ENERGY_GENERATION/\",\"addition\":20,\"applyingOrder\":0}]}").GetArray("buffs"));

            // First adds 20, then Second takes half again: (100 + 20) * 1.5.
            Assert.Equal(180, value.Value);
        }
    }
}
