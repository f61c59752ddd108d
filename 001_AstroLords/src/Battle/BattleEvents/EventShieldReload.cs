/*
 * Applies a server shield reload. Execute charges the Shield weapon, restores the ship's shield,
 * notifies OnShellCreate listeners with the Shield type and shows a usage message; an unknown ship
 * makes it do nothing.
 */
namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle.Weapons;

	public class EventShieldReload : BattleEvent
	{
		[CommandDeserializable("shipId")]
		private readonly int _shipId;

		[CommandDeserializable("deviceId")]
		protected readonly int _deviceId;

		public EventShieldReload(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandDeserializer.Deserialize(this, data);
		}

		public override void Execute()
		{
			var ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);
			if (ship == null)
			{
				return;
			}

			ship.OnWeaponUsed(EntityType.Shield);
			ship.RestoreShield();

			EventShellCreate.OnShieldRestored();

			BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded(
					ship.UserNameOfShip
					, EntityType.Shield);
		}

		/// <summary>
		/// Overrides the base with no action.
		/// </summary>
		public override void ImmediateExecute()
		{
		}
	}
}
