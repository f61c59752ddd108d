using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using Assets.Scripts.Utilities;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class SocialTests
    {
        [Fact]
        public void DiplomacyBuiltFromServerRelationsReportsEachRelationAsGiven()
        {
            PlayerLoop.Reset();
            new UserConfig(CommandDataConverter.FromJsonStringToCommandData(
                "{\"storageCapacity\":10,\"lordSlotsInitialCount\":2}", "user"));
            ConfigController.Instance.AddConfig(new DiplomacyConfig(CommandDataConverter.FromJsonStringToCommandData(
                "{\"aggressionLifeTimeIntervalInHours\":1,\"unionBreakingTimeInterval\":1,\"initialWarSlots\":1," +
                "\"initialUnionSlots\":1,\"initialRaidSlots\":1,\"inputUnionOffersNumLimit\":1,\"outputUnionOffersNumLimit\":1," +
                "\"attacksLimitAtSameAsteroidPerDay\":3,\"espionageBanishCooldownInterval\":1,\"baseInspectionCacheTimeInterval\":1}",
                "diplomacy config")));
            var diplomacy = CommandDataConverter.FromJsonStringToCommandData(
                "{\"aggressions\":[{\"playerName\":\"raider\",\"playerType\":0,\"bases\":[]}]," +
                "\"wars\":[{\"playerName\":\"spy\",\"playerType\":1,\"bases\":[]}]," +
                "\"unions\":[{\"playerName\":\"ally\",\"playerType\":0,\"bases\":[],\"statistics\":{\"incomingAssists\":1," +
                "\"outcomingAssists\":2,\"incomingCounterespionage\":0,\"outcomingCounterespionage\":0,\"spies\":0}}]," +
                "\"unionOffers\":[{\"username\":\"friend\",\"offerToMe\":true},{\"username\":\"asked\",\"offerToMe\":false}]," +
                "\"conflicts\":[],\"bases\":[]}", "diplomacy");
            var service = new GameObject("diplomacy").AddComponent<DiplomacyService>();

            service.UpdateDiplomacy(diplomacy);

            Assert.True(service.IsInAgression("RAIDER"));
            Assert.Equal("SPY", Assert.Single(service.wars).userName);
            DiplomacyRelationInfo spy = service.getRelation("spy");
            Assert.Equal(PlayerType.ALIEN, spy.playerType);
            Assert.Equal(DiplomacyRelationship.WAR_INCOMING, spy.relationship);
            Assert.True(service.HasUnionWithUser("Ally"));
            Assert.Equal(DiplomacyRelationshipType.Union, service.getRelation("ALLY").RelationshipType);
            Assert.True(service.HasUnionOfferFrom("friend"));
            Assert.True(service.HasUnionOfferTo("ASKED"));
        }

        [Fact]
        public void OnlyPlainNumbersUpToTenMillionNameAliens()
        {
            Assert.Equal(PlayerType.ALIEN, DiplomacyService.GetPlayerTypeFromName("10000000"));
            Assert.Equal(PlayerType.USER, DiplomacyService.GetPlayerTypeFromName("10000001"));
            Assert.Equal(PlayerType.USER, DiplomacyService.GetPlayerTypeFromName("012"));
        }
    }
}
