/*
 * Sends a request that carries only the interacting user's name, using a numeric command id passed
 * directly instead of a ServerCommand value.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands
{
    public class MissionFakeSetCommand : TimeoutCommand
    {
        private readonly string _interactingUserName;

        public MissionFakeSetCommand(string interactingUserName)
            : base(1320)
        {
            _interactingUserName = interactingUserName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("interactingUserName", _interactingUserName);
            base.DoPrepareRequest(data);
        }
    }
}
