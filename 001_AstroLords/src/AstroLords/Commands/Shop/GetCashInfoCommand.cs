/*
 * Fetches a base's currency amounts and discounts. The command sends baseId after the base class's
 * fields, and the response reads six integers straight from the reply.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Shop {
	public class GetCashInfoCommandResponse : Response
	{
		public int deuterium;
		public int tritium;
		public int credits;
		public int deuteriumDiscount;
		public int tritiumDiscount;
		public int creditsDiscount;
		
		public GetCashInfoCommandResponse(Command command, CommandData data) : base(command, data)
		{
			// These keys come from the reply's top level, unlike ProfileChangeUserNameResponse,
			// which reads from a nested data object.
			deuterium = data.GetInt("deuterium");
			tritium = data.GetInt("tritium");
			credits = data.GetInt("credits");
			deuteriumDiscount = data.GetInt("deuteriumDiscount");
			tritiumDiscount = data.GetInt("tritiumDiscount");
			creditsDiscount = data.GetInt("creditsDiscount");
		}
	}

	public class GetCashInfoCommand : TimeoutCommand
	{
		private readonly int _baseId;
		public GetCashInfoCommand(int baseId) : base(1049)
		{
			_baseId = baseId;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			base.DoPrepareRequest(data);
			data.SetInt("baseId", _baseId);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			return new GetCashInfoCommandResponse(this, data);
		}
	}

}
