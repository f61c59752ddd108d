/*
 * Numbering starts at Prestarted = 1, so a default 0 matches no member.
 */
namespace AstroLords.Quests
{
	[global::Beebyte.Obfuscator.Skip]
	public enum QuestStatus
	{
		Prestarted = 1,
		Started,
		Completed,
		Claimed,
		Failed
	}
}
