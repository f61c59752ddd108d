/*
 * Holds the single long value that a heartbeat command carries under the "servt" key.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Domain
{
    public sealed class HeartbeatInfo : ICommandAdapter
    {
        public long servt;

        public HeartbeatInfo()
        {
        }

        public void ApplyCommandData(CommandData data)
        {
            servt = data.GetLong("servt");
        }
    }
}
