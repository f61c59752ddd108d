/*
 * Jumps a ship to a server position and plays teleport effects at both ends; an unknown ship is
 * logged and left alone.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using UnityEngine;

	public class EventShipTeleported : BattleEvent
	{
		private Vector2 _pos;

		private int _shipId;

		public EventShipTeleported(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			// Missing keys leave the zero vector and ship id 0.
			if (data.ContainsKey("position"))
			{
				this._pos = data.GetVector2("position");
			}

			if (data.ContainsKey("shipId"))
			{
				this._shipId = data.GetInt("shipId");
			}
		}

		public override void Execute()
		{
			var ship = BattleInstance.Instance.shipManager.GetShip(this._shipId, true);

			if (ship == null)
			{
				Debug.Log(string.Format("cant teleport ship with id={0}, it does not exist", this._shipId));
				return;
			}

			// Captured before SetPosition, so the first effect marks where the ship left from.
			Vector3 previousPos = ship.transform.position;
			Vector3 newPos = (Vector3)this._pos;

			ship.SetPosition((Vector3)this._pos);

			var teleportAtStartView = BattleResourceContainer.Instance.CreateTeleportEffectView();
			teleportAtStartView.transform.position = previousPos;

			var teleportAtDestinationView = BattleResourceContainer.Instance.CreateTeleportEffectView();
			teleportAtDestinationView.transform.position = newPos;
		}
	}
}
