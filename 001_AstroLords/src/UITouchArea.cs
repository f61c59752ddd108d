/*
 * Turns a press-and-drag over this collider into a position normalized to -1..1 on each axis and
 * passes it to OnPositionChanged.
 */
using UnityEngine;
using System;

public class UITouchArea : BaseBehaviour 
{
    public Action<Vector2> OnPositionChanged;

    private bool _isDragged;
    private Vector2 _position;

    public override void Dealloc()
    {
        FingerGestures.OnDragMove -= OnDragMove;
        base.Dealloc();
    }

    private void OnPress(bool isPressed) 
    {
        // A repeated press or release notification is ignored, and the drag handler is removed
        // before it is re-added, so this path never subscribes it twice.
        if (!enabled || isPressed == _isDragged)
            return;

        _isDragged = isPressed;
        FingerGestures.OnDragMove -= OnDragMove;

        if (!_isDragged)
            return;

        FingerGestures.OnDragMove += OnDragMove;
        // Reports the press point right away, before any drag movement.
        OnDragMove(UICamera.currentTouch.pos, Vector2.zero);
    }

    private void OnDragMove(Vector2 fingerPos, Vector2 fingerDelta)
    {
        Vector3 pos = fingerPos;

        pos.z = Mathf.Abs(transform.position.z - UICamera.currentCamera.transform.position.z);
        pos = UICamera.currentCamera.ScreenToWorldPoint(pos);

        // Offset from the collider centre divided by half its size: centre x 100, width 200 and
        // world x 150 give 0.5.
        pos.x = (pos.x - collider.bounds.center.x) / collider.bounds.size.x * 2;
        pos.y = (pos.y - collider.bounds.center.y) / collider.bounds.size.y * 2;

        // A point outside the area on an axis keeps the last in-range value for that axis.
        if (Mathf.Abs(pos.x) <= 1)
            _position.x = Mathf.Clamp(pos.x, -1, 1);

        if (Mathf.Abs(pos.y) <= 1)
            _position.y = Mathf.Clamp(pos.y, -1, 1);

        if (null == OnPositionChanged)
            return;
        OnPositionChanged(_position);
    }
}
