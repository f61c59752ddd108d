/*
 * Adds the Invulnerability effect through EventAddEffect, then starts invulnerability on the ship
 * until the effect's end time; a missing ship is logged after the base has run.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle.Effects;

	public class EventStartUnlimitedHealth : EventAddEffect
	{
		public EventStartUnlimitedHealth(CommandData data, long battleServerTime) : base(data, EffectType.Invulnerability, battleServerTime)
		{
		}

		public override void Execute()
		{
			base.Execute();

			var ship = BattleInstance.Instance.shipManager.GetShip(_shipId, false);
			if (ship == null)
			{
				Debug.Log("Cant show EventStartUnlimitedHealth - ship not found");
				return;
			}

			ship.StartInvulnerability(_endTime);
		}
	}
}
