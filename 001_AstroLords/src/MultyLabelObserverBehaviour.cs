/*
 * Fills one label from several events. Each event's latest value is stored at that event's index
 * in _datas, and the whole array is passed to string.Format. Init needs at least one event,
 * because it sets EventName from _events[0].
 */
using System;
using UnityEngine;

public class MultyLabelObserverBehaviour : BaseDataTypeObserverBehaviour<object>
{
    [SerializeField]
    protected string[] _events;

    [SerializeField]
    protected string _format;

    [SerializeField]
    protected object[] _datas;

    public override void Init()
    {
        EventName = _events[0];
        _datas = new object[_events.Length];
        base.Init();
    }

    public override void DataChanged(string argKey, object data)
    {
        foreach(string key in _events)
        {
            // Prefix match. Example: argKey "player" matches "player.gold" and "player.gems", so
            // both slots update from one change.
            if(key.StartsWith(argKey))
            {
                EventName = key;
                base.DataChanged(argKey, data);
            }
        }
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);
        int ind = Array.IndexOf(_events, key);
        _datas[ind] = data;
        // Example: a format of "{0}/{1}" with values 10 and 5 shows "10/5". Events not yet
        // received format as empty.
        NGUIUtils.setText(gameObject, string.Format(AstroLordsLocalization.insertFormattedText(_format), _datas));
    }

    protected override void AddListener(bool isReceiveData)
    {
        if (IsReceiveDataFromParent)
            return;
        foreach (string key in _events)
        {
            if (string.IsNullOrEmpty(key) || key.Length < 2)
                return;
            DataBindingController.instance.addListener(key, this, isReceiveData);
        }
    }

    protected override void RemoveListener()
    {
        foreach (string key in _events)
        {
            if (key == null || key.Length < 2)
                return;
            DataBindingController.instance.removeListener(key, this);
        }
    }
}
