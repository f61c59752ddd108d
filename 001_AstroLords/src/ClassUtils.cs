/*
 * Provides reflection helpers: create instances through Activator, check for public fields or
 * properties, and follow dot-separated key paths to read or write nested values. At each step of a
 * path, a public field is looked up before a property. The path methods that take a List<string>
 * consume it with RemoveAt(0), so the caller's list ends up shorter or empty. The string overloads
 * split on '.' into a new list, which leaves the caller's data untouched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class ClassUtils
{

	public static object createInstance(Type type, params object[] argParams)
	{
		return Activator.CreateInstance(type, argParams);
	}

	public static T createInstance<T>(params object[] argParams)
	{
		return (T) Activator.CreateInstance(typeof (T), argParams);
	}

	/// <summary>
	/// The class is resolved by name with Type.GetType, and argParams selects the constructor.
	/// </summary>
	public static object createInstance(string className, params object[] argParams)
	{
		return Activator.CreateInstance(Type.GetType(className), argParams);
	}

	public static string className(object objectInstance)
	{
		return objectInstance.GetType().Name;
	}

	public static bool hasFieldByName(object fieldObject, string name)
	{
		return null != fieldObject.GetType().GetField(name);
	}

	public static bool hasFieldOrPropertyByName(object fieldObject, string name)
	{
		return fieldObject.GetType().GetField(name) != null || null != fieldObject.GetType().GetProperty(name);
	}

	/// <summary>
	/// IsAssignableFrom is also true when type is T itself, so a type counts as its own subclass
	/// here.
	/// </summary>
	public static bool isSubClass<T>(Type type)
	{
		return typeof (T).IsAssignableFrom(type);
	}

	public static bool isImplementInterface<T>(this Type type)
	{
		return typeof (T).IsAssignableFrom(type);
	}

	public static bool isImplementInterface<T>(this object obj)
	{
		return typeof (T).IsAssignableFrom(obj.GetType());
	}

	/// <summary>
	/// GetFields with no binding flags returns only public fields; a null object gives an empty
	/// array.
	/// </summary>
	public static String[] getFieldNames(object fieldObject)
	{
		if (fieldObject == null)
		{
			return new String[0];
		}
		var fieldInfos = fieldObject.GetType().GetFields();
		var res = new List<string>();

		foreach (var info in fieldInfos)
		{
			res.Add(info.Name);
		}
		return res.ToArray();
	}

	public static String[] getPropertyNames(object fieldObject)
	{
		if (fieldObject == null)
		{
			return new String[0];
		}
		var propertiesInfos = fieldObject.GetType().GetProperties();
		var res = new List<string>();

		foreach (var info in propertiesInfos)
		{
			res.Add(info.Name);
		}
		return res.ToArray();
	}

	/// <summary>
	/// The list is copied first so the caller's list is not consumed. A null object part-way along
	/// the path ends the walk and returns the last member found, so "a.b" with a null a still gives
	/// true.
	/// </summary>
	public static bool isExistFieldsOrPropertiesByKey(this List<string> propertyNames, object fieldObject)
	{
		return null != getFieldsOrPropertiesByKey(new List<string>(propertyNames.ToArray()), fieldObject);
	}

	/// <summary>
	/// Passes the caller's list straight through, so it is consumed. When no member is found, the
	/// result is the type of Type.Missing.
	/// </summary>
	public static Type getLastTypeByKey(this List<string> propertyNames, object fieldObject)
	{
		var member = getLastFieldsOrPropertiesByKey(propertyNames, fieldObject);
		if (member is FieldInfo) return (member as FieldInfo).FieldType;
		if (member is PropertyInfo) return (member as PropertyInfo).PropertyType;
		return Type.Missing.GetType();
	}


	/// <summary>
	/// Unlike getFieldsOrPropertiesByKey, a name that matches nothing returns the last member
	/// matched so far rather than null.
	/// </summary>
	public static MemberInfo getLastFieldsOrPropertiesByKey(List<string> propertyNames, object fieldObject,
		MemberInfo info = null)
	{
		if (propertyNames.Count == 0)
		{
			return info;
		}
		var propertyOrFieldName = propertyNames[0];
		propertyNames.RemoveAt(0);

		FieldInfo filedInfo = null;
		try
		{
			Type t = fieldObject.GetType();
			filedInfo = t.GetField(propertyOrFieldName);
		}
		catch
		{
			Debug.Log("errror");
		}

		if (null != filedInfo)
		{
			return getLastFieldsOrPropertiesByKey(propertyNames, filedInfo.GetValue(fieldObject), filedInfo);
		}

		var propertyInfo = fieldObject.GetType().GetProperty(propertyOrFieldName);
		if (propertyInfo == null)
		{
			return info;
		}
		return getLastFieldsOrPropertiesByKey(propertyNames, propertyInfo.GetValue(fieldObject, null), propertyInfo);
	}

	/// <summary>
	/// Returns null as soon as a name matches neither a field nor a property, and returns the
	/// member found last once the keys run out or a value along the path is null.
	/// </summary>
	public static MemberInfo getFieldsOrPropertiesByKey(List<string> propertyNames, object fieldObject,
		MemberInfo info = null)
	{
		if (fieldObject == null || (propertyNames.Count == 0))
		{
			return info;
		}
		var propertyOrFieldName = propertyNames[0];
		propertyNames.RemoveAt(0);

		var filedInfo = fieldObject.GetType().GetField(propertyOrFieldName);

		if (null != filedInfo)
		{
			return getFieldsOrPropertiesByKey(propertyNames, filedInfo.GetValue(fieldObject), filedInfo);
		}

		var propertyInfo = fieldObject.GetType().GetProperty(propertyOrFieldName);
		if (propertyInfo == null)
		{
			return null;
		}
		return getFieldsOrPropertiesByKey(propertyNames, propertyInfo.GetValue(fieldObject, null), propertyInfo);
	}

	/// <summary>
	/// A null value part-way along the path carries through to the end, because
	/// getValueByObjectAndFieldName returns null for a null object.
	/// </summary>
	public static object getValueByKeys(object model, List<string> keys)
	{
		if (keys.Count == 0)
		{
			return model;
		}
		var nextModel = getValueByObjectAndFieldName(model, keys[0]);
		keys.RemoveAt(0);
		return getValueByKeys(nextModel, keys);
	}

	public static void setValueByKeys(object model, String keys, object value)
	{
		setValueByKeys(model, new List<String>(keys.Split('.')), value);
	}

	/// <summary>
	/// Reads through every key except the last and then writes the last one: for "a.b.c", it reads
	/// a, then b, then sets c on b.
	/// </summary>
	public static void setValueByKeys(object model, List<string> keys, object value)
	{
		if (keys.Count == 1)
		{
			setValueByObjectAndFieldName(model, keys[0], value);
			return;
		}
		var nextModel = getValueByObjectAndFieldName(model, keys[0]);
		keys.RemoveAt(0);
		setValueByKeys(nextModel, keys, value);
	}

	public static T getValueByKeys<T>(object model, String keys)
	{
		return getValueByKeys<T>(model, new List<String>(keys.Split('.')));
	}

	public static T getValueByKeys<T>(object model, List<string> keys)
	{
		if (keys.Count == 0)
		{
			return (T) model;
		}
		var nextModel = getValueByObjectAndFieldName(model, keys[0]);
		keys.RemoveAt(0);
		return getValueByKeys<T>(nextModel, keys);
	}

	public static object getValueByObjectAndFieldName(this object fieldObject, string name)
	{
		if (fieldObject == null)
		{
			return null;
		}
		var field = fieldObject.GetType().GetField(name);
		if (null != field)
		{
			return field.GetValue(fieldObject);
		}

		var propertyInfo = fieldObject.GetType().GetProperty(name);
		if (null != propertyInfo)
		{
			return propertyInfo.GetValue(fieldObject, null);
		}

		return null;
	}

	public static void setValueByObjectAndFieldName(object fieldObject, string name, object fieldValue)
	{
		if (fieldObject == null)
		{
			return;
		}

		var field = fieldObject.GetType().GetField(name);
		if (null != field)
		{
			field.SetValue(fieldObject, fieldValue);
			return;
		}

		fieldObject.GetType().GetProperty(name).SetValue(fieldObject, fieldValue, null);
	}


	/// <summary>
	/// The result is cast to bool, so the first method found must return bool.
	/// </summary>
	public static bool firstStaticBoolMethodInvoke(Type type, params object[] argParams)
	{
		// Invokes the first static method found, public or not; returns false if there is none.
		foreach (var methodInfo in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			return (bool) methodInfo.Invoke(null, argParams);
		}
		return false;
	}

	public static UnityEngine.Object Instantiate(UnityEngine.Object prefab, bool approved = false)
	{
		return UnityEngine.GameObject.Instantiate (prefab);
	}

	public static UnityEngine.Object Instantiate(UnityEngine.Object prefab, Vector3 localPos, Quaternion localRotation, bool approved = false)
	{
		return UnityEngine.GameObject.Instantiate (prefab, localPos, localRotation);
	}
}
