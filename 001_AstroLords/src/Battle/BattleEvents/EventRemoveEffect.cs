/*
 * Removes one effect type from a ship when the server reports it has ended; Execute returns
 * without action when the battle, its ship manager or the ship is missing.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Battle.Effects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventRemoveEffect : BattleEvent
	{
        protected readonly long _shipId;
		protected readonly EffectType _effectType;

		public EventRemoveEffect (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			_shipId = data.GetLong ("shipId");

		    // If the key is absent, the enum's default value is what gets removed.
		    if (data.ContainsKey("effectType"))
		    {
		        _effectType = (EffectType) data.GetInt ("effectType");
		    }
		}

		public override void Execute ()
		{
			if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
			{
				return;
			}

			ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);
			if (ship == null)
			{
				return;
			}

			ship.RemoveEffect(_effectType);
		}

	}
}
