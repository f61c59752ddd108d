using UnityEngine;

namespace Battle.Weapons
{
	/// <summary>
	/// A half circle that stops death rays: its diameter runs from Pt1 to Pt2 and it bulges toward
	/// Forward.
	/// </summary>
	public interface IDeathRayBlocker
	{
		Vector2 Pt1 { get; }

		Vector2 Pt2 { get; }

		Vector2 Forward { get; }
	}
}
