/*
 * Requests the market with no request fields and keeps the raw reply in data, which stays null
 * until the reply is processed.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeGetMarketCommand : TimeoutCommand
	{
		public CommandData data;
		public TradeGetMarketCommand() : base(2300)
		{

		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			this.data = data;
			return new Response(this, data);
		}
	}
}
