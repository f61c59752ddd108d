/*
 * Stores a send-command step as its raw JSON text under CommandJson, plus the type marker; the
 * JSON is not parsed here.
 */
using AstroLords.Quests;
using Astrolords.Datatypes;


namespace AstroLords.Tutorial {
	public static class TutorialSendCommandStepSerializer {
		public const string TypeName = "SendCommandStep";

		public static TutorialSendCommandStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			string commandJson = data.GetString("CommandJson");
			return new TutorialSendCommandStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, commandJson, duration);
		}
		
		public static CommandData Serialize(TutorialSendCommandStep step, CommandData data) {
			data.SetString("CommandJson", step.CommandJson);
			data.SetString("Type", TypeName);
			return data;
		}
	}
}
