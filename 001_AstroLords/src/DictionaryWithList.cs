/*
 * A multimap from a key to a list of values. Add and Remove only queue a change, and the queues
 * are applied on the next ContainsKey or Get. Separately, Change marks keys in a set that callers
 * read through ChangedValues and reset with ClearChanged. Enumeration yields the stored lists
 * directly, without applying queued changes.
 */
using System.Collections;
using System.Collections.Generic;

public class DictionaryWithList<T, T1> : IEnumerable
{
    private Dictionary<T, List<T1>> _map;
    private List<DictionaryKeyPair<T, T1>> _addedValues;
    private List<DictionaryKeyPair<T, T1>> _removedValues;
    private HashSet<T> _dataChangedMap;

    public DictionaryWithList()
    {
        _map = new Dictionary<T, List<T1>>();
        _addedValues = new List<DictionaryKeyPair<T, T1>>();
        _removedValues = new List<DictionaryKeyPair<T, T1>>();
        _dataChangedMap = new HashSet<T>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _map.Values.GetEnumerator();
    }

    public void Dealloc()
    {
        _map.Clear();
        // After Dealloc, every member that touches these fields throws NullReferenceException.
        _map = null;

        _addedValues.Clear();
        _addedValues = null;

        _removedValues.Clear();
        _removedValues = null;

        _dataChangedMap.Clear();
        _dataChangedMap = null;
    }

    public List<T1> this[T key]
    {
        get
        {
            return Get(key);
        }
    }

    public void Add(T key, T1 data)
    {
        _addedValues.Add(new DictionaryKeyPair<T, T1>(key, data));
    }

    public void Remove(T key, T1 data)
    {
        // FindLastIndex picks the newest matching queued add. With Add(k, x) queued twice, one
        // Remove therefore leaves one x.
        int pendingIndex = _addedValues.FindLastIndex(p => EqualityComparer<T>.Default.Equals(p.Key, key)
            && EqualityComparer<T1>.Default.Equals(p.Value, data));
        if (pendingIndex >= 0)
        {
            _addedValues.RemoveAt(pendingIndex);
            return;
        }
        _removedValues.Add(new DictionaryKeyPair<T, T1>(key, data));
    }

    public void Change(T key)
    {
        if (_dataChangedMap.Contains(key))
        {
            return;
        }
        _dataChangedMap.Add(key);
    }

    public void Clear()
    {
        // Pending operations and changed keys are dropped too, not just the stored values.
        _map.Clear();
        _addedValues.Clear();
        _removedValues.Clear();
        _dataChangedMap.Clear();
    }

    public bool ContainsKey(T key)
    {
        processValues();
        return _map.ContainsKey(key);
    }

    public List<T1> Get(T key)
    {
        processValues();
        if (!_map.ContainsKey(key))
        {
            // A missing key gives a new empty list that is not stored, so adding to it changes
            // nothing. A present key gives the stored list itself.
            return new List<T1>();
        }
        return _map[key];
    }

    public HashSet<T> ChangedValues
    {
        get
        {
            return _dataChangedMap;
        }
    }

    public void ClearChanged()
    {
        _dataChangedMap.Clear();
    }

    private void addValue(T key, T1 data)
    {
        if (!_map.ContainsKey(key))
        {
            _map.Add(key, new List<T1>());
        }
        _map[key].Add(data);
    }

    private void removeValue(T key, T1 data)
    {
        if (!_map.ContainsKey(key))
        {
            return;
        }

        // List.Remove drops only the first equal value. A key whose list becomes empty is removed,
        // so ContainsKey reports false.
        _map[key].Remove(data);
        if (_map[key].Count > 0)
        {
            return;
        }
        _map.Remove(key);
    }

    /// <summary>
    /// Removes run before adds. Remove(k, x) after a queued Add(k, x) cancels that add, so x is
    /// not stored.
    /// </summary>
    private void processValues()
    {
        foreach (var pair in _removedValues)
        {
            removeValue(pair.Key, pair.Value);
        }
        _removedValues.Clear();

        foreach (var pair in _addedValues)
        {
            addValue(pair.Key, pair.Value);
        }
        _addedValues.Clear();
    }
}
