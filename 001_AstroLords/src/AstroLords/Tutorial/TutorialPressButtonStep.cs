/*
 * Defines a tutorial step that finishes when the player presses a particular UI control. While a
 * tutorial runs, the step listens to the controls model's button-pressed event. When the pressed
 * control matches its id, and its name if one is set, the step reports completion to the playing
 * chapter. The same id and name look up the control to decide whether the step can currently be
 * reached. An editor panel lets both be changed, along with the highlight settings.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial {
	public class TutorialPressButtonStep : TutorialStep {
		/// <summary>
		/// Kept as a field behind TutorialControlId so the editor can pass it by ref to the numeric
		/// field, which a property cannot be.
		/// </summary>
		protected int _tutorialControlId;

		public HighlightSettings HighlightSettings;

		public string TutorialButtonName = string.Empty;
		
		
		public TutorialPressButtonStep(string name, bool isMilestone, bool isOptional, bool isFacultative, 
			int controlId, string controlName, HighlightSettings highlightSettings, string onCurrentTipKey,
			Advisors onCurrentTipAdvisor, float duration)
			: base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration) {
			TutorialControlId = controlId;
			TutorialButtonName = controlName;
			this.HighlightSettings = highlightSettings;
		}

		public int TutorialControlId {
			get { return _tutorialControlId; }
			set { _tutorialControlId = value; }
		}

		public override TutorialStep Clone() {
			return new TutorialPressButtonStep(Name, IsMilestone, IsOptional, IsFacultative, 
				TutorialControlId, TutorialButtonName, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, Duration);
		}

		public override string DefaultDebugName {
			get { return string.Format("Pressing {0} button", TutorialControlId); }
		}

		public override bool IsAccessible {
			get {
				TutorialControl control = TutorialControlsModel.Instance.GetControl(TutorialControlId, TutorialButtonName);
				
				if (control == null) return false;
				return control.IsClickable;
			}
		}

		public override void OnEditingGUI() {
			base.OnEditingGUI();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Button id");
			DebugPanel.NumericTextField(ref _tutorialControlId);
			
			GUILayout.Label("Button name");
			if (TutorialButtonName == null) {
				TutorialButtonName = string.Empty;
			}
			TutorialButtonName = GUILayout.TextField(TutorialButtonName);
			GUILayout.EndHorizontal();
			
			HighlightSettings.OnEditingGUI();
		}

		protected virtual void OnButtonControlPressed(int id, string name) {
			if (id == TutorialControlId) {
				// An empty name acts as a wildcard. With id 5 and no name, any press of control 5
				// completes the step; with a name set, only a press carrying that exact name does.
				if (string.IsNullOrEmpty(TutorialButtonName) || TutorialButtonName == name) {
					TutorialController.PlayedChapter.OnStepCompleted(this);
				}
			}
		}

		public override void OnTutorialStart() {
			base.OnTutorialStart();
			TutorialControlsModel.Instance.OnButtonPressedEvent += OnButtonControlPressed;
		}

		public override void OnTutorialEnd() {
			base.OnTutorialEnd();
			// Unsubscribing here pairs with the subscription in OnTutorialStart; without it the
			// handler would stay attached and could complete this step after its tutorial ended.
			TutorialControlsModel.Instance.OnButtonPressedEvent -= OnButtonControlPressed;
		}
	}
}
