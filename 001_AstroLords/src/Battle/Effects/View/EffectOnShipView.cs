namespace Battle.Effects.View
{
	/// <summary>
	/// The pooled view of an effect on a ship; it stands on the ship, and the effect moves it
	/// along every frame and pushes it back to the pool when it ends.
	/// </summary>
	public class EffectOnShipView : PoolItem
	{
		public void Init(ShipBase ship, long endTime)
		{
			transform.position = ship.transform.position;
		}
	}
}
