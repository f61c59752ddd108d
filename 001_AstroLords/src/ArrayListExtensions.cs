using System.Collections;
using System.Collections.Generic;

public static class ArrayListExtensions
{
    /// <summary>
    /// Copies the items, in order, into a new ArrayList (the form CommandData arrays take).
    /// </summary>
    public static ArrayList ToArrayList<T>(this IEnumerable<T> items)
    {
        ArrayList list = new ArrayList();
        foreach (T item in items)
        {
            list.Add(item);
        }
        return list;
    }
}
