using System;
using System.Globalization;

/// <summary>
/// Compares and converts the client's version strings ("2.1.9": numbers joined by dots).
/// </summary>
public static class UpdaterLogic
{
    /// <summary>
    /// Whether version is at or above required, comparing number by number; a missing number counts
    /// as 0. An empty required version is met by any version.
    /// </summary>
    public static bool VersionGreaterEqual(string version, string required)
    {
        if (string.IsNullOrEmpty(required))
            return true;

        int[] have = ParseVersion(version);
        int[] need = ParseVersion(required);
        for (int i = 0; i < Math.Max(have.Length, need.Length); i++)
        {
            int a = i < have.Length ? have[i] : 0;
            int b = i < need.Length ? need[i] : 0;
            if (a != b)
                return a > b;
        }
        return true;
    }

    /// <summary>
    /// The version in the old integer form the login commands carry: major * 10000 + minor * 100 +
    /// build, so "2.1.9" gives 20109.
    /// </summary>
    public static int StringVersionToObsoleteInt(string version)
    {
        int[] parts = ParseVersion(version);
        int result = 0;
        for (int i = 0; i < 3; i++)
            result = result * 100 + (i < parts.Length ? parts[i] : 0);
        return result;
    }

    static int[] ParseVersion(string version)
    {
        if (string.IsNullOrEmpty(version))
            return new int[0];

        string[] texts = version.Trim().Split('.');
        var numbers = new int[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            int number;
            int.TryParse(texts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            numbers[i] = number;
        }
        return numbers;
    }
}
