/*
 * Shows a mail event with its message as the title, empty name and description, and the MAIN
 * advisor, so it lands in that group.
 */
using AstroLords.Configs;
using AstroLords.Quests;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public class MailEventItemData : BaseEventItemData
	{		
		public MailEventItemData(MailEventInfo eventInfo) : base(eventInfo)
		{			
			localizationInfo = new QuestViewConfig(string.Empty, eventInfo.Message, string.Empty, string.Empty,  null, null, null, Advisors.MAIN, "no pic", "no pic atlas", true, null, null);
		}
	}
}
