/*
 * Extends shell creation with a device id and an optional angle, which is -1 when absent. Execute
 * first runs the shell-creation logic, then, outside replays, updates the shooting ship's
 * preparing-to-shoot view.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle;

	public class EventShipShoot : EventShellCreate
	{
		protected readonly int Angle;

		protected readonly int DeviceId;

		public EventShipShoot(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			Angle = -1;

			// "deviceId" is read without a presence check, unlike "angle".
			DeviceId = data.GetInt("deviceId");

			if (data.ContainsKey("angle"))
			{
				Angle = data.GetInt("angle");
			}
		}

		public override void ImmediateExecute()
		{
		}

		public override void Execute()
		{
			base.Execute();

			if (BattleRepeatController.ReplayIsPlaying)
			{
				return;
			}

			var ship = BattleInstance.Instance.shipManager.GetShip(ShipId, false);
			if (ship != null)
			{
				if (BattleInstance.CurrentShip != null && BattleInstance.CurrentShip.Id != ShipId && DeviceId != 0) 
				{
					ship.View.StartPreparingToShoot();
				}

				// Runs for every found ship, after any start above.
				ship.View.StopPreparingToShoot();
			}
		}
	}
}
