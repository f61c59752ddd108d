namespace AstroLords.Domain
{
	/// <summary>
	/// DAMAGED is 0 and is the default.
	/// </summary>
	public enum ShipHealthState
    {
        DAMAGED = 0,
        FIXED = 1
    }
}
