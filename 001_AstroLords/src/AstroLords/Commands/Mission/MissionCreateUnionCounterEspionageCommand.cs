/*
 * Requests counter-espionage on behalf of an ally. It sends a spy count, the name of the user
 * being banished, and a destination block with the enemy's name and base id. Its cost is the base
 * Deuterium entry, priced for COUNTER_ESPIONAGE_ON_ALLY when accelerated, plus the spies.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateUnionCounterEspionageCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        public readonly int spies;
        public readonly string banishingUserName;
        public readonly string enemyName;
        public readonly long enemyBaseId;

        public MissionCreateUnionCounterEspionageCommand(long baseId, int spies, bool accelerated, string banishingUserName, string enemyName, long enemyBaseId)
            : base(baseId, accelerated, ServerCommand.MissionCreateUnionCounterEspionage)
        {
            this.spies = spies;
            this.banishingUserName = banishingUserName;
            this.enemyName = enemyName;
            this.enemyBaseId = enemyBaseId;
        }

        public override MissionType missionType
        {
            get
            {
                return MissionType.COUNTER_ESPIONAGE_ON_ALLY;
            }
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetInt("spies", spies);
            data.SetString("banishingUserName", banishingUserName);

            // This block holds only username and baseId; no playerType is sent for this mission.
            CommandData destination = new CommandData();

            destination.SetString("username", enemyName);
            destination.SetLong("baseId", enemyBaseId);
            data.SetCommandData("destination",destination);

            base.DoPrepareRequest(data);
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // Example: 2 spies without acceleration gives Deuterium 0 and Spy 2.
                var resources = base.getChangedResources;

                resources.Add(new ResourceInfo(EntityType.Spy, spies));
                return resources;
            }
        }
    }
}
