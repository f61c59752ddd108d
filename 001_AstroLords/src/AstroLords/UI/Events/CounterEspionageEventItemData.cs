/*
 * Formats the result of a counter-espionage battle, choosing success or failure texts by whether
 * any of the player's spies survived. The constructor stores the event first because the
 * overridden GetLocalizationInfo, called at its end, reads _eventInfo and uses localized SUCCESS_
 * or FAIL_ keys instead of the template's Title and Description.
 */
using AstroLords.Configs;
using AstroLords.Domain.Events;
using AstroLords.Helpers;
using AstroLords.Player;
using AstroLords.Quests;

namespace AstroLords.UI.Events
{
    public class CounterEspionageEventItemData : BaseEventItemData
    {
        private CounterEspionageEventInfo _eventInfo;
        
        public CounterEspionageEventItemData(CounterEspionageEventInfo eventInfo) : base(eventInfo)
        {
            _eventInfo = eventInfo;
            // The prefix is the localized UNION text followed by the union name, or the ENEMY text
            // when no union is set.
            string enemyPrefix = string.IsNullOrEmpty(eventInfo.union) ? getLocalizedValue("ENEMY") : getLocalizedValue("UNION") + eventInfo.union;
            // With 5 spies sent and 2 lost, 3 survived, giving the SPIES_REMAINING text formatted
            // with 3 plus the NEED_TO_ESPIONAGE hint; with none left both are empty.
            int survivedSpies = eventInfo.battleLog.spies - eventInfo.battleLog.lostedSpies;
            string remainingSpies = survivedSpies > 0 ? string.Format(getLocalizedValue("SPIES_REMAINING"), survivedSpies) : string.Empty;
            string needEspionage = survivedSpies > 0 ? getLocalizedValue("NEED_TO_ESPIONAGE") : string.Empty;
            // Argument order: {0} base list, {1} source base, {2} username, {3} prefix, {4}
            // connection-lost text or empty, {5} to {8} spy counts, {9} and {10} the texts above.
            localizationInfo = GetLocalizationInfo(new object[]
            {
                parseArray(eventInfo.bases), eventInfo.sourceBaseName,
                eventInfo.username, enemyPrefix,
                getLocalizedValue(eventInfo.isConnected ?  "" : "CONNECTION_LOST"),
                eventInfo.battleLog.spies, eventInfo.battleLog.enemySpies, 
                eventInfo.battleLog.lostedSpies, eventInfo.battleLog.enemyLostedSpies,
                remainingSpies, needEspionage
            });
        }
        
        protected override QuestViewConfig GetLocalizationInfo(params object[] formatingArguments)
        {
            QuestViewConfig settings = EventsLocalizationConfig.Instance.GetEventSettings(_eventInfo.typeNumber);
            string title, description;
            if(_eventInfo.battleLog.survivedSpies > 0) {
                title = string.Format(getLocalizedValue("SUCCESS_TITLE"), formatingArguments);
                description = string.Format(getLocalizedValue("SUCCESS_DESCRIPTION"), formatingArguments);
            } else {
                title = string.Format(getLocalizedValue("FAIL_TITLE"), formatingArguments);
                description = string.Format(getLocalizedValue("FAIL_DESCRIPTION"), formatingArguments);
            }
            return new QuestViewConfig(settings.Name, title, description, settings.AssociatedPicURL,
                settings.AssociatedScience,
                settings.AssociatedBuilding, settings.AssociatedBullet, settings.Advisor, settings.AssociatedPicName,
                settings.AssociatedPicAtlasName, true, null, null);
        }
    }
}
