/*
 * Requests inspection data about another user and keeps the raw reply in the public data field
 * once a response has been processed.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.Diplomacy
{
    public class DiplomacyGetInspectionDataCommand : TimeoutCommand
    {
        public readonly string interactingUserName;
        public CommandData data;

        public DiplomacyGetInspectionDataCommand(string interactingUserName) : base((int) ServerCommand.DiplomacyGetUnionInspectionData)
        {
            this.interactingUserName = interactingUserName;
        }

        /// <summary>
        /// Lets subclasses reuse the request and reply handling under a different server command.
        /// </summary>
        protected DiplomacyGetInspectionDataCommand(string interactingUserName, ServerCommand command):base((int)command)
        {
            this.interactingUserName = interactingUserName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("interactingUserName", interactingUserName);
            base.DoPrepareRequest(data);
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            // Set only when DoProcessResponse runs; after a fault the field keeps its earlier
            // value, which is null for a new command.
            this.data = data;
            return base.DoProcessResponse(data);
        }
    }
}
