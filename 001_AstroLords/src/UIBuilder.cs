/*
 * Base class for NGUI widgets that create their own children. AddChild instantiates a prefab under
 * this object through NGUITools.AddChild and can place it at a local position. SetDraggablePanel
 * links this object to a scrolling UIDraggablePanel so that dragging it moves the panel.
 */
using UnityEngine;

using Assets.Scripts.Common;

public abstract class UIBuilder : MonoBehaviour {
    protected UIDraggablePanel ParentUIDraggablePanel;

    /// <summary>
    /// A null panel, or one without a UIDraggablePanel, leaves the current link unchanged.
    /// </summary>
    public void SetDraggablePanel(GameObject panel) {
        if (panel == null) {
            return;
        }
        UIDraggablePanel uiDraggablePanel = panel.GetComponent<UIDraggablePanel>();
        if (uiDraggablePanel != null) {
            SetDraggablePanel(uiDraggablePanel);
        }
    }

    /// <summary>
    /// The panel is always stored so children can be linked to it later. Only an object with a
    /// Collider gets a UIDragPanelContents, and an existing one is reused rather than added twice.
    /// </summary>
    public void SetDraggablePanel(UIDraggablePanel panel) {
        ParentUIDraggablePanel = panel;

        Collider collider = GetComponent<Collider>();
        if (collider != null) {
            UIDragPanelContents dragPanel = GetComponent<UIDragPanelContents>();
            if (dragPanel == null) {
                dragPanel = gameObject.AddComponent<UIDragPanelContents>();
            }
            dragPanel.draggablePanel = ParentUIDraggablePanel;
        }
    }

    public GameObject AddChild(UIBuilder childPrefab) {
        return NGUITools.AddChild(gameObject, childPrefab.gameObject, false);
    }

    public GameObject AddChild(GameObject childPrefab) {
        return NGUITools.AddChild(gameObject, childPrefab, false);
    }

    /// <summary>
    /// The position is applied after instantiation, so it is relative to this object.
    /// </summary>
    public GameObject AddChild(UIBuilder childPrefab, Vector3 localPosition) {
        GameObject child = AddChild(childPrefab);
        child.transform.localPosition = localPosition;
        return child;
    }

    public GameObject AddChild(GameObject childPrefab, Vector3 localPosition) {
        GameObject child = AddChild(childPrefab);
        child.transform.localPosition = localPosition;
        return child;
    }

}
