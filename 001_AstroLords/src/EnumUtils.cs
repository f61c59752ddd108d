using System;
using System.Linq;

/// <summary>
/// Provides utility methods for enumeration structures.
/// </summary>
public static class EnumUtils
{
    #region Enum partial class Utils

    /// <summary>
    /// Parses enumeration value from string.
    /// Parsed value MUST be exist in the enumeration.
    /// </summary>
    public static T parse<T>(this string value)
    {
        // Throws if the name is not a member of T.
        return (T)Enum.Parse(typeof(T), value);
    }
    /// <summary>
    /// Checks parsed value or index is exist in our enumeration or not.
    /// </summary>
    public static bool isExist<T>(string value)
    {
        // The string form matches names exactly, with case.
        return Enum.IsDefined(typeof(T), value);
    }

    /// <summary>
    /// Checks parsed value or index is exist in our enumeration or not.
    /// </summary>
    public static bool isExist<T>(int value)
    {
        return Enum.IsDefined(typeof(T), value);
    }

    /// <summary>
    /// Parses enumeration value from index.
    /// Parsed value MUST be exist in the index.
    /// </summary>
    public static T parse<T>(this int value)
    {
        // Does not check the value is defined; an undefined int gives a value of T outside its
        // members.
        return (T)Enum.ToObject(typeof(T), value);
    }

    /// <summary>
    /// Returns random value from enummeration.
    /// </summary>
    public static T random<T>()
    {
        // Every defined value is equally likely; aliases with the same value count more than once.
        return ArrayUtils.rndObjectInArray<T>(Enum.GetValues(typeof(T)));
    }

    /// <summary>
    /// Returns list of all values in enumerator.
    /// </summary>
    public static T[] getValues<T>()
    {
        // The cast only works when T is the enum type itself.
        return (T[])Enum.GetValues(typeof(T));
    }

    public static T getValueByIndex<T>(int index)
    {
        // Same as parse(int): the index is the underlying value, not the position in declaration
        // order.
        return (T) Enum.ToObject(typeof(T), index);
    }

    /// <summary>
    /// Returns enum name.
    /// </summary>
    /// <typeparam name="T">Enum type.</typeparam>
    /// <param name="enumValue">Our enum value.</param>
    /// <returns></returns>
    public static string getName<T>(T enumValue)
    {
        return Enum.GetName(typeof(T), enumValue);
    }

    #endregion
}
