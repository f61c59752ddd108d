// Stands in for the UI kit's panel: a plain stand-in that keeps the panel's clipping rectangle, tells
// whether a widget lies inside it and moves a target back inside it. Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] float mAlpha = 1f;

	/// <summary>
	/// The transparency that the panel's widgets are drawn with, on top of their own.
	/// </summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>
	/// The clipped area in the panel's own space: x and y its centre, z and w its width and height.
	/// </summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>
	/// Whether the panel clips its widgets to its clip range.
	/// </summary>
	internal bool clips
	{
		get { return mClipping != UIDrawCall.Clipping.None && mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	/// <summary>
	/// Gathers the panel's widgets again; nothing is drawn, so there is nothing to gather.
	/// </summary>
	public void Refresh()
	{
	}

	/// <summary>
	/// Rebuilds the panel's draw calls; nothing is drawn here.
	/// </summary>
	public void UpdateDrawcalls()
	{
	}

	/// <summary>
	/// Whether the centre of the widget lies inside the clipped area (always, when the panel does not
	/// clip).
	/// </summary>
	public bool IsVisibleByCenter(UIWidget w)
	{
		if (!clips) return true;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, w.cachedTransform);
		Vector3 c = b.center;
		float halfX = mClipRange.z * 0.5f, halfY = mClipRange.w * 0.5f;
		return c.x >= mClipRange.x - halfX && c.x <= mClipRange.x + halfX &&
			c.y >= mClipRange.y - halfY && c.y <= mClipRange.y + halfY;
	}

	/// <summary>
	/// How far the target's widgets must move (in the panel's space) to stay in the clipped area: a
	/// smaller target goes inside it, a larger one is moved so that it leaves no gap at either edge.
	/// </summary>
	internal Vector3 CalculateConstrainOffset(Transform target)
	{
		if (!clips) return Vector3.zero;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = Vector3.zero;
		offset.x = ConstrainAxis(b.min.x, b.max.x, mClipRange.x - mClipRange.z * 0.5f, mClipRange.x + mClipRange.z * 0.5f);
		offset.y = ConstrainAxis(b.min.y, b.max.y, mClipRange.y - mClipRange.w * 0.5f, mClipRange.y + mClipRange.w * 0.5f);
		return offset;
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min <= areaMax - areaMin)
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
		}
		else
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		return 0f;
	}

	/// <summary>
	/// Moves the target so that its widgets lie inside the clipped area; true when it had to move.
	/// </summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Vector3 offset = CalculateConstrainOffset(target);
		if (offset.sqrMagnitude < 0.0001f) return false;
		Vector3 worldOffset = transform.TransformDirection(offset);
		Vector3 localOffset = target.parent != null ? target.parent.InverseTransformDirection(worldOffset) : worldOffset;
		target.localPosition += localOffset;
		return true;
	}
}
