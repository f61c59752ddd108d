/*
 * Requests sabotage of a given type against a target base. The target's username and base id are
 * nested in a destination object, and the sabotage type is sent as its integer value.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Commands
{
    public class CreateSabotageCommand : TimeoutCommand
    {
        private readonly string userName;
        private readonly long baseId;
        private readonly SabotageType type;

        /// <summary>
        /// All three values are fixed at construction and are read only when the request is
        /// prepared.
        /// </summary>
        public CreateSabotageCommand(string userName, long baseId, SabotageType type)
            : base((int) ServerCommand.DiplomacyCreateSabotage)
        {
            this.userName = userName;
            this.baseId = baseId;
            this.type = type;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            var destination = new CommandData();
            destination.SetString("username", userName);
            destination.SetLong("baseId", baseId);
            data.SetCommandData("destination", destination);
            data.SetInt("type", (int) type);
            base.DoPrepareRequest(data);
        }
    }
}
