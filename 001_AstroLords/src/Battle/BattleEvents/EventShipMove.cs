/*
 * Moves a ship along a server trajectory built at construction from "trajectory" and the event's
 * creation time. Execute charges the Move weapon for main moves and moves the ship unless it is
 * destroyed. It then notifies OnShellCreate listeners with Move through
 * EventShellCreate.OnShipMove and hides the trajectory preview for the player's own ship.
 */
namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle;
	using Battle.TrajectoryMath;

	public class EventShipMove : BattleEvent
	{
		[CommandDeserializable("shipId")]
		private readonly int _shipId;

		private readonly Trajectory _trajectory;

		[CommandDeserializable("angle")]
		private readonly int _angle;

		[CommandDeserializable("deviceId")]
		protected readonly int _deviceId;

		private readonly bool _isMainShell;

		public EventShipMove(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandDeserializer.Deserialize(this, data);
			this._trajectory = Trajectory.CreateTrajectory(data.GetCommandData("trajectory"), this.CreationServerTime);

			// A missing "isMain" counts as a main move.
			if (data.ContainsKey("isMain"))
			{
				_isMainShell = data.GetBool("isMain");
			}
			else
			{
				_isMainShell = true;
			}
		}

		public override void Execute()
		{
			var ship = BattleInstance.Instance.shipManager.GetShip(this._shipId, false);
			if (ship == null)
			{
				return;
			}

			// A destroyed ship is not moved, but the notification and the preview hiding still
			// run.
			if (ship != null && !ship.IsDestroyed)
			{
				if (_isMainShell)
				{
					ship.OnWeaponUsed(EntityType.Move);
				}
				ship.Move(this._trajectory, this._angle);
				
			}

			EventShellCreate.OnShipMove();
			
			if (ship.IsCurrent)
			{
				ShellTrajectoryPreview.Hide();
			}

			if (BattleRepeatController.ReplayIsPlaying)
			{
				return;
			}
		}

		public override string ToString()
		{
			return string.Format("EventShipMove: shipId {0}", this._shipId);
		}

		public override void ImmediateExecute()
		{
		}
	}
}
