// Stands in for the UI kit's maths helpers: a plain stand-in that works out the box the widgets under
// a transform take, from their sizes, pivots and transforms.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// The box that the active widgets under the transform take, in the transform's own space.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>
	/// The box that the active widgets under the child take, in the root's space; a zero box at the
	/// root's origin when there are none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Matrix4x4 toRoot = root.worldToLocalMatrix;
		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);

		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in Corners(w))
			{
				Vector3 p = toRoot.MultiplyPoint3x4(w.cachedTransform.TransformPoint(corner));
				if (first) { b = new Bounds(p, Vector3.zero); first = false; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>
	/// The box that the active widgets under the transform take, in world space.
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);

		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in Corners(w))
			{
				Vector3 p = w.cachedTransform.TransformPoint(corner);
				if (first) { b = new Bounds(p, Vector3.zero); first = false; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>
	/// The four corners of a widget's rectangle in its own space: the rectangle is its relative size,
	/// placed by its pivot.
	/// </summary>
	static Vector3[] Corners(UIWidget w)
	{
		Vector2 size = w.relativeSize;
		Vector2 offset = w.pivotOffset;
		float left = offset.x * size.x, top = offset.y * size.y;
		float right = left + size.x, bottom = top - size.y;
		return new Vector3[]
		{
			new Vector3(left, top, 0f),
			new Vector3(right, top, 0f),
			new Vector3(left, bottom, 0f),
			new Vector3(right, bottom, 0f),
		};
	}
}
