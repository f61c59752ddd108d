/*
 * Reads and writes CommandInd under the "CommandInd" key, and writes the type tag. Both methods
 * must use the same key.
 */
namespace AstroLords.Tutorial
{
	
	
	//WHEN YOU CHANGE THIS CLASS, DON'T FORGET TO CHANGE SERIALIZER ALSO
	
public static class TutorialWaitForSentCommandStepSerializer 
{
	public const string TypeName = "TutorialWaitForSentCommandStep";
	
	public static TutorialWaitForSentCommandStep Deserialize(
			string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor,
			float duration,
			Astrolords.Datatypes.CommandData data)
		{
		int commandInd = data.GetInt("CommandInd");
			return new TutorialWaitForSentCommandStep(
				name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, commandInd, duration);
		}
		
		public static Astrolords.Datatypes.CommandData Serialize(TutorialWaitForSentCommandStep step, Astrolords.Datatypes.CommandData data)
		{
			// The key must match the one Deserialize reads, or the index is lost on reload.
			data.SetInt("CommandInd", step.CommandInd);
			data.SetString("Type", TypeName);
			return data;
		}
}
}
