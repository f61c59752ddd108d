/*
 * Completes once the science service reports a named science studied to a given level. The check
 * runs once when the step becomes current, so a science learned earlier finishes right away, and
 * then again on each Update until the chapter marks the step completed. Both checks skip quietly
 * while the service instance or its storage is null. The serializer stores the name and level
 * under the "WaitForLearningScience" tag.
 */
using System;
using System.Text;
using AstroLords.Services;
using UnityEngine;
using AstroLords.Tutorial.EventArgs;
using AstroLords.Quests;
using Astrolords.Datatypes;

namespace AstroLords.Tutorial
{
    public class TutorialWaitForLearningScienceStep : TutorialStep
    {
        public string scienceName;
        /// <summary>
        /// The level passed to IsScienceStudied; Clone resets it to 1.
        /// </summary>
        public int scienceLevel;

        public TutorialWaitForLearningScienceStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, string scienceName, int scienceLevel, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            this.scienceName = scienceName;
            this.scienceLevel = scienceLevel;
        }

        public override TutorialStep Clone()
        {
            // Only Name is copied; the science name becomes empty, the level 1 and the duration
            // -1.
            return new TutorialWaitForLearningScienceStep(Name, false, false, false, string.Empty, Advisors.ALL, string.Empty, 1, -1f);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Learning science {0} lvl {1}",scienceName, scienceLevel); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Science name");
            scienceName = GUILayout.TextField(scienceName);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Science lvl");
            DebugPanel.NumericTextField(ref scienceLevel);
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
            // Like Update, this call checks the service and storage for null first.
            if (ScienceService.instance != null && ScienceService.instance.Storage != null && ScienceService.instance.Storage.IsScienceStudied(scienceName, scienceLevel))
            {
                // Completing here means a science learned before the step became current does not
                // wait for the next Update.
                TutorialController.PlayedChapter.OnStepCompleted(this);
            }
        }

        public override void Update()
        {
            // base.Update runs first and may complete the step by timeout; the IsCompleted check
            // below then stops a second report.
            base.Update();
            // Once the chapter counts this step as completed, polling stops, so OnStepCompleted is
            // not sent again on every update.
            if (TutorialController.PlayedChapter.IsCompleted(this))
                return;
            
            if (ScienceService.instance != null && ScienceService.instance.Storage != null &&  ScienceService.instance.Storage.IsScienceStudied(scienceName, scienceLevel))
            {
				TutorialController.PlayedChapter.OnStepCompleted(this);
            }
        }
    }

    public static class TutorialWaitForLearningScienceStepSerializer
    {
        public const string TypeName = "WaitForLearningScience";
        public static TutorialWaitForLearningScienceStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
        {
            string sciName = data.GetString("ScienceName");
            int sciLvl = data.GetInt("ScienceLvl");
            return new TutorialWaitForLearningScienceStep(name, isMilestone, isOptional, isFacultative,onCurrentTipKey, onCurrentTipAdvisor, sciName, sciLvl, duration);
        }

        public static CommandData Serialize(TutorialWaitForLearningScienceStep step, CommandData data)
        {
            data.SetString("Type", TypeName);
            data.SetString("ScienceName", step.scienceName);
            // Written as "ScienceLvl", which is the key Deserialize reads back.
            data.SetInt("ScienceLvl",step.scienceLevel);
            return data;
        }
    }
}
