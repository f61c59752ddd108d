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
		// A relation with the local player himself, or with anyone else.
		Self,
		Enemy
	}
}
