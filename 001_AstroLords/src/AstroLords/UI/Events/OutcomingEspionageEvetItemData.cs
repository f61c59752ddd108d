/*
 * Builds text for an outgoing espionage event from spy battle counts. With a positive access level
 * the standard template is used. Otherwise the description comes from the not-accessed text,
 * formatted with the same arguments, while the name, pictures and advisor come from the event's
 * config.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Quests;
using UnityEngine;
using UnityEngine.Assertions;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
	public class OutcomingEspionageEvetItemData : BaseEventItemData
	{
		private IncomingEspionageEventInfo _eventInfo;

		public OutcomingEspionageEvetItemData(IncomingEspionageEventInfo eventInfo) : base(eventInfo)
		{
			_eventInfo = eventInfo;
			// Surviving spies (sent minus lost, floored at zero) appear twice, at positions 4 and
			// 9. Example: 5 sent and 7 lost give 0, not -2.
			localizationInfo = GetLocalizationInfo(new object[]{eventInfo.baseName, eventInfo.GetBaseNameByPlayerType(eventInfo.baseInfo.name), DiplomacyService.GetLocalizedUsername(eventInfo.username, eventInfo.playerType), eventInfo.accessLevelId,
				Mathf.Max(eventInfo.battleLog.spies - eventInfo.battleLog.lostedSpies, 0),
				eventInfo.battleLog.spies,  eventInfo.battleLog.enemySpies,
				eventInfo.battleLog.lostedSpies,
				eventInfo.battleLog.enemyLostedSpies,
				Mathf.Max(eventInfo.battleLog.spies - eventInfo.battleLog.lostedSpies, 0),
				eventInfo.evacuatedSpies});
		}

		/// <summary>
		/// Runs from the constructor after _eventInfo is set; the access level is read through
		/// base.eventInfo cast to the incoming espionage type.
		/// </summary>
		protected override QuestViewConfig GetLocalizationInfo(params object[] formatingArguments)
		{
			if ((base.eventInfo as IncomingEspionageEventInfo).accessLevelId > 0)
				return base.GetLocalizationInfo(formatingArguments);

			// Reached only for access levels of zero or below.
			QuestViewConfig eventSettings = EventsLocalizationConfig.Instance.GetEventSettings(eventInfo.typeNumber);
            string description = string.Format(getLocalizedValue("NOT_ACCESSED"), formatingArguments);
            string eventTitle;
           
            if (_eventInfo.accessLevelId > 0)
            {
				eventTitle = string.Format(eventSettings.Title, formatingArguments);
            }
            else
            {
				eventTitle = string.Format(getLocalizedValue("NOT_ACCESSED_TITLE"), formatingArguments);
            }
            
            return new QuestViewConfig(eventSettings.Name, eventTitle, description, eventSettings.AssociatedPicURL, eventSettings.AssociatedScience, eventSettings.AssociatedBuilding, eventSettings.AssociatedBullet, eventSettings.Advisor, eventSettings.AssociatedPicName, eventSettings.AssociatedPicAtlasName, true, null, null);
		}
	}
}
