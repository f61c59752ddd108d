/*
 * Activates a science. The request nests its name, category and level under scienceItem, and
 * getChangedResources reports deuterium taken from the science's level config.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class ActivateScienceCommand : TimeoutCommand, IChangedResourcesCommand
	{
		public readonly ScienceInfo science;

		public ActivateScienceCommand(string name):base(1993) // 1993 - ActivateScience
		{
			// The science is looked up by name when the command is built, not when it is sent.
			science = ScienceService.GetScience(name);
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			var scienceData = new CommandData();
			scienceData.SetString("name", science.name);
			scienceData.SetInt("category", (int)science.type);
			scienceData.SetInt("level", science.level);
			data.SetCommandData("scienceItem", scienceData); 
		}

        public List<ResourceInfo> getChangedResources
        {
            get
            {
                // An activated science uses currentLevelConfig, any other uses
                // showedCurrentLevelConfig; either way only that config's deuterium amount becomes
                // the resource list.
                ScienceLevelConfigInfo upgradeData = science.isActivated
                    ? science.currentLevelConfig
                    : science.showedCurrentLevelConfig;

                return AppUtils.getResourceBy(EntityType.Deuterium, upgradeData.deuterium);
            }
        }
	}
}
