/*
 * Mission creation response that exposes its originating command typed as
 * MissionCreateCaptureCommand.
 */
using AstroLords.Commands;

namespace AstroLords.Commands.Mission
{
    public sealed class MissionCreateCaptureResponse : MissionCreateResponse
    {
        public MissionCreateCaptureResponse(Command command, Astrolords.Datatypes.CommandData data)
            : base(command, data)
        {
        }

        public MissionCreateCaptureCommand responseCaptureCommand
        {
            get
            {
                // Null when the response was built for any other command type.
                return command as MissionCreateCaptureCommand;
            }
        }
    }
}
