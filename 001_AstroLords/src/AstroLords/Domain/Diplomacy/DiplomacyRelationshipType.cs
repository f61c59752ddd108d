namespace AstroLords.Domain.Diplomacy
{
	/// <summary>
	/// None is 5, not the default; an unset value reads as Own.
	/// </summary>
	public enum DiplomacyRelationshipType
	{
		Own,
		Union,
		PirateRaid,
		Espionage,
		Agression,
		None,
		// A relation with anyone but the local player.
		Enemy,
		// The local player's relation with himself: the same value as Own.
		Self = Own
	}
}
