/*
 * Requests Oort info with no request fields. The response override only delegates to the base, so
 * the reply is handled as for any TimeoutCommand.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class OortGetDataCommand : TimeoutCommand
    {
        public OortGetDataCommand() : base((int)ServerCommand.OortGetInfo)
        {
        }

        protected override Services.Response DoProcessResponse(CommandData data)
        {
            return base.DoProcessResponse(data);
        }
    }
}
