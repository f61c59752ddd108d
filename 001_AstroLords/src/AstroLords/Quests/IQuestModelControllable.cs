/*
 * Mutates one quest: its status, its viewed flag and its command data.
 */
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
	public interface IQuestModelControllable
	{
		void ChangeStatus(QuestStatus status);

		void SetViewed();

		void ApplyCommandData(CommandData questData);
	}
}
