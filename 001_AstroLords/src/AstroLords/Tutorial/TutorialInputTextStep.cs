/*
 * A text-input tutorial step that is completed when the submitted text reaches a minimum length.
 * It relies on TutorialInputStep for the event subscription and only decides whether a given
 * submission qualifies.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialInputTextStep : TutorialInputStep
    {
        public TutorialInputTextStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    int controlId, string controlName, int inputControlId, string inputControlName, HighlightSettings highlightSettings, 
                                    string onCurrentTipKey, Advisors onCurrentTipAdvisor, int minInput, 
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, controlId, controlName, inputControlId, inputControlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            this.minInput = minInput;
        }

        public override TutorialStep Clone()
        {
            return new TutorialInputTextStep(Name, IsMilestone, IsOptional, IsFacultative, TutorialControlId, TutorialButtonName,
                                        InputControlId, InputButtonName, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, minInput, Duration);
        }


        public override string DefaultDebugName
        {
            get { return string.Format("Input text more than {0} keys",minInput); }
        }

        /// <summary>
        /// Minimum number of characters; the serializer stores it under "MinKeys".
        /// </summary>
        public int minInput;

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Keys to input");
            DebugPanel.NumericTextField(ref minInput);
            GUILayout.EndHorizontal();
        }

        protected override void OnInputSubmitted(int id, string name, string text)
        {
            if (id == InputControlId)
            {
                // An empty InputButtonName matches any control name that comes with the right id;
                // otherwise the name must match exactly.
                if (string.IsNullOrEmpty(InputButtonName) || InputButtonName == name)
                {
                    // Length is compared inclusively: with minInput 4, "abcd" completes the step
                    // and "abc" does not. Null text never completes it, while with minInput 0 any
                    // non-null text, even empty, does.
                    if(text != null && text.Length >= minInput)
                        TutorialController.PlayedChapter.OnStepCompleted(this);
                }
            }
        }
    }
}
