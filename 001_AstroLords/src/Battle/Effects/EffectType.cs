namespace Battle.Effects
{
	/// <summary>
	/// Kinds of timed effects on a ship; the values are the ids the server sends as "effectType".
	/// </summary>
	public enum EffectType
	{
		Blindness = 0,
		AnotherDimension = 1,
		Invisibility = 2,
		Disability = 3,
		Invulnerability = 4,
		UnlimEnergy = 5,
		Bog = 6,
		Disability2 = 7,
		Dispel = 8,
		InvulnerabilityToEffects = 9,
		ImmortalityAfterJoin = 10,
		Retreat = 11
	}
}
