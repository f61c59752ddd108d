/*
 * Shared base for lord missions that use microchips. It stores the summed consumption and appends
 * it as a Microchip entry after the base Deuterium entry.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using AstroLords.Domain;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateWithConsumptionCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        private readonly int _summConsumption;

        public MissionCreateWithConsumptionCommand(long baseId, bool accelerated, ServerCommand command, int summConsumption)
            : base(baseId, accelerated, command)
        {
            _summConsumption = summConsumption;
        }

        /// <summary>
        /// Leaves the consumption at 0, so the Microchip entry is 0.
        /// </summary>
        public MissionCreateWithConsumptionCommand(ServerCommand command)
			: base(command)
        {
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                var resources = base.getChangedResources;

                // Example: accelerated with a consumption of 150 gives Deuterium at the configured
                // price and Microchip 150.
                resources.Add(new ResourceInfo(EntityType.Microchip, _summConsumption));
                return resources;
            }
        }
    }
}
