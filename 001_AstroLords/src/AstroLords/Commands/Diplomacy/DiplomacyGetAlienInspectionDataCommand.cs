/*
 * Inspection data request sent under the alien command id. It adds a playerName field, and the
 * base class then adds interactingUserName with the same value.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Diplomacy
{
    public class DiplomacyGetAlienInspectionDataCommand : DiplomacyGetInspectionDataCommand
    {
        public DiplomacyGetAlienInspectionDataCommand(string playerName) : base(playerName, ServerCommand.DiplomacyGetAlienInspectionData)
        {
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("playerName", interactingUserName);
            base.DoPrepareRequest(data);
        }
    }
}
