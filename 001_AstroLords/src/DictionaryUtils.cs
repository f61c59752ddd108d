/*
 * Copies, merges, filters and flattens dictionaries into lists, and removes every entry that holds
 * a given value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DictionaryUtils
{

	public static Dictionary<string, string> convertToStringDictionary(Dictionary<string, object> dictionary)
	{
		var result = new Dictionary<string, string>();

		foreach (var key in dictionary.Keys)
		{
			// Each value is stored as its ToString() text.
			result.Add(key, dictionary[key].ToString());
		}

		return result;
	}

	/// <summary>
	/// A shallow copy: reference-type values are shared, and the new dictionary uses the default
	/// key comparer.
	/// </summary>
	public static Dictionary<T1, T2> clone<T1, T2>(Dictionary<T1, T2> dictionary)
	{
		var result = new Dictionary<T1, T2>();

		foreach (var key in dictionary.Keys)
		{
			result.Add(key, dictionary[key]);
		}

		return result;
	}

	/// <summary>
	/// Entries from mergedData replace existing ones with the same key; keys present only in
	/// dictionary are kept.
	/// </summary>
	public static void mergeData<T1, T2>(Dictionary<T1, T2> dictionary, Dictionary<T1, T2> mergedData)
	{
		foreach (var key in mergedData.Keys)
		{
			if (dictionary.ContainsKey(key))
			{
				dictionary.Remove(key);
			}
			dictionary.Add(key, mergedData[key]);
		}
	}

	public static List<T> convertToList<T1, T>(Dictionary<T1, T> dictionary)
	{
		var result = new List<T>();

		foreach (var value in dictionary.Values)
		{
			result.Add(value);
		}
		return result;
	}

	public static List<T> filterToListByType<T>(IDictionary dictionary)
	{
		var result = new List<T>();

		foreach (var value in dictionary.Values)
		{
			// Values that are not T, including nulls, are skipped.
			if (!(value is T))
			{
				continue;
			}
			result.Add((T)value);
		}

		return result;
	}

	/// <summary>
	/// The T1 : T constraint lets each item be added to a List&lt;T&gt; without a cast.
	/// </summary>
	public static List<T> convertFromDictToList<T1, T>(IEnumerable<T1> iterator)
		where T1 : T
	{
		var result = new List<T>();

		foreach (var value in iterator)
		{
			result.Add(value);
		}

		return result;
	}

	public static void removeAllValues<T1, T2>(this Dictionary<T1, T2> dictionary, T2 value)
	{
		// Keys are collected first because removing entries while enumerating Keys would throw.
		var removeKeys = new List<T1>();

		foreach (var key in dictionary.Keys)
		{
			if (!dictionary.ContainsKey(key) || !dictionary[key].Equals(value))
			{
				continue;
			}
			removeKeys.Add(key);
		}

		foreach (var key in removeKeys)
		{
			if (!dictionary.ContainsKey(key))
			{
				continue;
			}
			dictionary.Remove(key);
		}
	}
}
