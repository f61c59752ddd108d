/*
 * Static string helpers for repeating, splitting, joining, trimming and partial replacement, some
 * of them exposed as extension methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class StringUtils
{
	
	/// <summary>
	/// Concatenates the string counts times; a count of zero or less gives an empty string.
	/// </summary>
	public static string cloneChar(string litera, int counts)
    {
        string result = string.Empty;

        for (int i = 0; i < counts; i ++)
            result += litera;

        return result;
    }
	
	public static string[] splitStringByCommas(string strValue)
	{
		if (strValue == null)
			return null;
		
		// Only a single space after each comma is dropped. "a, b,c" gives a, b and c, while "a,
		// b" leaves one leading space on b.
		strValue = strValue.Replace(", ", ",");
		return strValue.Split(',');
	}

    /// <summary>
    /// Устойчива к null-значениям. Не гарантирует уникальности ключа.
    /// </summary>
    public static string keyByParams(params object[] objects)
    {
        // Builds a format template such as {0}_{1}_{2}, so (1, null, "x") gives 1__x. At least one
        // argument is needed, because {0} is always referenced.
        var template = "{0}";
        
        for (int i = 1; i < objects.Length; i++)
            template += "_{" + i + "}";
        
        return string.Format(template, objects);
    }

    public static string removeFirstStringIfStart(string source, string strValue)
    {
        // Cuts everything up to the first occurrence of strValue, which here is the prefix. Later
        // occurrences are rejoined, so ("abXab", "ab") gives Xab.
        return source.StartsWith(strValue) ? removeFirstStringBySeparator(source, strValue) : source;
    }

    public static string removeRangeBetween(string source, string start, string end)
    {
        var removedStrings = new List<string>();
        // Collects the text between each start marker and the next end marker, then removes every
        // start+text+end from the source: "a[x]b[y]c" with [ and ] gives abc.
        var rows = source.Split(new[]{start}, StringSplitOptions.None);
        
        foreach(var row in rows)
        {
            var splitRows = row.Split(new[]{end}, StringSplitOptions.None);
            
            if(splitRows.Length <= 1)
                continue;

            removedStrings.Add(splitRows[0]);
        }

        var resultString = source;
        foreach(var remString in removedStrings)
        {
            resultString = resultString.Replace(start + remString + end, string.Empty);
        }

        return resultString;
    }

    public static string replaceFirst(string source, string oldValue, string newValue)
    {
        if(string.IsNullOrEmpty(oldValue))
            return source;

        var oldStrIndex = source.IndexOf(oldValue);
        if(oldStrIndex < 0)
            return source;

        var tempString = source.Remove(oldStrIndex, oldValue.Length);
        return tempString.Insert(oldStrIndex, newValue);
    }

    public static string replaceLast(this string source, string oldValue, string newValue)
    {
        var lastIndex = source.LastIndexOf(oldValue);
        if (lastIndex < 0)
            return source;

        var resultString = source.Remove(lastIndex, oldValue.Length).Insert(lastIndex, newValue);

        return resultString;
    }

    public static string signByValue(this int value)
    {
        // Zero counts as positive, so placing the result before a number's own text gives +5 or
        // +0. A negative number gets nothing, because its text already starts with a minus.
        return value >= 0 ? "+" : string.Empty;
    }

    public static string signByValue(this float value)
    {
        return value >= 0 ? "+" : string.Empty;
    }

    public static string cutStringByMaxChars(string strValue, int maxChars, bool includeDotsToCharsLeft = true)
    {
        if (string.IsNullOrEmpty(strValue) || strValue.Length <= maxChars)
            return strValue;

        if (!includeDotsToCharsLeft)
            return strValue.Substring(0, maxChars) + "...";

        // With the dots counted, the result is exactly maxChars long: "abcdefgh" with 6 gives
        // abc.... Without counting them, it gives abcdef..., nine characters.
        return strValue.Substring(0, maxChars - 3) + "...";
    }

	public static string joinStringByCommas(string[] strings)
	{
		if (strings == null)
			return null;
		
		return string.Join(", ", strings);
	}
    
    public static string removeFirstStringBySeparator(string result, string separator)
    {
        if (result == null)
            return result;
        
        // Split always yields at least one element, so this drops the text before the first
        // separator and rejoins the rest: a/b/c with / gives b/c.
        var splitResults = new List<string>(result.Split(new[]{separator}, StringSplitOptions.None));
        if (splitResults.Count == 0)
            return result;
        
        splitResults.RemoveAt(0);
        
        return string.Join(separator, splitResults.ToArray());
    }
    
    public static string upperCaseFirstLetter(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        
        return name = name.Remove(1).ToUpper() + name.Remove(0, 1);
    }
    
    public static string lowerCaseFirstLetter(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        
        return name = name.Remove(1).ToLower() + name.Remove(0, 1);
    }
}
