/*
 * Describes spies evacuated from a base. When isConnected is false, a connection-lost sentence
 * naming the source base is passed as the last argument; otherwise that argument is empty.
 */
using AstroLords.Configs;
using AstroLords.Quests;
using AstroLords.Domain.Events;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
	public class SpiesEvacuationEventItemData : BaseEventItemData
	{		
		public SpiesEvacuationEventItemData(SpiesEvacuationEventInfo eventInfo) : base(eventInfo) 
		{			
			string connectionLost = !eventInfo.isConnected ? string.Format(getLocalizedValue("CONNECTION_LOST"), eventInfo.GetBaseNameByPlayerType(eventInfo.sourceBaseName)) : string.Empty;
			localizationInfo = GetLocalizationInfo(eventInfo.GetBaseNameByPlayerType(eventInfo.sourceBaseName), DiplomacyService.GetLocalizedUsername(eventInfo.username, eventInfo.playerType), eventInfo.baseName, connectionLost);
		}
	}
}
