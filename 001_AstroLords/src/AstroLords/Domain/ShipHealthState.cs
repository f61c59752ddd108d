namespace AstroLords.Domain
{
	/// <summary>
	/// Damaged is 0 and is the default.
	/// </summary>
	public enum ShipHealthState
    {
        Damaged = 0,
        Normal = 1
    }
}
