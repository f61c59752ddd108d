/*
 * Formats a diplomacy event with the username as {0} and the configured union breaking interval as
 * {1}, converted to hours and truncated to an int.
 */
#region

using AstroLords.Configs;
using AstroLords.Helpers;

#endregion

namespace AstroLords.UI.Events
{
    public class DiplomacyEventItemData : BaseEventItemData
    {
        public DiplomacyEventItemData(Domain.Events.BaseEventInfo eventInfo) : base(eventInfo)
        {
            var duration =
                (int) DateUtils.totalHoursFromMilliseconds(ConfigController.Instance.getConfig<Domain.DiplomacyConfig>().unionBreakingTimeInterval);
            localizationInfo = GetLocalizationInfo(eventInfo.username, duration);
        }
    }
}
