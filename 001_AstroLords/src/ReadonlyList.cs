/*
 * Wraps an existing List<T> and exposes only count, indexed reads, search and enumeration. It
 * keeps a reference rather than a copy, so changes made through the original list show through the
 * wrapper.
 */
using System.Collections;
using System.Collections.Generic;

public class ReadonlyList<T> : IEnumerable, IEnumerable<T>
{
    private List<T> _list;

    public ReadonlyList(List<T> list)
    {
        _list = list;
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public int Count
    {
        get { return _list.Count; }
    }

    public T GetValue(int i)
    {
        return _list[i];
    }

    public bool Contains(T item)
    {
        return _list.Contains(item);
    }

    public int IndexOf(T item)
    {
        return _list.IndexOf(item);
    }

    public T this[int ind]
    {
        get { return _list[ind]; }
    }
}
