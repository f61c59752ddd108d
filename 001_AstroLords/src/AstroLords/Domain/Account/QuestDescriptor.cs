/*
 * Describes a quest as a buff source by id. The quest is looked up in QuestsModel on every title
 * read, and its name fills the QUEST_BUFF_{0}_TITLE key; a fixed placeholder is shown when no
 * quest has that id.
 */
using System.Collections;

namespace AstroLords.Domain.Account
{
    public class QuestDescriptor : BuffableDescriptor
    {
        public readonly long QuestId;

        public QuestDescriptor(ArrayList array)
            : base(array)
        {
            this.QuestId = long.Parse((string) array[0]);
        }
        
        public QuestDescriptor(long questId)
            : base(EntityType.Quest)
        {
            this.QuestId = questId;
        }

        public override string localizedName
        {
            get
            {
                var quest = AstroLords.Quests.QuestsModel.Instance.GetQuestById(QuestId);
                if (quest==null)
                {
                    return "Unknown quest";
                }
                return AstroLordsLocalization.getFormat("QUEST_BUFF_{0}_TITLE", quest.Name);
            }
        }
    }
}
