/*
 * Adds the gift's text message, read from "text", to the base event fields.
 */
using AstroLords.Domain.Missions.Result;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class GiftEventInfo : BaseEventInfo
    {
        public readonly string message;

        public GiftEventInfo(CommandData data) : base(data)
        {
            message = data.GetString("text");
        }
    }
}
