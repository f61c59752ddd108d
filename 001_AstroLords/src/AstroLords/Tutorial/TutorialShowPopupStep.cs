/*
 * Shows a tutorial popup of a chosen type with a title and text key when the step becomes current,
 * then reports the step completed to the played chapter straight away. If a GameController exists,
 * showing the popup waits until its popups are inited, but completion is not held back by that
 * wait. The companion serializer stores the popup type by enum name and both keys in CommandData
 * under the "ShowPopup" tag, which TutorialStepSerializer dispatches on.
 */
using System;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Tutorial.EventArgs;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
    public class TutorialShowPopupStep : TutorialStep
    {
        /// <summary>
        /// The editor toolbar casts these values to and from int, and serialized data stores them
        /// by member name. Reordering the members changes which toolbar label picks which type, and
        /// renaming one stops old data from parsing.
        /// </summary>
        [Beebyte.Obfuscator.SkipAttribute]
        public enum TutorialPopupType
        {
            AsteroidName = 0,
            Advisor = 1,
            Introduce = 2,
            History = 3,
            BattleTips = 4,
        }

        public TutorialPopupType PopupType;
        public string TitleKey;
        public string TextKey;

        public TutorialShowPopupStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor, TutorialPopupType popupType, string titleKey, string textKey, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            PopupType = popupType;
            TitleKey = titleKey;
            TextKey = textKey;
        }

        /// <summary>
        /// Only Name is carried over. The popup type resets to Advisor, the keys and tip are
        /// emptied, and the duration is -1, so there is no timeout.
        /// </summary>
        public override TutorialStep Clone()
        {
            return new TutorialShowPopupStep(Name, false, false, false, string.Empty,Advisors.ALL, TutorialPopupType.Advisor, string.Empty, string.Empty, -1f);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Popup {0}", PopupType.ToString()); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Popup type");
            int selected = (int)PopupType;
            // Labels are matched by position: label i selects enum value i, so the fourth label
            // selects History (3). The label list must keep the enum's order and count.
            selected = GUILayout.Toolbar(selected, new string[] { "AsteroidTutorialPopup", "MainTutorialPopup", "IntroduceTutorialPopupNew", "HistoryTutorialPopup", "BattleTips" });
            PopupType = (TutorialPopupType)selected;
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Title key");
            TitleKey = GUILayout.TextField(TitleKey);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Text key");
            TextKey = GUILayout.TextField(TextKey);
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();

            // With a GameController, Show runs inside the deferred callback; without one, it runs
            // at once.
            if (GameController.Instance != null)
            {
                GameController.Instance.WaitForPopupsInitedAndCall(() => {
                    TutorialPopupView.Show(PopupType, TitleKey, TextKey);
                });
            }
            else
            {
                TutorialPopupView.Show(PopupType, TitleKey, TextKey);
            }
            // Completion is reported right after Show is scheduled or called, so it never waits
            // for the deferred popup to appear.
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }

    public static class TutorialShowPopupStepSerializer 
    {
        public const string TypeName = "ShowPopup";
        public static TutorialShowPopupStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
        {
            string title = data.GetString("Title");
            string text = data.GetString("Text");
            // The popup type is parsed by member name, as Serialize writes it. A value that
            // matches no member makes Enum.Parse throw.
            TutorialShowPopupStep.TutorialPopupType popupType =
                (TutorialShowPopupStep.TutorialPopupType)Enum.Parse(typeof(TutorialShowPopupStep.TutorialPopupType), data.GetString("PopupType"));

            return new TutorialShowPopupStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, popupType, title, text, duration);
        }

        public static CommandData Serialize(TutorialShowPopupStep step, CommandData data)
        {
            // Only this step's own keys are added here; TutorialStepSerializer.Serialize writes
            // the shared fields before calling this.
            data.SetString("Type", TypeName);
            data.SetString("Title", step.TitleKey);
            data.SetString("Text", step.TextKey);
            data.SetString("PopupType", step.PopupType.ToString());
            return data;
        }
    }
}
