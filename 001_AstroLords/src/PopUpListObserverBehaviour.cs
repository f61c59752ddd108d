/*
 * Fills a popup from a comma-separated localized string and pairs each entry, by position, with a
 * value array read from config. Incoming data selects the matching entry, and a user pick sends
 * the paired value to a referenced observer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete("Deprecated")]
public class PopUpListObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField]
    private BaseObserverBehaviour _dataReference;
    [SerializeField]
    private string _localizationKey;
    [SerializeField]
    private string _configValuesKey;
    private UIPopupList _list;


    private Array _values;
    private int _selectedIndex;

    public override void Init()
    {
        _list = GetComponent<UIPopupList>();
        // The first segment picks the config root and the rest is a path inside it. For example,
        // "a.b.c" reads root "a", then path b, c.
        var keys = new List<string>(_configValuesKey.Split('.'));
        object data = AppFacade.ConfigController.valueByKey(keys[0]);
        keys.RemoveAt(0);
        _values = (Array)ClassUtils.getValueByKeys(data, keys);

        _list.items = new List<string>(StringUtils.splitStringByCommas(AstroLordsLocalization.getValue(_localizationKey)));
        _list.onSelectionChange += onSelectionChange;

        // _selectedIndex is still 0 here, so the first entry is shown.
        _list.selection = _list.items.Count == 0 ? string.Empty : _list.items[_selectedIndex];

        base.Init();
    }

    public override void Dealloc()
    {
        _list.onSelectionChange -= onSelectionChange;
        
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        // If no value matches, i ends equal to the value count and the selection is left as it is.
        int i = 0;
        foreach (var v in _values)
        {
            if (v.Equals(data))
            {
                break;
            }
            i++;
        }

        // Also skips the update when the match is already selected.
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

        object dataValue = _values.GetValue(newSelectedIndex);
        // The picked value itself is sent as the reference's data, rather than written into it.
        _dataReference.DataChanged(_dataReference.Key, dataValue);                
    }
}
