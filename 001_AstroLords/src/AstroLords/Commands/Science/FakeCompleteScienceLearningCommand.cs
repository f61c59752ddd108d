/*
 * Sends command 4901 with no request fields and no reply handling of its own.
 */
namespace AstroLords.Commands.Science
{
	public class FakeCompleteScienceLearningCommand : TimeoutCommand
	{
		public FakeCompleteScienceLearningCommand() : base(4901)
		{
		}
	}
}
