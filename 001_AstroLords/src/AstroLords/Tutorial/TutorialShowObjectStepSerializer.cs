/*
 * Maps a show-object step to CommandData. The step's ShowableName is stored under the HideableName
 * key, so readers and writers of these records must use that key rather than the property name.
 */
using AstroLords.Quests;
using Astrolords.Datatypes;


namespace AstroLords.Tutorial {
	public static class TutorialShowObjectStepSerializer {
		public const string TypeName = "TutorialShowObjectStep";

		public static TutorialShowObjectStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
			string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			string hideableName = data.GetString("HideableName");
			bool enabled = data.GetBool("Enabled");
			return new TutorialShowObjectStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, 
				onCurrentTipAdvisor, hideableName, enabled, duration);
		}
        
		public static CommandData Serialize(TutorialShowObjectStep step, CommandData data) {
			data.SetString("HideableName", step.ShowableName);
			data.SetBool("Enabled", step.Enabled);
			data.SetString("Type", TutorialShowObjectStepSerializer.TypeName);
			return data;
		}
	}
}
