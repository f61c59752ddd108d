/*
 * Reads and writes the fields of a press-button step in CommandData. DeserializePressButtonParams
 * is shared with step types built on press-button steps, so it returns the values through out
 * parameters instead of building a step. It prefers the current keys and falls back to the older
 * dragged-control keys.
 */
using System;
using AstroLords.Quests;
using Astrolords.Datatypes;
using Scripts.Tutorial;
using UnityEngine;
using Assets.Scripts.Utilities;

namespace AstroLords.Tutorial {
	public static class TutorialPressButtonStepSerializer {
		public const string TypeName = "PressButtonStep";
		
		public static void DeserializePressButtonParams(CommandData data, out int controlId, out string controlName, out HighlightSettings highlightSettings) {
			if (data.ContainsKey("TutorialControlId")) {
				controlId = data.GetInt("TutorialControlId");
			}
			else {
				//For Compatibility
				controlId = data.GetInt("DraggedControlId");
			}
			
			// The name defaults to empty, which the step treats as matching any pressed name.
			controlName = string.Empty;
			if (data.ContainsKey("TutorialControlName")) {
				controlName = data.GetString("TutorialControlName");
			}
			else if (data.ContainsKey("DraggedControlName")) {
//For Compatibility
				controlName = data.GetString("DraggedControlName");
			}
			
			highlightSettings = HighlightSettingsSerializer.Deserialize(data);
		}

		public static TutorialPressButtonStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration, CommandData data) {
			int controlId; string controlName; HighlightSettings highlightSettings;
			DeserializePressButtonParams(data, out controlId, out controlName, out highlightSettings);
			
			return new TutorialPressButtonStep(name, isMilestone, isOptional, isFacultative, controlId, controlName, highlightSettings, 
				onCurrentTipKey, onCurrentTipAdvisor, duration);
		}
        
		public static CommandData Serialize(TutorialPressButtonStep step, CommandData data) {
			data.SetString("Type", TypeName);
			data.SetInt("TutorialControlId", step.TutorialControlId);
			// An empty name is left out rather than stored; reading a record without it gives back
			// the empty default.
			if (!string.IsNullOrEmpty(step.TutorialButtonName)) {
				data.SetString("TutorialControlName", step.TutorialButtonName);
			}
			// Highlight settings go into the same flat data object, alongside the step's own keys.
			HighlightSettingsSerializer.Serialize(step.HighlightSettings, data);
			return data;
		}
	}
}
