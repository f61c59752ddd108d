/*
 * Requests a pirate raid with a number of spies. It is also the base for the espionage and
 * fake-raid requests, which pass a different server command through the optional parameter. Its
 * cost list is the base Deuterium entry plus a Spy entry.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreatePirateRaid : MissionCreateCommand
    {
        private readonly int _spies;

        public MissionCreatePirateRaid(long baseId, int spies, bool accelerated, ServerCommand command = ServerCommand.MissionCreatePirateRaid)
            : base(baseId, accelerated, command)
        {
            _spies = spies;
        }

        public override MissionType missionType
        {
            get
            {
                return MissionType.PIRATE_RAID;
            }
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetInt("spies", _spies);
            base.DoPrepareRequest(data);
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                var resources = base.getChangedResources;

                // Example: 4 spies without acceleration gives Deuterium 0 and Spy 4.
                resources.Add(new ResourceInfo(EntityType.Spy, _spies));
                return resources;
            }
        }
    }
}
