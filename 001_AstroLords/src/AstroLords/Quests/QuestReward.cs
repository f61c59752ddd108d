/*
 * Holds what a quest grants: an entity container, an award string, a reward base type and an
 * optional premium service with its duration. The data constructor reads everything from the
 * required "rewardHolder" node and fills a default for each missing part. The full constructor and
 * Clone let a reward be copied with its entity container cloned.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain;
using static Assets.Scripts.Clean.Configuration.BasesConfig;

namespace AstroLords.Quests
{
    public class QuestReward
    {
        public readonly EntityContainer Entities;
        public readonly string Award;
        public readonly BaseType RewardBaseType;
        public readonly string PremiumServiceName;
        public readonly long PremiumServiceDuration;

        public QuestReward(CommandData data)
        {
            CommandData rewardData = data.GetCommandData("rewardHolder");

            if (rewardData.ContainsKey("reward"))
            {
                CommandData rewardContent = rewardData.GetCommandData("reward");
                Entities = new EntityContainer(rewardContent, true, false);
            }
            else
            {
                // With no "reward" entry, the reward still gets an entity container, so Entities
                // is never null on this path.
                Entities = new EntityContainer(true);
            }

            if (rewardData.ContainsKey("award"))
            {
                Award = rewardData.GetString("award");
            }
            else
            {
                Award = string.Empty;
            }

            if (rewardData.ContainsKey("baseType"))
            {
                // Enum.Parse throws if the string is not a BaseType name. When the key is absent,
                // the reward base type is NONE.
                RewardBaseType = (BaseType) Enum.Parse(typeof (BaseType), rewardData.GetString("baseType"));
            }
            else
            {
                RewardBaseType = BaseType.NONE;
            }

            // Inside "premium", "name" is required. A duration of -1 is used both when "premium"
            // is absent and when it has no "duration", so an empty PremiumServiceName is what
            // tells these two cases apart.
            if (rewardData.ContainsKey("premium"))
            {
                CommandData premium = rewardData.GetCommandData("premium");
                PremiumServiceName = premium.GetString("name");

                if (premium.ContainsKey("duration"))
                {
                    PremiumServiceDuration = premium.GetLong("duration");
                }
                else
                {
                    PremiumServiceDuration = -1;
                }
            }
            else
            {
                PremiumServiceName = string.Empty;
                PremiumServiceDuration = -1;
            }
        }

        public QuestReward(EntityContainer entities, string award, BaseType rewardBaseType, string premiumServiceName, long premiumServiceDuration)
        {
            Entities = entities;
            Award = award;
            RewardBaseType = rewardBaseType;
            PremiumServiceName = premiumServiceName;
            PremiumServiceDuration = premiumServiceDuration;
        }

        /// <summary>
        /// Only Entities is set here. Award and PremiumServiceName stay null and the duration stays
        /// 0, unlike the empty strings and -1 that the data constructor uses.
        /// </summary>
        public QuestReward()
        {
            Entities = new EntityContainer(true);
        }

        /// <summary>
        /// Only the entity container is cloned. The strings, enum and long are passed as they are.
        /// </summary>
        public QuestReward Clone()
        {
            return new QuestReward(Entities.Clone(), Award, RewardBaseType, PremiumServiceName, PremiumServiceDuration);
        }
    }
}
