/*
 * Response to ScienceHasActiveResearchCommand; getCommand uses an as cast, so it yields null when
 * built for any other command.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Science
{
	public class ScienceHasActiveResearchResponse:Response
	{
		public ScienceHasActiveResearchResponse(Command command, CommandData data) : base(command, data)
		{
		}
		
		public ScienceHasActiveResearchCommand getCommand
		{
			get {return command as ScienceHasActiveResearchCommand;}
		}
	}
}
