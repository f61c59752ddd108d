/*
 * Starts an arena battle for a named quest when the step becomes current, then sends a get-ready
 * for the player's general at index 0. The step is reported completed after the ready call
 * finishes. It is also completed at once if the quest or general is missing or battle creation
 * fails, so the chapter does not stall there. The serializer stores only the quest name under the
 * "StartQuestFightStep" tag.
 */
using System;
using System.Text;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Config;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Tutorial.EventArgs;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
    public class TutorialStartQuestFightStep : TutorialStep
    {
        public string QuestName = string.Empty;

        public TutorialStartQuestFightStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, string questName, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            QuestName = questName;
        }

        public override string DefaultDebugName
        {
            get
            {
                return string.Format("Entering quest fight {0}", QuestName);
            }
        }

        public override bool IsAccessible
        {
            get
            {
                // Index 0 is the same general whose Id is sent by OnBecameCurrentStep.
                var lord = PlayerModel.CurrPlayer.GetGeneralByInd(0);
                if (lord == null)
                    return false;
                var questData = QuestsModel.Instance.GetQuestByName(QuestName);
                if (questData == null)
                    return false;

				// The quest must define a battle preset and have no existing battle. While this is
				// false, the base Update will not show the step's tip.
				return !String.IsNullOrEmpty(questData.BattlePreset) && !questData.BattleExists;
            }
        }

        public override TutorialStep Clone()
        {
            // Only Name is copied; the quest name is reset to empty and the duration to -1.
            return new TutorialStartQuestFightStep(Name, false, false, false, string.Empty, Advisors.ALL, string.Empty, -1f);
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("quest name = ");
            QuestName = GUILayout.TextField(QuestName);
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
            var questData = QuestsModel.Instance.GetQuestByName(QuestName);
            var head = PlayerModel.CurrPlayer.GetGeneralByInd(0);
            if (questData == null || head == null)
            {
                OnCompleted();
                return;
            }

            // CreateBattle reports back through the callback. On failure the step completes at
            // once; on success OnCompleted is handed to SendGetReady, so completion waits for that
            // call.
            ArenaController.CreateBattle(questData.Id, ((bool success) =>
            {
                if (!success)
                {
                    OnCompleted();
                    return;
                }
                ArenaController.SendGetReady(head.Id, OnCompleted);

            }));
        }

        /// <summary>
        /// Inside this class, OnCompleted calls resolve here rather than to the base
        /// TutorialStep.OnCompleted. This version reports to the played chapter instead of raising
        /// subscribed responders.
        /// </summary>
        private void OnCompleted()
        {
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }

    public static class TutorialStartQuestFightStepSerializer
    {
        public const string TypeName = "StartQuestFightStep";
        public static TutorialStartQuestFightStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
            string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
        {
            string questName = data.GetString("QuestName");
            return new TutorialStartQuestFightStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, questName, duration);
        }

        public static CommandData Serialize(TutorialStartQuestFightStep step, CommandData data)
        {
            data.SetString("QuestName", step.QuestName);
            data.SetString("Type", TypeName);
            return data;
        }
    }
}
