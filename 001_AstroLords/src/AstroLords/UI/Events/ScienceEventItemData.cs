/*
 * Shows a completed-science event using the science's name and the level reached.
 */
using UnityEngine;
using AstroLords.Quests;
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public sealed class ScienceEventItemData : BaseEventItemData
	{		
		public ScienceEventItemData(ScienceEventInfo eventInfo) : base(eventInfo) 
		{			
			localizationInfo = GetLocalizationInfo(eventInfo.scienceItem.name, eventInfo.scienceItem.level);
		}
		
		/// <summary>
		/// formatingArguments[0] is the science name, used to look up both its localized title and
		/// its picture, which replaces the config's picture name; [1] is the level and appears only
		/// in the description.
		/// </summary>
		protected override QuestViewConfig GetLocalizationInfo(params object[] formatingArguments)
		{
			QuestViewConfig eventSettings = EventsLocalizationConfig.Instance.GetEventSettings(eventInfo.typeNumber);
			string iconName = AstroLordsLocalization.getFormat("sciences_{0}_picture", new object[] { formatingArguments[0].ToString()});
			string scienceName = AstroLordsLocalization.getFormat("sciences_{0}_title", new object[] { formatingArguments[0].ToString()});
			
			string description = string.Format(eventSettings.Description, scienceName, formatingArguments[1]);
			string eventTitle = string.Format(eventSettings.Title, scienceName);
			
			return new QuestViewConfig(eventSettings.Name, eventTitle, description, eventSettings.AssociatedPicURL, eventSettings.AssociatedScience, eventSettings.AssociatedBuilding, eventSettings.AssociatedBullet, eventSettings.Advisor, iconName, eventSettings.AssociatedPicAtlasName, true, null, null);
		}
	}
}
