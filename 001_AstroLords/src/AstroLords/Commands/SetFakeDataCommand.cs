/*
 * Sends the SetFakeData command; both overrides only call the base implementation, so request and
 * reply handling are the base class's.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class SetFakeDataCommand : TimeoutCommand
	{

		public SetFakeDataCommand() : base((int)ServerCommand.SetFakeData)
		{
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			base.DoPrepareRequest(data);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			return base.DoProcessResponse(data);
		}
	}
}
