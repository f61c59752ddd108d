/*
 * Maps a press-on-building step to CommandData. The building type is stored by name through
 * Entity's EntityTypeToName and read back with NameToEntityType; MinLevel is stored as an int.
 */
using AstroLords.Quests;
using Astrolords.Datatypes;
using AstroLords.Base;

namespace AstroLords.Tutorial {
	public static class TutorialPressOnBuildingStepSerializer {
		public const string TypeName = "PressOnBuilding";
		
		public static TutorialPressOnBuildingStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			EntityType buildingType = Entity.NameToEntityType(data.GetString("BuildingType"));
			int minLevel = data.GetInt("MinLevel");
			return new TutorialPressOnBuildingStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, buildingType, minLevel, duration);
		}
        
		public static CommandData Serialize(TutorialPressOnBuildingStep step, CommandData data) {
			data.SetString("Type", TypeName);
			data.SetString("BuildingType", Entity.EntityTypeToName(step.buildingType));
			data.SetInt("MinLevel", step.minLevel);
			return data;
		}
	}
}
