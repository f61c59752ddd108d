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
		// Espionage and raid relations, and the directions of wars and unions.
		WAR,
		WAR_INCOMING,
		WAR_OUTGOING,
		UNION_INCOMING,
		UNION_OUTGOING
	}
}
