// Stands in for the UI kit's drag object: a plain stand-in that moves its object by the drag it is sent
// (the "OnDrag" message, in UI units) and tells its listeners.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	/// <summary>
	/// Runs after each move.
	/// </summary>
	public System.Action OnDragging;

	void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
		if (OnDragging != null) OnDragging();
	}
}
