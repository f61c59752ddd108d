/*
 * Maps shooting steps to and from CommandData. The shell is stored by its entity name under
 * "ShellType". Finger parameters are read first, then the press-button parameters overwrite the
 * control id, name and highlight, so only the drag vector comes from the finger read.
 */
namespace AstroLords.Tutorial
{
	
	
	//WHEN YOU CHANGE THIS CLASS, DON'T FORGET TO CHANGE SERIALIZER ALSO
	
public static class TutorialWaitForShootingStepSerializer 
{
	public const string TypeName = "TutorialWaitForShootingStep";
		
	public static TutorialWaitForShootingStep Deserialize(
			string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor,
			float duration,
			Astrolords.Datatypes.CommandData data)
		{
		string shellString = data.GetString("ShellType");
		// Relies on NameToEntityType reversing the EntityTypeToName call used in Serialize.
		EntityType shellType = Entity.NameToEntityType(shellString);
			int draggedControlId;
			string draggedControlName;
			UnityEngine.Vector2 dragVector;
			HighlightSettings highlightSettings;
			TutorialStepWithFingerSerializer.DeserializeFingerParams(data, out dragVector, out draggedControlId, out draggedControlName, out highlightSettings);
			
			//hack. starting from modern arrows version this step must have highlight even if it wasn't saved in old client version
			TutorialPressButtonStepSerializer.DeserializePressButtonParams(data, out draggedControlId, out draggedControlName, out highlightSettings);
			
			return new TutorialWaitForShootingStep(
				name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, dragVector,
				draggedControlId, draggedControlName, shellType, duration, highlightSettings);
				
		}
		
		public static Astrolords.Datatypes.CommandData Serialize(TutorialWaitForShootingStep step, Astrolords.Datatypes.CommandData data)
		{
			// Finger data is written first, then the shell name and type tag are added to the same
			// data object.
			TutorialStepWithFingerSerializer.Serialize(step, data);
			data.SetString("ShellType", Entity.EntityTypeToName(step.ShellType));
			data.SetString("Type", TypeName);
			return data;
		}
	}

}
