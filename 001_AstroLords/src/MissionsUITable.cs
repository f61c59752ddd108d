/*
 * Lays out the children in rows and columns whose sizes follow each child's widget bounds,
 * optionally constrained by an enclosing panel. The cached children list feeds
 * RepositionVariableSize, which first gathers scaled bounds per cell together with per-column and
 * per-row unions, then writes the local positions. A Reposition requested before Start is deferred
 * through repositionNow, and LateUpdate performs deferred passes and notifies onReposition
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MissionsUITable : MonoBehaviour
{
    static public int SortByName(Transform a, Transform b) {
        return a.name.CompareTo(b.name);
    }

    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public Direction direction = Direction.Down;
    public bool hideInactive = true;
    public bool sorted = false;
    public bool repositionNow = false;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;

    public enum Direction
    {
        Down,
        Up,
    }

    /// <summary>
    /// Rebuilds from the direct children only when the cache is empty; hideInactive drops inactive
    /// ones and sorted orders them by name.
    /// </summary>
    public List<Transform> children
    {
        get
        {
            if (mChildren.Count == 0)
            {
                Transform myTrans = transform;
                mChildren.Clear();

                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform child = myTrans.GetChild(i);
                    if (child && (!hideInactive || child.gameObject.activeSelf))
                    {
                        mChildren.Add(child);
                    }
                }

                if (sorted)
                    mChildren.Sort(SortByName);
            }
            return mChildren;
        }
    }

    private UIPanel mPanel;
    private UIDraggablePanel mDrag;
    private bool mStarted;
    private List<Transform> mChildren = new List<Transform>();

    private void RepositionVariableSize(List<Transform> children)
    {
        float x = 0f;
        float y = 0f;

        // For 7 children in 3 columns this gives 7 / 3 + 1 = 3 rows; columns = 0 means one row
        // holding every child.
        int rows = columns > 0 ? children.Count / columns + 1 : 1;
        int cols = columns > 0 ? columns : children.Count;

        Bounds[,] bounds = new Bounds[rows, cols];
        Bounds[] boundsForColumns = new Bounds[cols];
        Bounds[] boundsForRows = new Bounds[rows];

        int ci = 0;
        int cy = 0;

        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = NGUIUtils.CalculateRelativeWidgetBounds(t);

            // Bounds are multiplied by the child's local scale, so a child at scale 0.5
            // contributes half its widget size.
            Vector3 v = t.localScale;
            b.min = Vector3.Scale(b.min, v);
            b.max = Vector3.Scale(b.max, v);
            bounds[cy, ci] = b;
            boundsForColumns[ci].Encapsulate(b);
            boundsForRows[cy].Encapsulate(b);

            if (++ci >= columns && columns > 0)
            {
                ci = 0;
                ++cy;
            }
        }

        ci = 0;
        cy = 0;

        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = bounds[cy, ci];
            Bounds bMax = boundsForColumns[ci];
            Bounds bRow = boundsForRows[cy];

            Vector3 v = t.localPosition;
            // The net x is x - bMax.min.x + padding.x: a column whose union starts at -40 places
            // its children at x + 40 + padding.x.
            v.x = x + b.extents.x - b.center.x;
            v.x += (b.min.x - bMax.min.x) + padding.x;

            if (direction == Direction.Down)
            {
                v.y = -y - b.extents.y - b.center.y;
                v.y += ((b.max.y - b.min.y) - (bRow.max.y - bRow.min.y)) * 0.5f - padding.y;
            }
            else
            {
                // Upward layouts mirror the downward case: rows advance toward positive y, and the
                // child is still centred within its row height.
                v.y = y + b.extents.y - b.center.y;
                v.y -= ((b.max.y - b.min.y) - (bRow.max.y - bRow.min.y)) * 0.5f - padding.y;
            }

            // Advance by the column's full union width plus padding on both sides.
            x += (bMax.max.x - bMax.min.x) + padding.x * 2f;

            // Only one axis survives: columns 0 gives a horizontal strip at y 0, otherwise rows
            // are stacked at x 0.
            if (columns == 0)
            {
                v.y = 0;
            }
            else
            {
                v.x = 0;
            }

            t.localPosition = v;

            if (++ci >= columns && columns > 0)
            {
                ci = 0;
                ++cy;
                x = 0f;
                // The next row starts below this row's union height plus double the vertical
                // padding.
                y += bRow.size.y + padding.y * 2f;
            }
        }
    }

    /// <summary>
    /// Before Start this only raises repositionNow; afterwards it lays out immediately but does not
    /// invoke onReposition.
    /// </summary>
    public void Reposition()
    {
        if (mStarted)
        {
            Transform myTrans = transform;
            mChildren.Clear();
            List<Transform> ch = children;

            if (ch.Count > 0)
            {
                RepositionVariableSize(ch);
            }
            if (mPanel != null && mDrag == null)
            {
                mPanel.ConstrainTargetToBounds(myTrans, true);
            }
            if (mDrag != null)
            {
                mDrag.UpdateScrollbars(true);
            }
        }
        else repositionNow = true;
    }

    /// <summary>
    /// Does nothing unless Start found a draggable panel, which requires keepWithinPanel; otherwise
    /// it sets the vertical scroll bar value to 0.
    /// </summary>
    public void ScrollUp()
    {
        if (null == mDrag)
            return;
        if (null != mDrag.verticalScrollBar)
        {
            mDrag.verticalScrollBar.scrollValue = 0;
        }
    }

    private void Start()
    {
        mStarted = true;
        if (keepWithinPanel)
        {
            mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        }
        Reposition();
    }

    private void LateUpdate()
    {
        if (repositionNow)
        {
            // Reset before calling out, so a handler can request another pass for the next frame.
            repositionNow = false;
            Reposition();

            if (onReposition != null)
                onReposition();
        }
    }

    public delegate void OnReposition();
}
