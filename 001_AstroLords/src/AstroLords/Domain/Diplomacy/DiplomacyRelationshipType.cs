namespace AstroLords.Domain.Diplomacy
{
	/// <summary>
	/// None is the last member, 5, not the default; an unset value reads as Own.
	/// </summary>
	public enum DiplomacyRelationshipType
	{
		Own,
		Union,
		PirateRaid,
		Espionage,
		Agression,
		None
	}
}
