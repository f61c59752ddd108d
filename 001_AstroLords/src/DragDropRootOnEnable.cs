/*
 * A drag-and-drop root that takes over while enabled and hands control back to the previous one
 * when disabled. It also tracks the single item being dragged and shows a set of objects during
 * the drag.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragDropRootOnEnable : DragDropRoot
{

    DragDropRootOnEnable _prevInstance;
    public static DragDropRootOnEnable Instance { get; private set; }
    [SerializeField]
    private List<GameObject> _enabledWhileDragging;

    /// <summary>
    /// The empty override stops the base Awake from running; setup happens in OnEnable instead.
    /// </summary>
    protected override void Awake() { }

    void OnEnable()
    {
        // The previous instance is saved so that OnDisable can restore it.
        _prevInstance = Instance;
        DragDropRoot.root = this.transform;
        Instance = this;
    }

    void OnDisable()
    {
        // If another root has taken over since this one was enabled, it is left in place.
        if (DragDropRoot.root != transform)
            return;

        DragDropRoot.root = _prevInstance == null ? null : _prevInstance.transform;
        Instance = _prevInstance;
    }

    public DragDropItem DraggedItem { get; private set; }

    public void OnDraggingStart(DragDropItem item)
    {
        // Only one drag runs at a time; a new drag first ends the old one, which hides the
        // drag-only objects before they are shown again.
        if (DraggedItem != null)
        {
            Debug.Log("Suppressing prev dragging.");
            OnDraggingEnd(DraggedItem);
        }

        SetDraggingInProcessEnabled(true);
        DraggedItem = item;
    }

    public void OnDraggingEnd(DragDropItem item)
    {
        // End calls for any item other than the current one are ignored.
        if (DraggedItem != item)
        {
            return;
        }
        SetDraggingInProcessEnabled(false);
        DraggedItem = null;
    }

    void SetDraggingInProcessEnabled(bool enabled)
    {
        if (_enabledWhileDragging == null)
            return;
        foreach (var obj in _enabledWhileDragging)
        {
            obj.SetActive(enabled);
        }
    }
}
