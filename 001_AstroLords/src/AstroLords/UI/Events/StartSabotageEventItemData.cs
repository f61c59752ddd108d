/*
 * Fills the sabotage-start template with the username, base name, localized sabotage type and
 * percentage, in that order.
 */
using UnityEngine;
using AstroLords.Quests;
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public sealed class StartSabotageEventItemData : BaseEventItemData
	{		
		public StartSabotageEventItemData(SabotageEventInfo eventInfo) : base(eventInfo) 
		{
			localizationInfo = GetLocalizationInfo(eventInfo.username, eventInfo.baseName, getLocalizedValue(eventInfo.sabotageType.ToString()), eventInfo.percentage);
		}
	}
}
