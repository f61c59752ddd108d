/*
 * Sends command 2308 with the constructor's baseId as its only request field and no reply handling
 * of its own.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeFakeSetCommand : TimeoutCommand
	{
		public readonly long baseId;
		public TradeFakeSetCommand(long baseId) : base(2308)
		{
			this.baseId = baseId;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
		}
	}
}
