namespace Battle.Effects
{
	/// <summary>
	/// An effect that hinders the ship (immobilizer, bog); when it ends the ship gets a window of
	/// immunity to effects.
	/// </summary>
	public sealed class NegativeEffectOnShip : EffectOnShip
	{
		public NegativeEffectOnShip(ShipBase ship, EffectType type, long endTime) : base(ship, type, endTime)
		{
		}

		public override bool IsNegative
		{
			get { return true; }
		}
	}

	/// <summary>
	/// An effect that helps the ship (invulnerability, unlimited energy); only its view is kept
	/// here, the ship keeps the state itself.
	/// </summary>
	public class PositiveEffectOnShip : EffectOnShip
	{
		public PositiveEffectOnShip(ShipBase ship, EffectType type, long endTime) : base(ship, type, endTime)
		{
		}

		public override bool IsNegative
		{
			get { return false; }
		}
	}

	/// <summary>
	/// The ship's invulnerability after it joins the battle; while it lasts the ship may only move.
	/// </summary>
	public sealed class StartInvulnerabilityEffect : PositiveEffectOnShip
	{
		public StartInvulnerabilityEffect(ShipBase ship, long endTime) : base(ship, EffectType.ImmortalityAfterJoin, endTime)
		{
		}
	}

	/// <summary>
	/// Immunity to effects, after a dispel or after a negative effect ends; the ship's dispel
	/// indicator shows while it lasts.
	/// </summary>
	public sealed class InvulnerabilityToEffects : PositiveEffectOnShip
	{
		public InvulnerabilityToEffects(ShipBase ship, EffectType type, long endTime) : base(ship, type, endTime)
		{
		}

		public override void Start()
		{
			base.Start();
			_ship.SetDispelIndicatorVisible(true);
		}

		public override void Stop()
		{
			_ship.SetDispelIndicatorVisible(false);
			base.Stop();
		}
	}

	/// <summary>
	/// The ship is leaving the battle until endTime; it has no view of its own.
	/// </summary>
	public sealed class RetreatEffect : EffectOnShip
	{
		public RetreatEffect(ShipBase ship, long endTime) : base(ship, EffectType.Retreat, endTime)
		{
		}

		public override void Start()
		{
			_ship.StartRetreat(endTime);
		}

		public override void Stop()
		{
			_ship.EndRetreat();
			base.Stop();
		}

		public override void Update()
		{
		}

		public override bool IsNegative
		{
			get { return false; }
		}
	}

	/// <summary>
	/// Hides the ship from the other team; its own team still sees it, half faded.
	/// </summary>
	public sealed class Invisibility : EffectOnShip
	{
		public Invisibility(ShipBase ship, EffectType type, long endTime) : base(ship, type, endTime)
		{
		}

		public override void Start()
		{
			if (_ship.OnOurTeam)
			{
				_ship.View.StartMakingPartlyInvisible();
			}
			else
			{
				_ship.IsVisible = false;
			}
		}

		public override void Stop()
		{
			if (_ship.OnOurTeam)
			{
				_ship.View.StartMakingVisible();
			}
			else
			{
				_ship.IsVisible = true;
			}
			base.Stop();
		}

		public override void Update()
		{
		}

		public override bool IsNegative
		{
			get { return false; }
		}
	}
}
