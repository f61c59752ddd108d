/*
 * Fills its template with the username alone; the events table uses it for outbid auction events.
 */
using AstroLords.Quests;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public class UserEventItemData : BaseEventItemData
	{		
		public UserEventItemData(BaseEventInfo eventInfo)
			: base(eventInfo) 
		{			
			localizationInfo = GetLocalizationInfo(eventInfo.username);
		}
	}
}
