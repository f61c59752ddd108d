/*
 * Fetches the player's cash balances and discounts and writes them into the current player model.
 * The response class reads six integers from the nested data object, and GetCashInfo passes each
 * of them to PlayerModel.CurrPlayer before returning the response.
 */
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Commands.Login
{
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
            // Reassigns only the parameter; the base response was already built from the outer
            // reply.
            data = data.GetCommandData("data");
            deuterium = data.GetInt("deuterium");
            tritium = data.GetInt("tritium");
            credits = data.GetInt("credits");
            deuteriumDiscount = data.GetInt("deuteriumDiscount");
            tritiumDiscount = data.GetInt("tritiumDiscount");
            creditsDiscount = data.GetInt("creditsDiscount");
        }
    }

    public sealed class GetCashInfo : TimeoutCommand
    {
		public GetCashInfo() : base((int)ServerCommand.GetCashInfo)
		{
		}

        protected override Response DoProcessResponse(CommandData data)
        {
            // Parsing happens in this constructor, so any exception it throws is caught by
            // Command.OnCommandResult and fired as a fault before the player model is touched.
            var response = new GetCashInfoCommandResponse(this, data);
            var player = PlayerModel.CurrPlayer;

            player.ChangeEntitiesCount(EntityType.Deuterium, response.deuterium);
            player.ChangeEntitiesCount(EntityType.Tritium, response.tritium);
            player.ChangeEntitiesCount(EntityType.Credits, response.credits);
            player.ChangeEntitiesCount(EntityType.DeuteriumDiscount, response.deuteriumDiscount);
            player.ChangeEntitiesCount(EntityType.TritiumDiscount, response.tritiumDiscount);
            player.ChangeEntitiesCount(EntityType.CreditsDiscount, response.creditsDiscount);

            return response;
        }
    }
}
