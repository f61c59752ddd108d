using AstroLords.Buffs;
using AstroLords.Player;
using Astrolords.Datatypes;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class BaseTests
    {
        [Fact]
        public void ServerBuffsRaiseAsteroidValuesByTheirSummedShareUpToTheConfiguredLimit()
        {
            Buff.Init();
            Assets.Scripts.AstroLords.Config.AppGlobalVariables.LoggingNetworkEnabled = false; // the start turns it on
            new UserConfig(ServerData.Json("{\"storageCapacity\":10,\"lordSlotsInitialCount\":1}"));
            new ConfigBuffsLimit(ServerData.Json("{\"limits\":[{\"predicate\":\"/BASE_ID/*/ENERGY_GENERATION/\",\"relativeMaximum\":0.6}]}"));
            if (PlayerModel.CurrPlayer == null)
                PlayerModel.AddPlayer("pilot", false, true);
            PlayerModel neighbour = PlayerModel.AddPlayer("neighbour", false, false);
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
    }
}
