/*
 * Reports espionage by an unidentified party, giving the template only the base name and the
 * number of spies lost.
 */
using AstroLords.Configs;
using AstroLords.Quests;
using AstroLords.Domain.Events;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
	public class UnknownIncomingEspionageEventItemData : BaseEventItemData
	{		
		public UnknownIncomingEspionageEventItemData(UnknownIncomingEspionageEventInfo eventInfo) : base(eventInfo) 
		{			
			localizationInfo = GetLocalizationInfo(eventInfo.baseName, eventInfo.lostedSpies);
		}
	}
}
