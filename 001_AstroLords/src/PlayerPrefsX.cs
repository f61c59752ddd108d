/*
 * Keeps values in PlayerPrefs as strings. An encrypted string is stored as base64 IV, a colon,
 * then the base64 ciphertext, using AES with a 32-byte key derived from the password by
 * Rfc2898DeriveBytes (fixed salt, 1000 iterations). A list of longs is stored as comma-separated
 * decimal text. Each Get reads only what its own Set wrote, and the password given to
 * SetEncryptedString must be given again to GetEncryptedString.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs for values that PlayerPrefs does not hold by itself: strings kept encrypted with a
/// password (the saved sign-in), and arrays of longs.
/// </summary>
public static class PlayerPrefsX
{
    private static readonly byte[] Salt = Encoding.UTF8.GetBytes("PlayerPrefsX");

    public static void SetEncryptedString(string key, string value, string password)
    {
        using (var aes = CreateAes(password))
        using (var encryptor = aes.CreateEncryptor())
        {
            // A null value is stored as an empty string, so reading it back cannot tell null from
            // empty.
            byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
            byte[] encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            // Aes.Create makes a fresh random IV for each call, so the IV is saved in front of the
            // ciphertext for GetEncryptedString to read back.
            PlayerPrefs.SetString(key, Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(encrypted));
        }
    }

    /// <summary>
    /// An empty string when nothing is saved under the key or it was saved with another password.
    /// </summary>
    public static string GetEncryptedString(string key, string password)
    {
        string stored = PlayerPrefs.GetString(key, string.Empty);
        // Base64 text never contains ':', so the first colon splits the IV from the data. A key
        // with nothing saved gives "", which has no colon and returns at once.
        int separator = stored.IndexOf(':');
        if (separator < 0)
            return string.Empty;
        try
        {
            using (var aes = CreateAes(password))
            {
                // The IV has to be set before CreateDecryptor, because the decryptor takes the key
                // and IV as they are at that moment.
                aes.IV = Convert.FromBase64String(stored.Substring(0, separator));
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] encrypted = Convert.FromBase64String(stored.Substring(separator + 1));
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
                }
            }
        }
        catch (FormatException)
        {
            return string.Empty;
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
    }

    private static Aes CreateAes(string password)
    {
        var aes = Aes.Create();
        using (var keyBytes = new Rfc2898DeriveBytes(password ?? string.Empty, Salt, 1000))
            aes.Key = keyBytes.GetBytes(32);
        return aes;
    }

    public static void SetLongArray(string key, List<long> values)
    {
        var parts = new string[values.Count];
        for (int i = 0; i < values.Count; i++)
            parts[i] = values[i].ToString();
        // For example, [5, -2, 10] is saved as "5,-2,10". An empty list saves "", which
        // GetLongArray reads back as an empty list.
        PlayerPrefs.SetString(key, string.Join(",", parts));
    }

    public static List<long> GetLongArray(string key)
    {
        var values = new List<long>();
        string stored = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(stored))
            return values;
        foreach (string part in stored.Split(','))
            values.Add(long.Parse(part));
        return values;
    }
}
