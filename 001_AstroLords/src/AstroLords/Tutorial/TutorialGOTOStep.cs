/*
 * A branching tutorial step: it checks whether a given control exists and is clickable, and picks
 * one of two target steps accordingly. Each target is stored as a string holding either a numeric
 * step index or a step name. PointedStep turns the chosen target into an index within the
 * currently played chapter. The step is always accessible and adds nothing of its own when it
 * becomes current.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialGOTOStep : TutorialStep
    {
        public TutorialGOTOStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                    string onCurrentTipKey, Advisors onCurrentTipAdvisor, int checkedControlId, string checkedControlName, string successStepId, string failStepId,
                                    float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            CheckedControlId = checkedControlId;
            CheckedControlName = checkedControlName;
            SuccessStepId = successStepId;
            FailStepId = failStepId;
        }

        public override TutorialStep Clone()
        {
            return new TutorialGOTOStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, CheckedControlId, CheckedControlName, SuccessStepId, FailStepId, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("If {0}{1} goto {2} else {3}", CheckedControlId, CheckedControlName, SuccessStepId, FailStepId); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public int CheckedControlId = -1;
        public string CheckedControlName = string.Empty;
        public string SuccessStepId = string.Empty;
        public string FailStepId = string.Empty;

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Checked control id");
            DebugPanel.NumericTextField(ref CheckedControlId);
            GUILayout.Label("Checked control name");
            CheckedControlName = GUILayout.TextField(CheckedControlName);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Go to step if success");
            SuccessStepId = GUILayout.TextField(SuccessStepId);
            GUILayout.Label("else go to step");
            FailStepId  = GUILayout.TextField(FailStepId);
            GUILayout.EndHorizontal();
        }

        //----------------------------------

        private static string durationString;

        /// <summary>
        /// Evaluated on each read, so the result follows the control's state at that moment rather
        /// than its state when the step became current.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                var control = TutorialControlsModel.Instance.GetControl(CheckedControlId, CheckedControlName);
                bool success = control != null && control.IsClickable;
                return success;
            }
        }

        /// <summary>
        /// Resolves the branch to a step index. A target such as "5" is returned as 5 without
        /// checking the chapter. A non-numeric target such as "intro" is looked up by name and
        /// converted with GetStepInd. An empty target is not numeric, so it also goes through the
        /// name lookup.
        /// </summary>
        public int PointedStep
        {
            get
            {
                string point;
                if(IsSuccess)
                {
                    point = SuccessStepId;
                }
                else
                {
                    point = FailStepId;
                }
                int index = -1;
                if (int.TryParse(point, out index))
                {
                    return index;
                }
                else
                {
                    var step = TutorialController.PlayedChapter.GetStep(point);
                    // A name that matches no step fails this assertion.
                    AppUtils.Assert(step != null, "GOTO points on step '" + point + "' which should have existed");
                    return TutorialController.PlayedChapter.GetStepInd(step);
                }
            }
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
        }
    }
}
