/*
 * Fills the gift event template with the event's username and message, in that order.
 */
using AstroLords.Quests;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public class UserGiftEventItemData : BaseEventItemData
	{
		public UserGiftEventItemData(GiftEventInfo eventInfo) : base(eventInfo)
		{
			localizationInfo = GetLocalizationInfo(eventInfo.username, eventInfo.message);
		}
	}
}
