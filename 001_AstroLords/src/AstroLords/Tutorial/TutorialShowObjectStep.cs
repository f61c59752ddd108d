/*
 * Defines a tutorial step that shows or hides a named object through the hideable-buttons model
 * and completes at once. On becoming current, it applies the Enabled state to ShowableName and
 * reports completion to the playing chapter in the same call. When the tutorial ends, the object
 * returns to its default state.
 */
using AstroLords.Quests;
using UnityEngine;


namespace AstroLords.Tutorial {
	public class TutorialShowObjectStep : TutorialStep {
		public string ShowableName;
		
		/// <summary>
		/// Passed as the shown state for ShowableName when the step becomes current.
		/// </summary>
		public bool Enabled;
		
		public TutorialShowObjectStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, string showableName, bool enable, float duration)
			: base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration) {
			ShowableName = showableName;
			Enabled = enable;
		}
		public override TutorialStep Clone() {
			return new TutorialShowObjectStep(Name, false, false, false, string.Empty, 
				Advisors.ALL, string.Empty, false, -1f);
		}

		public override string DefaultDebugName {
			get { return string.Format("Showing tutorial object {0}", ShowableName); }
		}

		public override bool IsAccessible {
			get {
				return true;
			}
		}

		public override void OnEditingGUI() {
			base.OnEditingGUI();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Showable GameObject name");
			ShowableName = GUILayout.TextField(ShowableName);
			Enabled = GUILayout.Toggle(Enabled, "Enabled");
			GUILayout.EndHorizontal();
		}

		public override void OnBecameCurrentStep() {
			base.OnBecameCurrentStep();
			TutorialHideableButtonsModel.SetShowableShown(ShowableName, Enabled);
			TutorialController.PlayedChapter.OnStepCompleted(this);
		}

		public override void OnTutorialEnd() {
			base.OnTutorialEnd();
			TutorialHideableButtonsModel.SetShowableDefaultState(ShowableName);
		}
	}
}
