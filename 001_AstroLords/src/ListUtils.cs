/*
 * Builds new lists by sorting, filtering by type, casting and appending, and UpdateList brings an
 * existing list in line with fresh data in place. In UpdateList, items are matched by Equals:
 * matches are refreshed through UpdateFrom, unmatched old items are dropped, and leftover new
 * items are appended.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Вспомогательный класс для работы со списками
/// </summary>
public class ListUtils
{
    public interface IUpdatableListItem
    {
        void UpdateFrom(IUpdatableListItem updatedItem);
    }

    /// <summary>
    /// Сортирует список элементов по критерию
    /// </summary>
    /// <param name="list">Список элементов</param>
    /// <param name="orderBy">Делегат сравнения элементов</param>
    /// <returns>Отсортированный список элементов</returns>
    public static List<T> sortBy<T, T1>(List<T> list, System.Func<T, T1> orderBy) {
        // OrderBy is a stable sort, so items with equal keys keep their original order; the result
        // is a new list and the input is left as it was.
        return new List<T>(list.OrderBy(orderBy));
    }

    /// <summary>
    /// Сортирует список элементов по критерию
    /// </summary>
    /// <param name="list">Список элементов</param>
    /// <param name="orderBy">Делегат сравнения элементов</param>
    /// <returns>Отсортированный список элементов</returns>
    public static List<T> sortByDesc<T, T1>(List<T> list, System.Func<T, T1> orderBy)
    {
        return new List<T>(list.OrderByDescending(orderBy));
    }

    /// <summary>
    /// Фильтрует список в соответствии с заданным типом
    /// </summary>
    /// <param name="list">Фильтруемый список</param>
    /// <returns>Фильтрованный список</returns>
    public static List<T> filterByType<T>(IList list)
    {
        List<T> filteredList = new List<T>();
        foreach (object it in list)
        {
            // Items of another type, and null items, fail the is check and are skipped.
            if (!(it is T)) continue;
            filteredList.Add((T)it);
        }
        return filteredList;
    }

    public static List<T> getListFrom<T1, T>(IEnumerable<T1> enumerable) where T1: T
    {
        List<T> list = new List<T>();
        foreach (T1 it in enumerable)
        {
            list.Add(it);
        }
        return list;
    }

    public static List<T> convertListTo<T>(IEnumerable enumerable)
    {
        var list = new List<T>();
        // The typed foreach casts every element to T, so any element of another type throws
        // InvalidCastException instead of being skipped.
        foreach (T it in enumerable)
        {
            list.Add(it);
        }
        return list;
    }
    
    public static List<T> convertArrayListToList<T>(T[] array)
    {
        return new List<T>(array);
    }
    
    public static List<T> convertArrayListToList<T>(ArrayList list)
    {
        var enumerableArray = ArrayUtils.convertArrayListTo<T>(list);

        return new List<T>(enumerableArray);
    }

    public static void addRange<T, T1>(List<T> sourceList, List<T1> list) where T1 : T
    {
        foreach (T1 item in list)
        {
            sourceList.Add(item);
        }
    }


    public static void UpdateList<T>(List<T> listToUpdate, List<T> updatedList) where T : class, IUpdatableListItem
    {
        // Both loops run backward so that RemoveAt never shifts an index still to be visited.
        // updatedList is also consumed: each matched item is removed from it, so only unmatched
        // ones remain for the append below. Given [A,B] and [B',C] with B'.Equals(B), B is updated
        // from B', A is removed and C appended, giving [B,C], and updatedList ends as [C].
        for (int i = listToUpdate.Count - 1; i >=0 ; i--)
        {
            T updatedItem = null;
         
            for (int j = updatedList.Count - 1; j >= 0; j--)
            {
                if (updatedList[j].Equals(listToUpdate[i]))
                {
                    updatedItem = updatedList[j];
                    updatedList.RemoveAt(j);
                    break;
                }
            }

            if (updatedItem != null)
            {
                listToUpdate[i].UpdateFrom(updatedItem);
            }
            else
            {
                listToUpdate.RemoveAt(i);
            }
        }

        for (var i = 0; i < updatedList.Count; i++)
        {
            listToUpdate.Add(updatedList[i]);
        }
    }
}
