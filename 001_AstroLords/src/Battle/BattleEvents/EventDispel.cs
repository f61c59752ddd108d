/*
 * Tells the target ship, looked up through the ship manager with the extra true flag, that a
 * dispel was used until the given end time; if no ship is found, nothing happens.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventDispel : BattleEvent
	{
		protected readonly long _initiatorShipId;
		protected readonly long _shipId;
		protected readonly long _endTime;
		
		public EventDispel(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			_initiatorShipId = data.GetLong("initiatorShipId");
			_shipId = data.GetLong("shipId");
			_endTime = data.GetLong("endTime");
		}
		
		public override void Execute()
		{
			ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);
			if (ship == null)
			{
				return;
			}
			ship.OnDispelUsed(_endTime);
		}
	}
}
