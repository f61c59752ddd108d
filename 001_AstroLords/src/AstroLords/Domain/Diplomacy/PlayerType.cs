namespace AstroLords.Domain.Diplomacy
{
	/// <summary>
	/// USER is 0, so an unset value defaults to USER rather than NONE.
	/// </summary>
	public enum PlayerType
	{
		USER,
		ALIEN,
		ANY,
		NONE,
		// The local player's own side of a relation: a player of the game, the same value as USER.
		MINE = USER,
		// A player of the game, as opposed to the aliens: the same value as USER.
		CIVILIAN = USER
	}
}
