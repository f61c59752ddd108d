/*
 * Requests the objects in Oort cloud sectors, sending only the command id.
 */
using Astrolords.Datatypes;
using AstroLords.Common;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
    public class OortGetObjectsCommand : TimeoutCommand
    {
        public OortGetObjectsCommand() : base((int)ServerCommand.OortCloudGetObjectsInSectors)
        {
        }
    }
}
