// Stands in for the Unity engine's PlayerPrefs: a plain stand-in, not the engine.
// Kept in the file PlayerPrefs.txt in Application.persistentDataPath, written on Save() and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every key in one dictionary of typed values, read from the file on the first access
    /// and again after Forget drops it; the setters change only that dictionary, and Save rewrites
    /// the whole file from it, so changes not saved are lost when the dictionary is read again.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        public static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        // Each line: kind (s, i, f), tab, key, tab, value; keys and strings are escaped.
        static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var key = Unescape(parts[1]);
                switch (parts[0])
                {
                    case "i": values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    case "f": values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    default: values[key] = Unescape(parts[2]); break;
                }
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                string kind, text;
                if (pair.Value is int) { kind = "i"; text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture); }
                else if (pair.Value is float) { kind = "f"; text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture); }
                else { kind = "s"; text = Escape((string)pair.Value); }
                lines.Add(kind + "\t" + Escape(pair.Key) + "\t" + text);
            }
            File.WriteAllLines(FilePath, lines.ToArray(), Encoding.UTF8);
        }

        // Forgets what was read so the file is read again (used by PlayerLoop.Reset).
        internal static void Forget()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }
    }
}
