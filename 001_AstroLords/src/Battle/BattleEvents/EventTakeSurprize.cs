/*
 * Shows a picked-up bonus. The constructor fills the ship id, type and count, and Execute draws a
 * debug line to the ship, shows a notification with the type and count at its position and raises
 * OnSurprizePicked.
 */
using Debug = UnityEngine.Debug;

namespace Battle.BattleEvents
{
	using System;

	using Astrolords.Datatypes;

	using UnityEngine;

	public class EventTakeSurprize : BattleEvent
	{
		[CommandDeserializable("shipId")]
		private int _shipId;

		[CommandDeserializable("type")]
		private int _type;

		[CommandDeserializable("count")]
		private int _count;

		public EventTakeSurprize(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			CommandDeserializer.Deserialize(this, data);
		}

		public static event Action OnSurprizePicked;

		private EntityType Type
		{
			get
			{
				return (EntityType)this._type;
			}
		}

		public override void Execute()
		{
			var ship = BattleInstance.Instance.shipManager.GetShip(this._shipId, true);
			if (ship == null)
			{
				return;
			}

			// Red Scene-view debug line from the origin, visible for 5 seconds.
			Debug.DrawLine(Vector3.zero, ship.transform.position, Color.red, 5.0f);

			SurpriseNotificationView.Create(Type, _count, ship.transform.position);

			if (OnSurprizePicked != null)
			{
				OnSurprizePicked();
			}
		}
	}
}
