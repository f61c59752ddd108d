/*
 * Confirms autopilot for the local player's ship. Execute passes true to AutopilotController only
 * when the payload's ship id matches the current ship. It does nothing when the battle, its ship
 * manager or the current ship is missing.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.BattleEvents
{
	public class EventAutopilotEnabled : BattleEvent
	{
		protected readonly long _shipId;

		public EventAutopilotEnabled (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			_shipId = data.GetLong ("shipId");
		}
		
		public override void Execute ()
		{
			if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null)
			{
				return;
			}
			ShipBase ship = BattleInstance.Instance.shipManager.CurrentShip;
			if (ship.Id != _shipId)
			{
				return;
			}

			AutopilotController.OnAutopilotEnabledResponse(true);
		}
	}
}
