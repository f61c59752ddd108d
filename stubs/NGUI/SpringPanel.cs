// Stands in for the UI kit's spring panel: a plain stand-in that slides a scrolled panel to a position
// over a few frames, the clipped area staying in place.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	Vector3 target = Vector3.zero;
	float strength = 10f;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		Move(after - before);
	}

	void Move(Vector3 delta)
	{
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null)
		{
			drag.MoveRelative(delta);
			return;
		}
		transform.localPosition += delta;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= delta.x;
			cr.y -= delta.y;
			panel.clipRange = cr;
		}
	}

	/// <summary>
	/// Starts the object's panel sliding to the position, faster for a greater strength.
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
