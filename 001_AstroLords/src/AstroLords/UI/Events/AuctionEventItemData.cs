/*
 * Builds the display text of an auction event, passing its tritium value as the single format
 * argument {0}.
 */
#region

using AstroLords.Configs;
using AstroLords.Domain.Events;
using AstroLords.Helpers;

#endregion

namespace AstroLords.UI.Events
{
    public sealed class AuctionEventItemData : BaseEventItemData
    {
        public AuctionEventItemData(AuctionEventInfo eventInfo) :base(eventInfo)
        {
            localizationInfo = GetLocalizationInfo(eventInfo.tritium);
        }
    }
}
