/*
 * Espionage request against a target outside radar range. It uses its own server command and adds
 * the configured out-of-range price to the espionage costs.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateEspionageOutOfRadarRange : MissionCreateEspionage
    {
        public MissionCreateEspionageOutOfRadarRange(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination)
            : base(baseId, spies, accelerated, destination, Astrolords.Datatypes.ServerCommand.MissionCreateEspionageOutOfRadarRange)
        {
        }

        public override List<ResourceInfo> getChangedResources
        {
            get
            {
                // The base list already holds the Deuterium and Spy entries. It is passed by ref
                // together with the configured price container, and the list the variable holds
                // afterwards is returned.
                List<ResourceInfo> resources = base.getChangedResources;
                AppUtils.addResourcesFromContainer(ref resources, ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice);
                return resources;
            }
        }
    }
}
