/*
 * Requests an exploration mission into a sector with a number of pilots, sending "pilots" and
 * "sectorId" alongside the shared fields. For example, an accelerated mission with 3 pilots costs
 * Deuterium at the configured exploration price plus Pilot 3.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Armada;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateExploration : MissionCreateCommand
    {
        public readonly int pilots;
        public readonly long sectorId;

        public MissionCreateExploration(long baseId, int pilots, bool accelerated, long sectorId)
            : base(baseId, accelerated, ServerCommand.MissionCreateExploration)
        {
            this.pilots = pilots;
            this.sectorId = sectorId;
        }

        public override MissionType missionType
        {
            get
            {
                return MissionType.EXPLORATION;
            }
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetInt("pilots", pilots);
            data.SetLong("sectorId", sectorId);

            base.DoPrepareRequest(data);
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // The base returns a fresh list, so appending the pilots here changes nothing
                // elsewhere.
                var resources = base.getChangedResources;

                resources.Add(new ResourceInfo(EntityType.Pilot, pilots));
                return resources;
            }
        }
    }
}
