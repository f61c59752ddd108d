/*
 * Reads CommandData values: a missing key gives null, and nested data becomes an instance of T
 * built by passing the CommandData to T's constructor through ClassUtils.createInstance.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

public static class CommandDataUtils
{
	public static string getStringOrNull(this CommandData data, string key)
	{
		return data.ContainsKey(key) ? data.GetString(key) : null;
	}

	public static T getTypeOrNull<T>(this CommandData data, string key)
		where T : DomainObject
	{
		return data.ContainsKey(key) ? ClassUtils.createInstance<T>(data.GetCommandData(key)) : null;
	}

	public static List<T> convertArrayToList<T>(CommandData data, string key)
	{
		var res = new List<T>();
		var array = data.GetArray(key);

		// Every array element is cast to CommandData as the foreach runs.
		foreach (CommandData commandData in array)
		{
			res.Add(ClassUtils.createInstance<T>(commandData));
		}

		return res;
	}
}
