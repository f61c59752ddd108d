/*
 * Fills the trade-station event template with the base name and the trade station's name, in that
 * order.
 */
using AstroLords.Configs;
using AstroLords.Quests;
using AstroLords.Domain.Events;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
	public class TradeStationEventItemData : BaseEventItemData
	{		
		public TradeStationEventItemData(TradeStationEventInfo eventInfo) : base(eventInfo) 
		{			
			localizationInfo = GetLocalizationInfo(eventInfo.baseName, eventInfo.tradeStationName);
		}
	}
}
