namespace BaseLogic
{
	/// <summary>
	/// How many hexes a building occupies on the asteroid ("ONE", "THREE", "SEVEN" in the
	/// buildings config); None when the config names none of them.
	/// </summary>
	public enum BuildingPositionType
	{
		None,
		SingleHex,
		TripleHex,
		SevenHex
	}
}
