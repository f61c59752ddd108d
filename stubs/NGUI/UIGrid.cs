// Stands in for the UI kit's grid: a plain stand-in that lays its children out in cells of a fixed
// size, in child order, and tells its listeners when it has done so.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour, IRepositionable
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	/// <summary>
	/// Horizontal fills a row left to right, then starts the next row below; vertical fills a column
	/// downwards, then starts the next column to the right.
	/// </summary>
	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>
	/// How many children a row (or column) takes; 0 puts them all in one.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Set it to have the grid laid out at the end of the frame.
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
	/// Lays the children out now; before the grid has started, at its start.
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

	void LayOut()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform)
			if (child != null && child.gameObject.activeSelf) list.Add(child);

		for (int i = 0; i < list.Count; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				pos.x = cellWidth * along;
				pos.y = -cellHeight * line;
			}
			else
			{
				pos.x = cellWidth * line;
				pos.y = -cellHeight * along;
			}
			t.localPosition = pos;
		}

		if (onReposition != null) onReposition();
	}
}
