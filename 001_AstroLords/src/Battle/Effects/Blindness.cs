/*
 * Negative effect that blinds the player's own ship through the blindness overlay and shows a
 * blue-screen view on the affected ship. The static flag tells other code whether the player's
 * ship is blind.
 */
namespace Battle.Effects
{
	public sealed class Blindness : EffectOnShip
	{
		public Blindness(ShipBase ship, long endTime) : base(ship, EffectType.Blindness, endTime)
		{
		}

	    /// <summary>
	    /// Resets the static flag, which outlives effect instances.
	    /// </summary>
	    public static void Init()
	    {
	        IsEnabledForPlayerShip = false;
	    }

	    public static bool IsEnabledForPlayerShip { get; private set; }

	    private bool _hidingStarted;

		public override void Start()
		{
			if (_ship.IsCurrent)
			{
				IsEnabledForPlayerShip = true;
			}

			StartBlindnessShowing();
		}

		public override void Stop()
		{
			if (_ship.IsCurrent)
			{
				IsEnabledForPlayerShip = false;
			}

			EndBlindnessShowing();
		    base.Stop();
		}

		/// <summary>
		/// Example: end 10000 at smooth tick 8600 leaves 1400, which starts hiding; for other ships
		/// the end step does nothing and the flag stays false.
		/// </summary>
		public override void Update()
		{
			// hide blindness a little bit before ending blindness
			if (!_hidingStarted && RemainingTime <= 1500)
			{
				EndBlindnessShowing();
			}
		}

		private void StartBlindnessShowing()
		{
			if (_ship.IsCurrent)
			{
				View.BlindnessUtil.EnableBlindness();
				View.BlindnessUtil.StartShowing();
			}

			_view = BattleResourceContainer.Instance.GetBlueScreenEffect();
			_view.Init(_ship, endTime);
		}

		private void EndBlindnessShowing()
		{
			if (_ship.IsCurrent)
			{
				View.BlindnessUtil.StartHiding();
				View.BlindnessUtil.DisableBlindness();

				_hidingStarted = true;
			}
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
