/*
 * Maps a press-on-hex step to CommandData, writing the press-button fields first and its own
 * fields after. RequiredEntity is stored by enum name only when it is set. The explored filter
 * becomes one optional IsExplored flag: absent means either, true means explored, false means
 * unexplored.
 */
using System;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.Quests;
using Astrolords.Datatypes;


namespace AstroLords.Tutorial {
	public static class TutorialPressOnHexStepSerializer {
		public const string TypeName = "PressOnHexStep";
		
		public static TutorialPressOnHexStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			OortEntityType requiredEntity = OortEntityType.UNKNOWN;
			if (data.ContainsKey("RequiredEntity")) {
				requiredEntity = (OortEntityType)Enum.Parse(typeof(OortEntityType), data.GetString("RequiredEntity"));
			}
			bool isExplored = false;
			bool hatExploredParameter = false;
			if (data.ContainsKey("IsExplored")) {
				hatExploredParameter = true;
				isExplored = data.GetBool("IsExplored");
			}
			
			int controlId; string controlName; HighlightSettings highlightSettings;
			TutorialPressButtonStepSerializer.DeserializePressButtonParams(data, out controlId, out controlName, out highlightSettings);
			
			// IsExplored false gives exploredRequired false and notExploredRequired true; if the
			// key is absent, both are false.
			return new TutorialPressOnHexStep(name, isMilestone, isOptional, isFacultative, controlId, 
				controlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration, requiredEntity, isExplored, hatExploredParameter && !isExplored);
		}
		
		public static CommandData Serialize(TutorialPressOnHexStep step, CommandData data) {
			data = TutorialPressButtonStepSerializer.Serialize(step, data);
			// This overwrites the PressButtonStep type written by the call above, so it must come
			// after that call.
			data.SetString("Type", TypeName);
			if (step.RequiredEntity != OortEntityType.UNKNOWN) {
				data.SetString("RequiredEntity", step.RequiredEntity.ToString());
			}
			if (step.NotExploredRequired || step.ExploredRequired) {
				data.SetBool("IsExplored", step.ExploredRequired);
			}
			
			return data;
		}
	}
}
