/*
 * A text-input tutorial step that is completed when the submitted text parses to a number at least
 * as large as the configured minimum. TutorialInputStep handles the subscription to input events
 * and routes each submission to OnInputSubmitted here.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialInputNumberStep : TutorialInputStep
    {
        public TutorialInputNumberStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    int controlId, string controlName, int inputControlId, string inputControlName, HighlightSettings highlightSettings, 
                                    string onCurrentTipKey, Advisors onCurrentTipAdvisor, int minInput,
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, controlId, controlName, inputControlId, inputControlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            this.minInput = minInput;
        }

        public override TutorialStep Clone()
        {
            return new TutorialInputNumberStep(Name, IsMilestone, IsOptional, IsFacultative, TutorialControlId, TutorialButtonName,
                                        InputControlId, InputButtonName, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, minInput, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Input number more than {0}", minInput); }
        }

        /// <summary>
        /// Edited in the GUI and stored by the serializer under "MinInput".
        /// </summary>
        public int minInput;

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Min input");
            DebugPanel.NumericTextField(ref minInput);
            GUILayout.EndHorizontal();
        }

        protected override void OnInputSubmitted(int id, string name, string text)
        {
            // The submission must come from the input control's id. The name must also match,
            // unless InputButtonName is empty, in which case any name is accepted.
            if (id == InputControlId)
            {
                if (string.IsNullOrEmpty(InputButtonName) || InputButtonName == name)
                {
                    int val;
                    // A failed parse leaves val at 0, so non-numeric text counts as zero. The
                    // check is inclusive: with minInput 3, "3" and "10" complete the step, while
                    // "2" or "abc" do not. With minInput 0, any text does.
                    int.TryParse(text, out val);
                    if (val >= minInput)
                        TutorialController.PlayedChapter.OnStepCompleted(this);
                }
            }
        }
    }
}
