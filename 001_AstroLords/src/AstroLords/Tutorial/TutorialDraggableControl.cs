/*
 * Tracks a drag on the control. The first drag movement makes the model refresh clickability, and
 * the release that ends a drag reports it through TutorialControlsModel.OnControlDragged.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialDraggableControl : TutorialControl
    {
        private bool _isDragging;

        public void OnPress(bool isPressed)
        {
            if (!isPressed && _isDragging)
            {
                _isDragging = false;
                TutorialControlsModel.Instance.OnControlDragged(this);
            }
        }

        public void OnDrag(Vector2 delta)
        {
            if (!_isDragging)
            {
                TutorialControlsModel.Instance.ForceUpdateIsClickable();
            }

            _isDragging = true;
        }
    }
}
