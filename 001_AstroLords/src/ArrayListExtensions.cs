using System;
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

    /// <summary>
    /// The string form of each item, in order (enum values give their names).
    /// </summary>
    public static string[] ToStringArray(this Array items)
    {
        string[] result = new string[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            result[i] = items.GetValue(i).ToString();
        }
        return result;
    }
}
