using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers used across the client as extension methods: time and resource formatting,
/// stepped sliders, parenting and null checks.
/// </summary>
public static class ClassExtensions
{
	private const long MillisecondsInSecond = 1000;
	private const long MillisecondsInMinute = 60 * MillisecondsInSecond;
	private const long MillisecondsInHour = 60 * MillisecondsInMinute;
	private const long MillisecondsInDay = 24 * MillisecondsInHour;

	/// <summary>
	/// Milliseconds as days, hours, minutes and seconds, from the largest unit that is not zero
	/// and at most unitsCount units, e.g. 93,784,000 with 3 units gives "1d 2h 3m". A negative time
	/// gets a leading minus.
	/// </summary>
	public static string ToDayHourMinutesSecondsString(this long milliseconds, int unitsCount = 4)
	{
		return ToUnitsString(milliseconds, unitsCount, true);
	}

	/// <summary>
	/// Milliseconds as days, hours and minutes, from the largest unit that is not zero.
	/// </summary>
	public static string ToDayHourMinutesString(this long milliseconds)
	{
		return ToUnitsString(milliseconds, 3, false);
	}

	/// <summary>
	/// Milliseconds as minutes, seconds and hundredths, e.g. 65,430 gives "01:05.43".
	/// </summary>
	public static string ToMinutesSecondsMillisecondsString(this long milliseconds)
	{
		string sign = milliseconds < 0 ? "-" : string.Empty;
		milliseconds = Math.Abs(milliseconds);
		return string.Format("{0}{1:00}:{2:00}.{3:00}", sign, milliseconds / MillisecondsInMinute,
			milliseconds % MillisecondsInMinute / MillisecondsInSecond, milliseconds % MillisecondsInSecond / 10);
	}

	/// <summary>
	/// A time stamp (milliseconds since 1970) as the time of day it names, e.g. "14:05:09".
	/// </summary>
	public static string ToTimeString(this long timestamp)
	{
		return new DateTime(1970, 1, 1).AddMilliseconds(timestamp).ToString("HH:mm:ss");
	}

	private static string ToUnitsString(long milliseconds, int unitsCount, bool withSeconds)
	{
		string sign = milliseconds < 0 ? "-" : string.Empty;
		milliseconds = Math.Abs(milliseconds);
		long[] values =
		{
			milliseconds / MillisecondsInDay,
			milliseconds % MillisecondsInDay / MillisecondsInHour,
			milliseconds % MillisecondsInHour / MillisecondsInMinute,
			milliseconds % MillisecondsInMinute / MillisecondsInSecond
		};
		string[] units = { "SHORT_DAY_TITLE", "SHORT_HOUR_TITLE", "SHORT_MINUTE_TITLE", "SHORT_SECOND_TITLE" };
		int lastUnit = withSeconds ? 3 : 2;

		int first = 0;
		while (first < lastUnit && values[first] == 0)
		{
			first++;
		}
		var result = new StringBuilder(sign);
		for (int i = first; i <= lastUnit && i < first + unitsCount; i++)
		{
			if (i > first)
			{
				result.Append(' ');
			}
			result.Append(values[i]).Append(AstroLordsLocalization.getValue(units[i]));
		}
		return result.ToString();
	}

	/// <summary>
	/// A resource amount with its thousands set apart by spaces, e.g. 1234567 gives "1 234 567".
	/// </summary>
	public static string ToResourceString(this long value)
	{
		string digits = Math.Abs(value).ToString();
		var result = new StringBuilder();
		for (int i = 0; i < digits.Length; i++)
		{
			if (i > 0 && (digits.Length - i) % 3 == 0)
			{
				result.Append(' ');
			}
			result.Append(digits[i]);
		}
		return (value < 0 ? "-" : string.Empty) + result;
	}

	public static string ToResourceString(this int value)
	{
		return ToResourceString((long)value);
	}

	/// <summary>
	/// The step a stepped slider stands on, from 0 to numberOfSteps - 1.
	/// </summary>
	public static int IntValue(this UISlider slider)
	{
		return Mathf.RoundToInt(slider.sliderValue * (slider.numberOfSteps - 1));
	}

	public static void SetIntValue(this UISlider slider, int value)
	{
		slider.sliderValue = slider.numberOfSteps > 1 ? (float)value / (slider.numberOfSteps - 1) : 0f;
	}

	public static void RepositionAfterSmallDelay(this IRepositionable table)
	{
		MonoBehaviourInstance.RepositionAfterSmallDelay(table);
	}

	/// <summary>
	/// Puts child under parent; the child keeps its place in the world.
	/// </summary>
	public static void SetParent(this GameObject child, GameObject parent)
	{
		child.transform.parent = parent == null ? null : parent.transform;
	}

	/// <summary>
	/// The first child that is active, or null when none is.
	/// </summary>
	public static Transform GetActiveChild(this Transform parent)
	{
		foreach (Transform child in parent)
		{
			if (child.gameObject.activeSelf)
			{
				return child;
			}
		}
		return null;
	}

	public static Vector2 Rotate90(this Vector2 vector)
	{
		return MathHlp.Rotate90(vector);
	}

	public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
	{
		foreach (T item in items)
		{
			action(item);
		}
	}

	public static bool IsNullOrEmpty(this string value)
	{
		return string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Throws when any of the objects is null, to stop at the first misuse rather than later.
	/// </summary>
	public static void CheckForNullReference(params object[] objects)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] == null)
			{
				throw new NullReferenceException("Argument " + i + " is null");
			}
		}
	}
}
