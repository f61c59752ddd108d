/*
 * Adds a ship announced by the server unless a ship with its id already exists. The ship is
 * deserialized through the ship manager, then either registered as a drone of its initiator or
 * shown leaving subspace, and OnJoin is raised.
 */
using Assets.Scripts.AstroLords.Config;

using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using System;
	using System.Collections;

	using Astrolords.Datatypes;

	using UnityEngine;

	public sealed class EventShipJoin : BattleEvent
	{
		private ArrayList _configData;

		private CommandData _shipData;

		private int _initiatorShipId;

		public EventShipJoin(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			// Ship config.
			_configData = data.GetArray("weapons");

			_shipData = data.GetCommandData("ship");

			if (data.ContainsKey("initiatorShipId"))
			{
				_initiatorShipId = data.GetInt("initiatorShipId");
			}
			else
			{
				// -1 marks a join without an initiator, which takes the subspace branch.
				_initiatorShipId = -1;
			}
		}

		public static event Action OnJoin;

		public override void Execute()
		{
			long shipId = _shipData.GetLong("id");
			if (BattleInstance.Instance.shipManager.GetShip(shipId, false) != null)
			{
				Debug.Log("trying to add already existing ship : \n" + _shipData.ToJson());
				return;
			}

			ShipBase ship = BattleInstance.Instance.shipManager.DeserializeAndAddShip(_shipData);
			if (_initiatorShipId != -1)
			{
				ShipBase initiatorShip = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
				if (initiatorShip != null)
				{
					initiatorShip.AddDrone(ship.Id, ship.Type);
				}
			}
			else
			{
				// The subspace view spans 10000 ticks from the current server tick.
				var subspaceView = SubspaceView.Create(AppGlobalVariables.ServerTick, 10000L + AppGlobalVariables.ServerTick, ship.transform.position, true);
				// Shifts the portal so its start sits on the ship; a ship at (5,0) with
				// PortalStart at (2,0) moves the view by (3,0).
				subspaceView.transform.position += (ship.transform.position - subspaceView.PortalStart.position);
				ship.ShowExitSubspaceAnimation(subspaceView.PortalEnd.position, subspaceView.PortalStart.position);
			}

			if (OnJoin != null)
			{
				OnJoin();
			}
		}
	}
}
