/*
 * Negative effect that hides the ship while active and shows it again on Stop.
 */
namespace Battle.Effects
{
	public sealed class AnotherDimension : EffectOnShip
	{
		public AnotherDimension(ShipBase ship, EffectType effectType, long endTime) : base(ship, effectType, endTime)
		{
		}

		/// <summary>
		/// Skips the base Start, so no view exists; base.Stop then only adds effect
		/// invulnerability.
		/// </summary>
		public override void Start()
		{
			_ship.IsVisible = false;
		}

		public override void Stop()
		{
			_ship.IsVisible = true;
		    base.Stop();
		}

		public override void Update()
		{
		}

		public override bool IsNegative
		{
			get
			{
				return true;
			}
		}
	}
}
