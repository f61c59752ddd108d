/*
 * Maps wait-for-seconds steps to and from CommandData. Deserialize builds the step only from the
 * shared parameters passed in and never reads data, and Serialize writes nothing but the type tag.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
	//WHEN YOU CHANGE THIS CLASS, DON'T FORGET TO CHANGE SERIALIZER ALSO

	public static class TutorialWaitForSecondsStepSerializer
	{
		/// <summary>
		/// Written as the "Type" value so this serializer can be matched to stored data.
		/// </summary>
		public const string TypeName = "WaitForSecondsStep";
		
		
		public static TutorialWaitForSecondsStep Deserialize(
			string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor,
			float duration,
			Astrolords.Datatypes.CommandData data)
		{
			return new TutorialWaitForSecondsStep(
				name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration);
		}
		
		public static Astrolords.Datatypes.CommandData Serialize(TutorialWaitForSecondsStep step, Astrolords.Datatypes.CommandData data)
		{
			data.SetString("Type", TypeName);
			return data;
		}
	}
}
