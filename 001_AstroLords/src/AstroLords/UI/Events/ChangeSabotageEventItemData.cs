/*
 * Formats a sabotage change event: {0} username, {1} base name, {2} the sabotage type localized
 * under the event-type prefix, {3} percentage.
 */
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
    public class ChangeSabotageEventItemData : BaseEventItemData
    {
        public ChangeSabotageEventItemData(SabotageEventInfo eventInfo) : base(eventInfo)
        {
            localizationInfo = GetLocalizationInfo(new object[]
            {
                eventInfo.username, eventInfo.baseName, getLocalizedValue(eventInfo.sabotageType.ToString()),
                eventInfo.percentage
            });
        }
        
        
    }
}
