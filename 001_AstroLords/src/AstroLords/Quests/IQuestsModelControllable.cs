/*
 * The same quest changes, addressed by quest id across a collection, plus adding quests.
 */
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
	public interface IQuestsModelControllable
	{
		void ChangeQuestState(long questId, QuestStatus status);

		void SetQuestViewed(long questId);

		void AddQuest(QuestModel quest);

		void UpdateQuest(long questId, CommandData data);
	}
}
