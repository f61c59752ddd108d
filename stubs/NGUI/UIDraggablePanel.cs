// Stands in for the UI kit's draggable (scrolled) panel: a plain stand-in that moves its panel over its
// content while the clipped area stays in place, keeps the content within the area and keeps its
// scroll bars in step. It reads no dragging; the scroll bars and the calls move it.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds = false;
	bool mIgnoreCallbacks = false;

	UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>
	/// The box the content takes, in the panel's space.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	/// <summary>
	/// Listens to the scroll bars (once each, whenever they were set).
	/// </summary>
	void ListenToScrollBars()
	{
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.onChange -= OnScrollBar;
			horizontalScrollBar.onChange += OnScrollBar;
		}
		if (verticalScrollBar != null)
		{
			verticalScrollBar.onChange -= OnScrollBar;
			verticalScrollBar.onChange += OnScrollBar;
		}
	}

	void OnEnable()
	{
		ListenToScrollBars();
	}

	void OnDisable()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.onChange -= OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange -= OnScrollBar;
	}

	void Start()
	{
		UpdateScrollbars(true);
	}

	/// <summary>
	/// Moves the content by that much against the clipped area, which stays where it is.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Moves the content back inside the clipped area; true when it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 offset = panel.CalculateConstrainOffset(transform);
		if (offset.sqrMagnitude < 0.0001f) return false;
		MoveRelative(offset);
		return true;
	}

	/// <summary>
	/// Shows the start of the content: along an axis where the content is larger than the clipped area
	/// its top (or left) edge goes to the area's; elsewhere it is only brought back inside.
	/// </summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		if (!panel.clips) return;
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		Vector3 offset = panel.CalculateConstrainOffset(transform);
		if (b.size.x > cr.z) offset.x = (cr.x - cr.z * 0.5f) - b.min.x;
		if (b.size.y > cr.w) offset.y = (cr.y + cr.w * 0.5f) - b.max.y;
		MoveRelative(offset);
	}

	/// <summary>
	/// Sets the scroll bars to show where the clipped area is over the content and how much of it it
	/// shows.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
		if (!panel.clips || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		if (enabled) ListenToScrollBars();
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;

		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			float viewLeft = cr.x - cr.z * 0.5f;
			SetBar(horizontalScrollBar, b.size.x, cr.z, viewLeft - b.min.x);
		}
		if (verticalScrollBar != null)
		{
			float viewTop = cr.y + cr.w * 0.5f;
			SetBar(verticalScrollBar, b.size.y, cr.w, b.max.y - viewTop);
		}
		mIgnoreCallbacks = false;
	}

	static void SetBar(UIScrollBar bar, float contentSize, float viewSize, float scrolled)
	{
		if (contentSize > viewSize)
		{
			bar.barSize = viewSize / contentSize;
			bar.scrollValue = scrolled / (contentSize - viewSize);
		}
		else
		{
			bar.barSize = 1f;
			bar.scrollValue = 0f;
		}
	}

	/// <summary>
	/// A scroll bar moved: the content follows it.
	/// </summary>
	void OnScrollBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks || !panel.clips) return;
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		Vector3 move = Vector3.zero;

		if (sb == horizontalScrollBar && b.size.x > cr.z)
		{
			float wantLeft = b.min.x + sb.scrollValue * (b.size.x - cr.z);
			move.x = (cr.x - cr.z * 0.5f) - wantLeft;
		}
		if (sb == verticalScrollBar && b.size.y > cr.w)
		{
			float wantTop = b.max.y - sb.scrollValue * (b.size.y - cr.w);
			move.y = (cr.y + cr.w * 0.5f) - wantTop;
		}
		MoveRelative(move);
	}
}
