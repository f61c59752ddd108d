namespace Assets.Scripts.GameServer
{
	/// <summary>
	/// A player's battle statistics as the game server reports them; the battle's team totals
	/// name it.
	/// </summary>
	public class StatisticsInfo
	{
	}
}
