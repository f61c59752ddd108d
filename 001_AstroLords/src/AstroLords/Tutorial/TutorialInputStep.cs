/*
 * Base for tutorial steps that wait for text submitted in an input control rather than a button
 * press. It adds a separate input control id and name to the press-button step. It subscribes to
 * TutorialControlsModel's input submit event when the tutorial starts and unsubscribes when it
 * ends. Deciding whether the submitted text qualifies is left to subclasses.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public abstract class TutorialInputStep : TutorialPressButtonStep
    {
        public TutorialInputStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    int controlId, string controlName, int inputControlId, string inputControlName, HighlightSettings highlightSettings, 
                                    string onCurrentTipKey, Advisors onCurrentTipAdvisor,
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, controlId, controlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            InputControlId = inputControlId;
            InputButtonName = inputControlName;
        }

        public int InputControlId = -1;
        public string InputButtonName = string.Empty;

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Input button id");
            DebugPanel.NumericTextField(ref InputControlId);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Input button name");
            // A null name is replaced with empty before it is shown in the text field.
            if (InputButtonName == null)
                InputButtonName = string.Empty;
            InputButtonName = GUILayout.TextField(InputButtonName);
            GUILayout.EndHorizontal();
        }

        public override void OnTutorialStart()
        {
            base.OnTutorialStart();

            TutorialControlsModel.Instance.OnInputSubmitEvent += OnInputSubmitted;
        }

        public override void OnTutorialEnd()
        {
            base.OnTutorialEnd();
            // Must mirror the subscription in OnTutorialStart; without it, the model would keep a
            // handler bound to this step after the tutorial ends.
            TutorialControlsModel.Instance.OnInputSubmitEvent -= OnInputSubmitted;
        }

        protected abstract void OnInputSubmitted(int id, string name, string text);

        /// <summary>
        /// Empty override: button presses do nothing for input steps, so only a submission can
        /// complete them.
        /// </summary>
        protected override void OnButtonControlPressed(int id, string name)
        {
        }
    }
}
