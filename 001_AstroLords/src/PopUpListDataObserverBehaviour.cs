/*
 * Binds a popup list to an enumerable of data items. Each item's label comes from a key path plus
 * a localized format, and choosing an entry writes that item into a referenced observer's data at
 * a second key path, then raises its change. Init finds the list and subscribes to it. OnEnable
 * marks the component ready and replays any data that arrived earlier. DataHasChanged refills
 * _values and the list items in parallel, so list entry i always stands for _values[i]. Subclasses
 * can pick the first selection through GetInitialSelectedIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class PopUpListDataObserverBehaviour : BaseDataObserverBehaviour
{
    public Action<object> OnSelectData;
    [SerializeField] protected BaseObserverBehaviour _dataReference;
    [SerializeField] private string _itemDataEventName;
    [SerializeField] protected string _sourceDataEventName;
    [SerializeField] private string _formatItemValue;
    [SerializeField] private int _maxChars;
    private UIPopupList _list;
    [SerializeField] protected List<object> _values;
    [SerializeField] private int _selectedIndex;
    private bool _isInit = false;
    private string _lastKey;
    private object _lastData;

    private bool _selectionIndexInited = false;

    public override void Init()
    {
        _values = new List<object>();
        // Paths that start with a dot are normalized through StringUtils before they are used as
        // key paths.
        _itemDataEventName = _itemDataEventName.StartsWith(".") ? StringUtils.removeFirstStringBySeparator(_itemDataEventName, ".") : _itemDataEventName;
        _sourceDataEventName = _sourceDataEventName.StartsWith(".") ? StringUtils.removeFirstStringBySeparator(_sourceDataEventName, ".") : _sourceDataEventName;
        // Keeps a list that was already found and only looks up the component when there is none.
        _list = null == _list ? GetComponent<UIPopupList>() : _list;
        addPopUpListeners();
        base.Init();
    }

    public override void OnEnable()
    {
        // Clearing this flag makes the first data after each enable go through
        // GetInitialSelectedIndex again.
        _selectionIndexInited = false;
        base.OnEnable();
        _selectedIndex = -1;

        _isInit = true;
        _list = null == _list ? GetComponent<UIPopupList>() : _list;

        // Data that arrived before the first enable was only stored, so it is applied now. Because
        // _selectedIndex was just set to -1, this replay starts from the initial selection.
        if (_lastKey != null && _lastData != null)
        {
            DataHasChanged(_lastKey, _lastData);
        }
    }
   
    protected virtual int GetInitialSelectedIndex(int prevSelectedIndex)
    {
        return GetDefaultSelectedIndex(prevSelectedIndex);
    }

    public override void OnDisable()
    { 
        base.OnDisable();
    }

    public override void Dealloc()
    {
        removePopUpListeners();
      
        base.Dealloc();
    }

    private void addPopUpListeners()
    {
        _list.onSelectionChange += onSelectionChange;
    }

    private void removePopUpListeners()
    {
        _list.onSelectionChange -= onSelectionChange;
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        // Before the first OnEnable the data is only remembered, since the list may not be ready
        // to fill.
        if (!_isInit)
        {
            _lastKey = key;
            _lastData = data;
            return;
        }

        // Null data empties the list, its selection and the stored values.
        if (data == null)
        {
            _lastData = data;

            _list.items.Clear();
            _list.selection = string.Empty;
            _selectedIndex = -1;

            if (_values != null)
            {
                _values.Clear();
            }
            return;
        }

        bool isDataEquals = CheckIsDataEquals(data, _lastData);

        // The old index is kept in a local so a refreshed list can keep its position. Only the
        // field is reset when the data differs.
        var selectedIndex = _selectedIndex;
        
        if (!isDataEquals)
        {
            _selectedIndex = -1;
        }

        _lastData = data;
        var items = new List<string>();

        _values.Clear();
        var arrayValues = data as IEnumerable;
        // The data must be enumerable. Each element is stored as is, and its label text is read at
        // _itemDataEventName.
        foreach (var itemValue in arrayValues)
        {
            _values.Add(itemValue);
            var textItemValue = ConvertValue(ClassUtils.getValueByKeys<object>(itemValue, _itemDataEventName));
            items.Add(textItemValue);
        }

        // Only the first data after an enable picks the index through GetInitialSelectedIndex.
        // Later updates keep the previous index.
        if (!_selectionIndexInited)
        {
            selectedIndex = GetInitialSelectedIndex(selectedIndex);
            _selectionIndexInited = true;
        }
        else
        {
            _selectionIndexInited = true;
        }

        _list.items = items;
        if (items.Count == 0)
        {
            _selectedIndex = -1;
            _list.selection = string.Empty;
            return;
        }
        // An index of -1, or one past the end, is clamped. For example, previous index 4 with 3
        // new items gives 2, and -1 gives 0.
        _selectedIndex = Mathf.Clamp(selectedIndex, 0, items.Count - 1);        
        // _selectedIndex is set first, so a selection change for this entry matches it in
        // onSelectionChange and is ignored.
        _list.selection = _list.items[_selectedIndex];
        _list.textLabel.text = _list.selection;     
    }

    public string selection
    {
        get
        {
            return _list.selection;      
        }
        set
        {
            _list.selection = value;
        }
    }

    protected int GetDefaultSelectedIndex(int prevSelectedIndex)
    {
        // With no previous pick and a reference set, this finds the value stored in the
        // reference's data at _sourceDataEventName. IndexOf uses Equals and gives -1 when the
        // value is absent.
        return prevSelectedIndex == -1 && null != _dataReference ? _values.IndexOf(ClassUtils.getValueByKeys<object>(_dataReference.Data, _sourceDataEventName)) : prevSelectedIndex;
    }

    protected virtual string ConvertValue(object objValue)
    {
        // The localized format gets the item value as {0}.
        var result = string.Format(AstroLordsLocalization.insertFormattedText(_formatItemValue), objValue);
        return cutString(result);
    }

    protected virtual string cutString(string result)
    {
        // Zero or negative _maxChars means no limit. Otherwise the bracketed ranges are removed
        // before the text is cut to _maxChars.
        return _maxChars <= 0 ? result : StringUtils.cutStringByMaxChars(StringUtils.removeRangeBetween(result, "[", "]"), _maxChars, true);
    }

    /// <summary>
    /// Two nulls are equal, and one null is not. Two lists are equal when their counts match and
    /// each element pair passes Equals. Anything else uses data.Equals.
    /// </summary>
    protected override bool CheckIsDataEquals(object data, object receivedData)
    {
        if (data == null && receivedData != null)
            return false;
        if (receivedData == null && data != null)
            return false;
        if (receivedData == null && data == null)
            return true;

        if (data is IList && receivedData is IList)
        {
            var dataList = (data as IList);
            var receivedList = (receivedData as IList);

            if (dataList.Count != receivedList.Count)
            {
                return false;
            }

            for (int i = 0; i < dataList.Count; i++)
            {
                if (!dataList[i].Equals(receivedList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        return data.Equals(receivedData);
    }

    private void onSelectionChange(string value)
    {
        // Duplicate labels resolve to their first occurrence.
        var newSelectedIndex = _list.items.IndexOf(value);
        if (newSelectedIndex == _selectedIndex)
        {
            return;
        }

        // Subscribers hear about the pick before the reference check. Without a reference,
        // _selectedIndex is left unchanged.
        if (OnSelectData != null)
        {
            OnSelectData(_values[newSelectedIndex]);
        }
        
        if (null == _dataReference)
        {
            return;
        }

        _selectedIndex = newSelectedIndex;
        // Writes the chosen item into the reference's data, then notifies the reference with its
        // own key.
        ClassUtils.setValueByKeys(_dataReference.Data, _sourceDataEventName, _values[newSelectedIndex]);
        _dataReference.DataChanged(_dataReference.Key, _dataReference.Data);
    }
}
