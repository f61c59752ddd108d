/*
 * A row describing one buff source: a description label plus several value and icon slots. Show
 * resets the row, hiding every slot and setting the slot counter to zero, and then fills the first
 * slot; AddBuffInfo fills the next free slot for each further value from the same source. The
 * background is white when the descriptor is the building currently shown by BuildingPopup and
 * gray otherwise. Clicking opens that building's popup.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Account;
using UnityEngine;

namespace AstroLords.Buildings.View
{
public class BuildingBuffView : MonoBehaviour
{
    [SerializeField] private UILabel _descriptionLabel;
    [SerializeField] private UILabel _valueOrder;
    [SerializeField] private List<UILabel> _valueLabels;
    [SerializeField] private List<UISprite> _displayedEntityTypePics;
    [SerializeField] private UISprite _background;

    /// <summary>
    /// Index of the next free slot in both _valueLabels and _displayedEntityTypePics; Show resets
    /// it to zero.
    /// </summary>
    private int _valuesCount;
    /// <summary>
    /// Non-null only when the descriptor is a BuildingDescriptor; it drives the highlight and
    /// OnClick.
    /// </summary>
    private BuildingDescriptor _buildingDescriptor;

    public string Description { get; private set; }	
    
    public BuffableDescriptor Descriptor { get; private set; }

    public void Show(BuffableDescriptor descriptor, string inDescription, string orderValue, string productionValue, string displayedPicName, UIAtlas picAtlas)
    {
        _descriptionLabel.text = inDescription;
        Description = inDescription;
        Descriptor = descriptor;
        _valueOrder.text = string.Empty;
        _buildingDescriptor = Descriptor as BuildingDescriptor;

        _background.color = UnityEngine.Color.gray;
        if (_buildingDescriptor != null && _buildingDescriptor.BuildingId == BuildingPopup.ShownBuilding.Id)
        {
            _background.color = UnityEngine.Color.white;
        }
		

        _valuesCount = 0;
        foreach (UILabel valueLabel in _valueLabels)
        {
            valueLabel.gameObject.SetActive(false);
        }
        foreach (UISprite pic in _displayedEntityTypePics)
        {
            pic.gameObject.SetActive(false);
        }
        AddBuffInfo(descriptor, productionValue, displayedPicName, picAtlas);
    }

    public void AddBuffInfo(BuffableDescriptor descriptor, string productionValue, string displayedEntityType, UIAtlas picAtlas)
    {
        // The two slot lists are indexed together, so the shorter one caps the values: with 3
        // labels and 2 icons, a third value is dropped with an error log.
        if (_valueLabels.Count <= _valuesCount || _displayedEntityTypePics.Count <= _valuesCount)
        {
            UnityEngine.Debug.LogError("BuildingInGCPanel cant show all buffs from curr source - to many buffs");
            return;
        }

        _valueLabels[_valuesCount].text = string.Format("{0}", productionValue);
        _valueLabels[_valuesCount].gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(displayedEntityType))
        {
            _displayedEntityTypePics[_valuesCount].gameObject.SetActive(true);
            _displayedEntityTypePics[_valuesCount].spriteName = displayedEntityType;
            // A null atlas falls back to the atlas named "MainGUIAtlas".
            if (picAtlas == null)
            {
                picAtlas = AtlasManager.GetAtlasByName("MainGUIAtlas");
            }

            _displayedEntityTypePics[_valuesCount].atlas = picAtlas;
        }
        else if (_displayedEntityTypePics[_valuesCount] != null)
        {
            _displayedEntityTypePics[_valuesCount].gameObject.SetActive(false);
        }

        _valuesCount++;
        // FilteredBuffsView finds the row to extend by comparing this Descriptor with a new buff's
        // descriptor.
        Descriptor = descriptor;
    }

    public void OnClick()
    {
        // Rows whose descriptor is not a building ignore clicks.
        if (_buildingDescriptor != null)
        {
            BuildingPopup.Show(_buildingDescriptor.BuildingId);
        }
    }
}
}
