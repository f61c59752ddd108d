/*
 * Parses a spy evacuation event with an optional connection flag.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class SpiesEvacuationEventInfo : EventWithBaseInfo
    {
        public readonly bool isConnected;

        public SpiesEvacuationEventInfo(CommandData data) : base(data)
        {
            // When "connected" is absent, isConnected stays false.
            if (data.ContainsKey("connected"))
            {
                isConnected = data.GetBool("connected");
            }
        }
    }
}
