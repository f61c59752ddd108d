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
		TRADE_STATION,
		// Other names for the same relations: a war (espionage or raid), either way, is ENEMY; a
		// union, either way, is UNION.
		WAR = ENEMY,
		WAR_INCOMING = ENEMY,
		WAR_OUTGOING = ENEMY,
		UNION_INCOMING = UNION,
		UNION_OUTGOING = UNION
	}
}
