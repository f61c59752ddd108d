/*
 * Opens a teleport portal view at a server position until a server end time; keys that are left
 * out stay at zero.
 */
using Battle;

namespace Battle.BattleEvents
{
	using Astrolords.Datatypes;

	using Battle.Weapons;

	using UnityEngine;

	public class EventTeleportOpen : BattleEvent
	{
		private Vector2 _pos;

		private long _endTime;

		public EventTeleportOpen(CommandData data, long battleServerTime) : base(data, battleServerTime)
		{
			if (data.ContainsKey("pos"))
			{
				this._pos = data.GetVector2("pos");
			}

			if (data.ContainsKey("endTime"))
			{
				this._endTime = data.GetLong("endTime");
			}
		}

		public override void Execute()
		{
			// The 2D position becomes a Vector3 with z 0.
			TeleportPortalView.Create((Vector3)this._pos, _endTime);
		}
	}
}
