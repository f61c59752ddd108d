/*
 * Reads and writes the quest name of a TutorialCompleteQuestStep in CommandData. The shared step
 * fields arrive as arguments, and Serialize also records the TypeName that identifies this kind of
 * step.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
    public static class TutorialCompleteQuestStepSerializer
    {
        public const string TypeName = "TutorialCompleteQuestStep";

        public static TutorialCompleteQuestStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,string onCurrentTipKey, Advisors onCurrentTipAdvisor,
                                                            float duration, CommandData data)
        {
            string questName = data.GetString("QuestName");
            return new TutorialCompleteQuestStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, questName, duration);
        }

        public static CommandData Serialize(TutorialCompleteQuestStep step, CommandData data)
        {
            // This key is always written, so data produced here always carries the quest name that
            // Deserialize reads.
            data.SetString("QuestName", step.QuestName);
            data.SetString("Type", TypeName);
            return data;
        }
    }
}
