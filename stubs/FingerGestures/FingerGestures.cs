// Stand-in for FingerGestures (the global FingerGestures class): the gesture events and the
// touch filter types that HexBuilder, BaseClient, UITouchArea, RotatingOortOnDragSectors and
// NGUIFingerFilter use. No touch or mouse input reaches it here, so its events are never raised
// by it.
using System.Collections.Generic;
using UnityEngine;

public static class FingerGestures
{
    public delegate void TapEventHandler(Vector2 fingerPos, int tapCount);
    public delegate void DragBeginEventHandler(Vector2 fingerPos, Vector2 startPos);
    public delegate void DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
    public delegate void DragEndEventHandler(Vector2 fingerPos);

    public static event TapEventHandler OnTap;
    public static event DragBeginEventHandler OnDragBegin;
    public static event DragMoveEventHandler OnDragMove;
    public static event DragEndEventHandler OnDragEnd;

    /// <summary>The fingers touching the screen in one frame.</summary>
    public interface IFingerList
    {
        int Count { get; }
    }

    /// <summary>Decides which touches go on to gesture recognition.</summary>
    public interface ITouchFilter
    {
        IFingerList Apply(IFingerList touches);
    }

    /// <summary>A list of fingers; new, it is empty.</summary>
    public class FingerList : IFingerList
    {
        private readonly List<Vector2> _positions = new List<Vector2>();

        public int Count
        {
            get { return _positions.Count; }
        }
    }
}
