/*
 * On click, waits 0.3 s and then springs the draggable panel so that this object's local position
 * in the panel becomes the panel's offset, which brings the object toward the view.
 */
using UnityEngine;

public class DragPanelCenterOnObject : MonoBehaviour
{
    [SerializeField]
    private UIDraggablePanel _panel;
    [SerializeField]
    private Transform _object;
    [SerializeField]
    private UITweener _tweener;

    private Vector3 newPos;

    private UIDragPanelContents _dragContent;

    void OnEnable()
    {
        _dragContent = GetComponent<UIDragPanelContents>();
    }

    void OnClick()
    {
        // Nothing happens when the scroll bar spans the whole view (the content fits) or when the
        // tween is past halfway.
        if (_panel.verticalScrollBar.barSize == 1 || _tweener.tweenFactor > 0.5f) return;

        Invoke("CenterOnObject", 0.3f);
    }

    void CenterOnObject()
    {
        newPos = _panel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
        // Combines the object's y in panel space with the panel's current y offset, giving how far
        // the object sits from the view's top.
        var toBorderVector = newPos.y + _panel.transform.localPosition.y;
        if (toBorderVector < -170)  // do not center on elements which center are closer than border
        {
            SpringPanel.Begin(_panel.gameObject, (-1) * newPos, 10);
        }
    }
}
