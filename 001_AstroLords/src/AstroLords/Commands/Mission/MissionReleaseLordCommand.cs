/*
 * Asks the server to release a lord, identified by id, and names the interacting user. These two
 * fields are written before the base fields.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Mission
{
    public class MissionReleaseLordCommand : TimeoutCommand
    {
        long lordId;
        string username;
        public MissionReleaseLordCommand(long lordId, string userName) : base((int)ServerCommand.MissionReleaseLord)
        {
            this.lordId = lordId;
            this.username = userName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("lordId", lordId);
            data.SetString("interactingUserName", username);
            base.DoPrepareRequest(data);
        }
    }
}
