/*
 * Reads three key paths from its own data. One gives a localization key for comma-separated
 * labels, one gives the value array that matches the labels by position, and one gives the current
 * value. The entry matching the current value is selected. A user pick writes the paired value
 * back into this data and notifies the referenced observer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete("Deprecated")]
public class PopUpListReferenceObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField] private BaseObserverBehaviour _dataReference;
    [SerializeField]    private string _dataEventName;
    [SerializeField] private string _localizationEventName;
    [SerializeField] private string _configValuesEventName;

    UIPopupList _list;

    Array _values;
    int _selectedIndex;

    public override void Init()
    {
        base.Init();

        _list = GetComponent<UIPopupList>();
        _list.onSelectionChange += onSelectionChange;
        // A null item list marks the popup as not yet filled, so the first DataHasChanged builds
        // it.
        _list.items = null;
    }

    public override void Dealloc()
    {
        _list.onSelectionChange -= onSelectionChange;

        base.Dealloc();
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        string localizationKey = ClassUtils.getValueByKeys<string>(data, StringUtils.removeFirstStringBySeparator(_localizationEventName, "."));


        _values = ClassUtils.getValueByKeys<Array>(data, StringUtils.removeFirstStringBySeparator(_configValuesEventName, "."));
        object dataValue = ClassUtils.getValueByKeys<object>(data, StringUtils.removeFirstStringBySeparator(_dataEventName, "."));

        // The labels are rebuilt and reset to the first entry when the data changed or on first
        // fill. Otherwise only the matching step below runs.
        if (IsDataChanged || _list.items == null)
        {
            _selectedIndex = 0;
            _list.items = new List<string>(StringUtils.splitStringByCommas(AstroLordsLocalization.getValue(localizationKey)));
            _list.selection = _list.items.Count == 0 ? string.Empty : _list.items[_selectedIndex];
        }

        // Linear search. i ends equal to the array length when nothing matches, and the current
        // selection is then kept.
        int i = 0;
        foreach (var v in _values)
        {
            if (v.Equals(dataValue))
            {
                break;
            }
            i++;
        }

        if (i == _values.Length || i == _selectedIndex)
        {
            return;
        }

        _selectedIndex = i;
        _list.selection = _list.items[i];
    }

    private void onSelectionChange(string value)
    {
        int newSelectedIndex = _list.items.IndexOf(value);
        if (newSelectedIndex == _selectedIndex)
        {
            return;
        }

        _selectedIndex = newSelectedIndex;

        //set new value into data
        object dataValue = _values.GetValue(newSelectedIndex);
        // Writes into this observer's own data object at the data path, then passes that object to
        // the reference.
        ClassUtils.setValueByKeys(GetData, StringUtils.removeFirstStringBySeparator(_dataEventName, "."), dataValue);

        _dataReference.DataChanged(_dataReference.Key, GetData);
    }
}
