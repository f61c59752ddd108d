/*
 * Asks whether research is active and stores the reply's boolean data in isActive before building
 * the response, so handlers can read it through getCommand.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Science
{
	public class ScienceHasActiveResearchCommand : TimeoutCommand
	{
		public bool isActive;

		public ScienceHasActiveResearchCommand():base(1992)	// 1992 - IsScienceActive
		{
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			isActive = data.GetBool("data");
			return new ScienceHasActiveResearchResponse(this, data);
		}
	}
}
