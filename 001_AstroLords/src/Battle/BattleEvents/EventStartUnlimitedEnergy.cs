/*
 * Adds the UnlimEnergy effect through EventAddEffect, then starts unlimited energy on the ship
 * until the effect's end time; a missing ship is logged after the base has run.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle.Effects;

	public class EventStartUnlimitedEnergy : EventAddEffect
	{
		public EventStartUnlimitedEnergy(CommandData data, long battleServerTime) : base(data, EffectType.UnlimEnergy, battleServerTime)
		{
		}

		public override void Execute()
		{
			base.Execute();

			var ship = BattleInstance.Instance.shipManager.GetShip(_shipId, false);
			if (ship == null)
			{
				Debug.Log("Cant show EventStartUnlimitedEnergy - ship not found");
				return;
			}

			ship.StartUnlimEnergy(_endTime);
		}
	}
}
