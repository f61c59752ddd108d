/*
 * Starts studying a science. The request nests name, category and a target level under
 * scienceItem, and the reply's data object is applied back to the looked-up ScienceInfo.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.Domain;

namespace AstroLords.Commands.Science
{
	public sealed class StudyScienceCommand : TimeoutCommand
	{
		public readonly ScienceInfo science;

		public StudyScienceCommand(string scienceName):base(1997)
		{
			science = ScienceService.GetScience(scienceName);
		}

        protected override void DoPrepareRequest(CommandData data)
		{
			CommandData scienceData = new CommandData();
			scienceData.SetString("name", science.name);
			scienceData.SetInt("category", (int)science.type);
			var scienceLevel = science.level;
			// In these states the next level is requested, so a science at level 2 in ACTIVATED
			// sends 3; any other state sends the current level.
			if (science.state == ScienceState.ACTIVATED
			    || science.state == ScienceState.COMPLETED
			    || science.state == ScienceState.Default
			    || science.state == ScienceState.COMPLETED
				|| science.state == ScienceState.SUSPENDED)
			{
				scienceLevel ++;
			}
			scienceData.SetInt("level", scienceLevel); 
			
			data.SetCommandData("scienceItem", scienceData);
		}

        protected override Response DoProcessResponse(CommandData data)
		{
			var scienceData = data.GetCommandData("data");
		    science.ApplyCommandData(scienceData);

            // After ApplyCommandData, the local level is set one below the value that call left.
            science.level--;

			return base.DoProcessResponse(scienceData);
		}
	}
}
