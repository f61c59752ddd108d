// Stands in for the UI kit's table: a plain stand-in that lays its children out in rows and columns by
// the size of their widgets, and tells its listeners when it has done so.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour, IRepositionable
{
	public delegate void OnReposition();

	/// <summary>
	/// How many columns before a row wraps; 0 keeps every child in one row.
	/// </summary>
	public int columns = 0;

	/// <summary>
	/// Set it to have the table laid out at the end of the frame.
	/// </summary>
	public bool repositionNow = false;
	public OnReposition onReposition;

	const float SmallDelay = 0.03f;

	bool mStarted = false;

	public bool RepositionSceduled
	{
		get { return repositionNow; }
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	/// <summary>
	/// The children to lay out: the active ones, in their order.
	/// </summary>
	List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			foreach (Transform child in transform)
				if (child != null && child.gameObject.activeSelf) list.Add(child);
			return list;
		}
	}

	/// <summary>
	/// Lays the children out now; before the table has started, at its start.
	/// </summary>
	public void Reposition()
	{
		if (mStarted) LayOut();
		else repositionNow = true;
	}

	/// <summary>
	/// Lays the children out now, then brings the scrolled panel above back to the start of its
	/// content and updates its scroll bars.
	/// </summary>
	public void RepositionNow()
	{
		repositionNow = false;
		LayOut();
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.ResetPosition();
	}

	/// <summary>
	/// Lays the children out now and once more a moment later, when widgets that were just filled in
	/// have taken their sizes.
	/// </summary>
	public void RepositionAfterSmallDelay()
	{
		RepositionNow();
		Invoke("RepositionNow", SmallDelay);
	}

	void Start()
	{
		mStarted = true;
		repositionNow = false;
		LayOut();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			LayOut();
		}
	}

	/// <summary>
	/// Each column is as wide as its widest child and each row as tall as its tallest one; a child sits
	/// at the top left of its cell, the rows going down.
	/// </summary>
	void LayOut()
	{
		List<Transform> list = children;
		int count = list.Count;
		int cols = columns > 0 ? columns : Mathf.Max(1, count);
		int rows = (count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[count];
		float[] widths = new float[cols];
		float[] heights = new float[rows];

		for (int i = 0; i < count; ++i)
		{
			Transform t = list[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.SetMinMax(Vector3.Scale(b.min, scale), Vector3.Scale(b.max, scale));
			bounds[i] = b;
			widths[i % cols] = Mathf.Max(widths[i % cols], b.size.x);
			heights[i / cols] = Mathf.Max(heights[i / cols], b.size.y);
		}

		for (int i = 0; i < count; ++i)
		{
			int col = i % cols, row = i / cols;
			float x = 0f, y = 0f;
			for (int c = 0; c < col; ++c) x += widths[c];
			for (int r = 0; r < row; ++r) y += heights[r];

			Transform t = list[i];
			Vector3 pos = t.localPosition;
			pos.x = x - bounds[i].min.x;
			pos.y = -y - bounds[i].max.y;
			t.localPosition = pos;
		}

		if (onReposition != null) onReposition();
	}
}
