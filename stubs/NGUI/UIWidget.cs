// Stands in for the UI kit's widget base class: a plain stand-in that keeps a widget's colour, depth and
// pivot. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth = 0;

	Transform mTrans;

	public Color color
	{
		get { return mColor; }
		set
		{
			mColor = value;
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			mDepth = value;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			mPivot = value;
		}
	}

	/// <summary>
	/// Where the transform's origin sits in the widget's rectangle, in parts of its size: (0, 0) is the
	/// top left corner, (-1, 1) the bottom right one (y grows upwards, the rectangle hangs down).
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	/// <summary>
	/// The widget's size before its transform's scale: one unit each way for a sprite or a texture, whose
	/// scale carries the size in pixels.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>
	/// The panel that holds this widget: the nearest one up the hierarchy.
	/// </summary>
	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	/// <summary>
	/// The names of the widget's object and of the objects above it, from the top, joined by '/'.
	/// </summary>
	public string GetFullName()
	{
		string path = name;
		for (Transform t = cachedTransform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	/// <summary>
	/// Asks for the widget to be drawn again; nothing is drawn here.
	/// </summary>
	public virtual void MarkAsChanged()
	{
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
	}
}
