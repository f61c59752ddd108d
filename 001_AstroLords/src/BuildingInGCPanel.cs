/*
 * Shows one row of buff information: a description, an optional order value, and as many
 * value-and-picture pairs as the shorter of the two serialized lists holds. Show clears the row
 * and adds the first pair; AddBuffInfo appends further pairs to the same row.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Account;
using UnityEngine;

public class BuildingInGCPanel : MonoBehaviour
{

    [SerializeField] private UILabel _descriptionLabel;
    [SerializeField] private UILabel _valueOrder;

    [SerializeField] private List<UILabel> _valueLabels;
    [SerializeField] private List<UISprite> _displayedEntityTypePics;
    /// <summary>
    /// Number of pairs shown so far; the next pair goes at this position.
    /// </summary>
    private int _valuesCount;

    public string Description
    {
        get;
        private set;
    }

    public BuffableDescriptor Descriptor { get; private set; }

    /// <summary>
    /// A null orderValue leaves the order label empty.
    /// </summary>
    public void Show(BuffableDescriptor descriptor, string inDescription, string orderValue, string productionValue, string displayedPicName)
    {
        _descriptionLabel.text = inDescription;
        Description = inDescription;

        if (orderValue != null)
        {
            _valueOrder.text = string.Format("{0}", orderValue);
        }
        else
        {
            _valueOrder.text = string.Empty;
        }

        _valuesCount = 0;
        foreach (UILabel el in _valueLabels)
        {
            el.gameObject.SetActive(false);
        }
        foreach (UISprite el in _displayedEntityTypePics)
        {
            el.gameObject.SetActive(false);
        }
        AddBuffInfo(descriptor, productionValue, displayedPicName);
    }

    /// <summary>
    /// Capacity is the shorter of the two lists: with 3 labels and 2 pictures, a third pair logs an
    /// error and is not shown. Descriptor keeps only the last added descriptor. A non-empty picture
    /// name is used as the sprite name, and an empty one hides the picture at that position.
    /// </summary>
    public void AddBuffInfo(BuffableDescriptor descriptor, string productionValue, string displayedEntityType)
    {
        if (_valueLabels.Count <= _valuesCount || _displayedEntityTypePics.Count <= _valuesCount)
        {
            Debug.LogError("BuildingInGCPanel cant show all buffs from curr source - to many buffs");
            return;
        }

        _valueLabels[_valuesCount].text = string.Format("{0}", productionValue);
        _valueLabels[_valuesCount].gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(displayedEntityType))
        {
            _displayedEntityTypePics[_valuesCount].gameObject.SetActive(true);
            _displayedEntityTypePics[_valuesCount].spriteName = displayedEntityType;
        }
        else if (_displayedEntityTypePics[_valuesCount] != null)
        {
            _displayedEntityTypePics[_valuesCount].gameObject.SetActive(false);
        }

        _valuesCount++;

        Descriptor = descriptor;
    }
}
