/*
 * Asks the server to break the espionage link with a player, who is identified by name and by
 * player type, sent as an integer.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Commands.Diplomacy
{
    public class EspionageBreakLinkWithEnemyCommand : TimeoutCommand
    {
        public readonly string userName;
        public readonly PlayerType playerType;

        public EspionageBreakLinkWithEnemyCommand(string userName, PlayerType playerType) : base((int) ServerCommand.EspionageBreakLinkWithEnemy)
        {
            this.userName = userName;
            this.playerType = playerType;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            // These fields go in a separate object under the destination key rather than at the
            // top level of the request.
            var destination = new CommandData();
            destination.SetString("playerName", userName);
            destination.SetInt("playerType", (int) playerType);
            data.SetCommandData("destination", destination);
            base.DoPrepareRequest(data);
        }
    }
}
