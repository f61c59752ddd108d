/*
 * Base class for these list panels. A subclass implements Load, which usually calls ClearItems,
 * adds rows through SpawnPanel, and then triggers a layout. _items holds every row spawned since
 * the last clear. SpawnPanel looks in that list to merge a new entry into an existing row that has
 * an equal descriptor instead of creating a duplicate.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

using AstroLords.Domain.Account;


public abstract class FilteredPanel : MonoBehaviour
{
    [SerializeField]
    protected GameObject _panelPrefab;

    [SerializeField]
    protected TableRefresh _tableRefresh;

    public abstract void Load();

    /// <summary>
    /// Rows spawned since the last ClearItems. SpawnPanel checks this list for merges.
    /// </summary>
    protected List<BuildingBuffView> _items = new List<BuildingBuffView>();

    /// <summary>
    /// The first existing row whose descriptor equals the new one receives the entry through
    /// AddBuffInfo. In that case description and orderValue are not used and addedToExistingPanel
    /// is true. Otherwise a new row is instantiated from the prefab as a child, shown, and
    /// recorded.
    /// </summary>
    public void SpawnPanel(BuffableDescriptor descriptor, string description, string orderValue, string productionValue, string displayedEntityType, UIAtlas atlas, out bool addedToExistingPanel)
    {
        foreach (BuildingBuffView existingPanel in _items)
        {
            var buildingBuffView = existingPanel.GetComponent<BuildingBuffView>();
            if (buildingBuffView.Descriptor.Equals(descriptor))
            {
                buildingBuffView.AddBuffInfo(descriptor, productionValue, displayedEntityType, atlas);
                addedToExistingPanel = true;
                return;
            }
        }
        GameObject panelObject = NGUITools.AddChild(gameObject, _panelPrefab.gameObject);
        BuildingBuffView newPanel = panelObject.GetComponent<BuildingBuffView>();
        newPanel.Show(descriptor, description, orderValue, productionValue, displayedEntityType, atlas);
        // The row is placed at the local origin with unit scale, leaving its position to the grid
        // or table layout.
        panelObject.transform.parent = transform;
        panelObject.transform.localPosition = Vector3.zero;
        panelObject.transform.localScale = Vector3.one;
        
        _items.Add(newPanel);
        addedToExistingPanel = false;
    }

    public void SpawnPanel(BuffableDescriptor descriptor, string description, string orderValue, string productionValue, string displayedEntityType, UIAtlas atlas)
    {
        bool addedToExistingPanel;
        SpawnPanel(descriptor, description, orderValue, productionValue, displayedEntityType, atlas, out addedToExistingPanel);
    }



    /// <summary>
    /// Unity destroys the objects at the end of the frame. The list is cleared at once, so a
    /// following SpawnPanel never merges into a row that is being removed.
    /// </summary>
    protected void ClearItems()
    {
        foreach (BuildingBuffView g in _items)
            Destroy(g.gameObject);
        _items.Clear();
    }
}
