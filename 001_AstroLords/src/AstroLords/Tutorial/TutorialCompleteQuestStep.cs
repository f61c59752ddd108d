/*
 * A tutorial step that finishes a named quest instantly on the player's behalf and then marks
 * itself complete. IsAccessible looks the quest up through QuestsModel and inspects its finish-now
 * price. OnBecameCurrentStep repeats that check and sends the complete-now request through
 * QuestsController only when it passes.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialCompleteQuestStep : TutorialStep
    {
        public string QuestName;

        public TutorialCompleteQuestStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
                                    string questName, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            QuestName = questName;
        }

        public override TutorialStep Clone()
        {
            return new TutorialCompleteQuestStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, QuestName, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Completing quest {0}", QuestName); }
        }

        /// <summary>
        /// True only if the quest exists and every entry in its finish-now price is Deuterium with
        /// a zero quantity; an empty price also passes. For example, a price of 0 Deuterium passes,
        /// while 5 Deuterium or any other entity type fails.
        /// </summary>
        public override bool IsAccessible
        {
            get
            {
                var quest = QuestsModel.Instance.GetQuestByName(QuestName, false);
                if (quest == null)
                    return false;

                EntityContainer finishPrice = quest.Config.GetQuestFinishNowDeuteriumPrice();
                foreach (EntityType type in finishPrice.Quantities.Keys)
                {
                    if (type != EntityType.Deuterium)
                        return false;
                    else if (finishPrice.GetQuantityInEntityType(type) != 0)
                        return false;
                }
                return true;
            }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Quest name");
            QuestName = GUILayout.TextField(QuestName);
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();

            if (IsAccessible)
            {
                // The quest is looked up again here; IsAccessible has just confirmed it exists, so
                // q is not null.
                var q = QuestsModel.Instance.GetQuestByName(QuestName,false);
                QuestsController.Instance.SendCompleteNow(q.Id, true);
            }
            // This runs whether or not the quest was sent, so the tutorial moves on even when it
            // could not finish the quest.
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }
}
