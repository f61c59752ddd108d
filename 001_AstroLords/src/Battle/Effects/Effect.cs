/*
 * Base for timed ship effects: the end time is fixed at construction and compared with the smooth
 * server tick to give the remaining time and Ended.
 */
namespace Battle.Effects
{
	using Assets.Scripts.AstroLords.Config;

	public abstract class Effect
	{
		protected readonly ShipBase _ship;

		public long endTime
		{
		    get;
		    private set;
		}

		public virtual void Update()
		{
		}

		public Effect(ShipBase ship, long endTime)
		{
			this._ship = ship;
			this.endTime = endTime;
		}

		public abstract void Start();

		public abstract void Stop();

		public abstract bool IsNegative { get; }

		protected long RemainingTime
		{
			get
			{
				// End 10000 at tick 8500 gives 1500; the value turns negative once the tick passes
				// the end.
				return this.endTime - AppGlobalVariables.SmoothServerTick;
			}
		}

		public bool Ended
		{
			get
			{
				return this.endTime <= AppGlobalVariables.SmoothServerTick;
			}
		}
	}
}
