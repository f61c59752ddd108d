/*
 * Base behaviour for shop popups that observe a ShopLotInfo. Awake refuses to start unless a popup
 * type has been chosen. SetDraggablePanel links the popup to a parent scrollable panel so that
 * drags on the popup scroll that panel. The AddChild overloads create prefab instances under this
 * object.
 */
using AstroLords.Domain;
using AstroLords.UI.Shop;
using AstroLords.UI.Shop.Popup;
using System;
using UnityEngine;

public class BasePopup : BaseDataTypeObserverBehaviour<ShopLotInfo>
{
    public PopupType PopupType;
    protected UIDraggablePanel ParentUIDraggablePanel;

    public virtual void Awake()
    {
        // A PopupType left at None, as when it is never set in the inspector, stops initialisation
        // with an exception, so subclasses that override Awake need to call the base method to
        // keep this check.
        if (PopupType == PopupType.None)
        {
            throw new Exception("BasePopup init fail");
        }
    }

    public void SetDraggablePanel(GameObject panel)
    {
        if (panel == null)
        {
            return;
        }
        UIDraggablePanel dragPanel = panel.GetComponent<UIDraggablePanel>();
        if (dragPanel != null)
        {
            SetDraggablePanel(dragPanel);
        }
    }

    public void SetDraggablePanel(UIDraggablePanel panel)
    {
        ParentUIDraggablePanel = panel;

        // Only an object with a Collider receives touches, so without one the panel is stored but
        // no UIDragPanelContents is added; an existing UIDragPanelContents is reused rather than a
        // second one being added.
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            UIDragPanelContents istener = GetComponent<UIDragPanelContents>();
            if (istener == null)
            {
                istener = gameObject.AddComponent<UIDragPanelContents>();
            }
            istener.draggablePanel = ParentUIDraggablePanel;
        }
    }

    public GameObject AddChild(UIBuilder childPrefab) { return NGUITools.AddChild(gameObject, childPrefab.gameObject, false); }
    public GameObject AddChild(GameObject childPrefab) { return NGUITools.AddChild(gameObject, childPrefab, false); }
    /// <summary>
    /// The positioned overloads set localPosition after creation, so the position is relative to
    /// this popup.
    /// </summary>
    public GameObject AddChild(UIBuilder childPrefab, Vector3 localPosition) { GameObject childObject = AddChild(childPrefab); childObject.transform.localPosition = localPosition; return childObject; }
    public GameObject AddChild(GameObject childPrefab, Vector3 localPosition) { GameObject childObject = AddChild(childPrefab); childObject.transform.localPosition = localPosition; return childObject; }
}
