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
		// The local player's own side of a relation.
		MINE
	}
}
