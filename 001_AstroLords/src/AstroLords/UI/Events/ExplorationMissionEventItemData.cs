/*
 * Formats an exploration mission event: {0} base name, {1} localized object type, {2} delivery
 * details; its picture is the object type's sprite in MainGUIAtlas instead of the template's.
 */
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
    public class ExplorationMissionEventItemData : BaseEventItemData
    {
        public ExplorationMissionEventItemData(ExplorationMissionEventInfo eventInfo) : base(eventInfo)
        {
            // An obtained value of -1 leaves the details empty; otherwise they report explored,
            // the upper-cased resource type's text and obtained.
            var detailedText = eventInfo.obtained == -1
                ? string.Empty
                : string.Format(getLocalizedValue("EXPLORERS_DELIVERED"),
                    eventInfo.explored, getLocalizedValue(eventInfo.resourceType.ToString().ToUpper()), eventInfo.obtained);
            
            localizationInfo = GetLocalizationInfo(new object[]
                {
                    eventInfo.baseName, getLocalizedValue(eventInfo.objectType.ToString()),
                        detailedText
                }
                );
        }

        public override string GetAssociatedPicName()
        {
            return (eventInfo as ExplorationMissionEventInfo).objectType.ToString();
        }

        public override string GetAssociatedPicAtlas()
        {
            return "MainGUIAtlas";
        }
    }
}
