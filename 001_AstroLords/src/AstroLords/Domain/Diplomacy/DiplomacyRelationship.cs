namespace AstroLords.Domain.Diplomacy
{
	/// <summary>
	/// ENEMY is 0, so an unset relationship defaults to ENEMY, not NEUTRAL.
	/// </summary>
	public enum DiplomacyRelationship
	{
		ENEMY,
		UNION,
		NEUTRAL,
		AI,
		OWN,
		TRADE_STATION
	}
}
