/*
 * Marks a named hideable interface element as unblocked in TutorialHideableButtonsModel when the
 * step becomes current, then reports the step completed at once. It is always accessible, so its
 * tip can show as soon as it is current. The serializer stores only the element name under the
 * "TutorialUnblockButtonStep" tag.
 */
using System;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Tutorial.EventArgs;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
    public class TutorialUnblockButtonStep : TutorialStep
    {
        /// <summary>
        /// The name passed to TutorialHideableButtonsModel.AddUnblockedButton.
        /// </summary>
        public string HideableName;

        public TutorialUnblockButtonStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, string hideableName, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        { 
            HideableName = hideableName;
        }

        public override TutorialStep Clone()
        {
            // Only Name is copied; the element name resets to empty and the duration to -1.
            return new TutorialUnblockButtonStep(Name, false, false, false, string.Empty, Advisors.ALL, string.Empty, -1f);
        }

        private static string durationString;

        public override string DefaultDebugName
        {
            get { return string.Format("Unblocking interface part {0}", HideableName); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Hideable GameObject name");
            HideableName = GUILayout.TextField(HideableName);
            GUILayout.EndHorizontal();

        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
            // The element is registered before the step reports completion, so the unblock is
            // already in place when OnStepCompleted runs.
            TutorialHideableButtonsModel.AddUnblockedButton(HideableName, true);
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }

    public static class TutorialUnblockButtonStepSerializer
    {
        public const string TypeName = "TutorialUnblockButtonStep";
        public static TutorialUnblockButtonStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
        {
            string hideableName = data.GetString("HideableName");
            return new TutorialUnblockButtonStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, hideableName, duration);
        }

        public static CommandData Serialize(TutorialUnblockButtonStep step, CommandData data)
        {
            data.SetString("HideableName", step.HideableName);
            // Type is written after HideableName; TutorialStepSerializer.Deserialize uses it to
            // pick this serializer.
            data.SetString("Type", TypeName);
            return data;
        }
    }
}
