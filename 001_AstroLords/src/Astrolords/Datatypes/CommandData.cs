using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Astrolords.Datatypes
{
    /// <summary>
    /// The container of every command sent to the server and of every answer, notification and
    /// config that comes back: a JSON object held as a map from key to value.
    /// Values are int (a whole number that fits in 32 bits), long (a larger one), double, bool,
    /// string, null, CommandData (a nested object) and ArrayList (an array of such values).
    /// The command itself is the int under "cmd" (ServerCommand); a request carries its
    /// "messageId" and the answer repeats it.
    /// Getters without a default throw KeyNotFoundException on a missing key, except GetString,
    /// which gives an empty string (TryGetString gives null); getters with a default give it back
    /// for a missing key.
    /// </summary>
    public class CommandData
    {
        private const string CommandKey = "cmd";

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        // Keys in the order they were first set, so the JSON text keeps the order of its source.
        private readonly List<string> _keys = new List<string>();

        public CommandData()
        {
        }

        public CommandData(ServerCommand command)
        {
            SetCommand(command);
        }

        /// <summary>
        /// Parses JSON text; see CommandDataConverter.FromJsonStringToCommandData.
        /// </summary>
        public static CommandData FromString(string json, string errorMessage)
        {
            return CommandDataConverter.FromJsonStringToCommandData(json, errorMessage);
        }

        #region Command

        public ServerCommand GetServerCommand()
        {
            return (ServerCommand)GetInt(CommandKey);
        }

        public bool ContainsServerCommand()
        {
            return ContainsKey(CommandKey);
        }

        public void SetCommand(ServerCommand command)
        {
            SetInt(CommandKey, (int)command);
        }

        /// <summary>
        /// The answer's "success"; false when it is missing.
        /// </summary>
        public bool GetSuccess()
        {
            return GetBool("success", false);
        }

        #endregion

        #region Keys

        public bool ContainsKey(string key)
        {
            return key != null && _values.ContainsKey(key);
        }

        public string[] GetKeys()
        {
            return _keys.ToArray();
        }

        public bool Remove(string key)
        {
            if (!_values.Remove(key))
                return false;
            _keys.Remove(key);
            return true;
        }

        /// <summary>
        /// A shallow copy: nested objects and arrays are the same instances as inside this data.
        /// </summary>
        public Dictionary<string, object> GetCopyOfDictonary()
        {
            var copy = new Dictionary<string, object>();
            foreach (var key in _keys)
                copy.Add(key, _values[key]);
            return copy;
        }

        #endregion

        #region Raw values

        public object GetRawValue(string key)
        {
            return Get(key);
        }

        public object GetRawValue(string key, object defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The value is kept as given: one of the value types above.
        /// </summary>
        public void SetObject(string key, object value)
        {
            if (!_values.ContainsKey(key))
                _keys.Add(key);
            _values[key] = value;
        }

        private object Get(string key)
        {
            object value;
            if (key == null || !_values.TryGetValue(key, out value))
                throw new KeyNotFoundException("CommandData has no key \"" + key + "\"");
            return value;
        }

        #endregion

        #region Getters

        public int GetInt(string key)
        {
            return ToInt(Get(key));
        }

        public int GetInt(string key, int defaultValue)
        {
            return ContainsKey(key) ? ToInt(_values[key]) : defaultValue;
        }

        public long GetLong(string key)
        {
            return ToLong(Get(key));
        }

        public long GetLong(string key, long defaultValue)
        {
            return ContainsKey(key) ? ToLong(_values[key]) : defaultValue;
        }

        public float GetFloat(string key)
        {
            return (float)ToDouble(Get(key));
        }

        public float GetFloat(string key, float defaultValue)
        {
            return ContainsKey(key) ? (float)ToDouble(_values[key]) : defaultValue;
        }

        public bool GetBool(string key)
        {
            return ToBool(Get(key));
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return ContainsKey(key) ? ToBool(_values[key]) : defaultValue;
        }

        /// <summary>
        /// A missing key gives an empty string, so an answer without "messageId" still goes
        /// through the tables keyed by it.
        /// </summary>
        public string GetString(string key)
        {
            return ContainsKey(key) ? ToStringValue(_values[key]) : string.Empty;
        }

        public string GetString(string key, string defaultValue)
        {
            return ContainsKey(key) ? ToStringValue(_values[key]) : defaultValue;
        }

        public string GetStringOrEmpty(string key)
        {
            return GetString(key, null) ?? string.Empty;
        }

        /// <summary>
        /// Null for a missing key.
        /// </summary>
        public string TryGetString(string key)
        {
            return ContainsKey(key) ? ToStringValue(_values[key]) : null;
        }

        public CommandData GetCommandData(string key)
        {
            return Get(key) as CommandData;
        }

        public CommandData GetCommandDataOrNull(string key)
        {
            return ContainsKey(key) ? _values[key] as CommandData : null;
        }

        public ArrayList GetArray(string key)
        {
            return Get(key) as ArrayList;
        }

        public ArrayList GetArray(string key, ArrayList defaultValue)
        {
            return ContainsKey(key) ? _values[key] as ArrayList : defaultValue;
        }

        /// <summary>
        /// A vector is a nested object with "x" and "y".
        /// </summary>
        public Vector2 GetVector2(string key)
        {
            return ToVector2(GetCommandData(key));
        }

        public Vector2 GetVector2(string key, Vector2 defaultValue)
        {
            return ContainsKey(key) ? ToVector2(GetCommandData(key)) : defaultValue;
        }

        #endregion

        #region Setters

        public void SetInt(string key, int value)
        {
            SetObject(key, value);
        }

        public void SetLong(string key, long value)
        {
            SetObject(key, value);
        }

        public void SetFloat(string key, float value)
        {
            SetObject(key, value);
        }

        public void SetBool(string key, bool value)
        {
            SetObject(key, value);
        }

        public void SetString(string key, string value)
        {
            SetObject(key, value);
        }

        public void SetCommandData(string key, CommandData value)
        {
            SetObject(key, value);
        }

        public void SetVector2(string key, Vector2 value)
        {
            var data = new CommandData();
            data.SetFloat("x", value.x);
            data.SetFloat("y", value.y);
            SetObject(key, data);
        }

        /// <summary>
        /// An ArrayList is kept as given; any other sequence is copied into a new ArrayList.
        /// </summary>
        public void SetArray(string key, IEnumerable value)
        {
            SetObject(key, ToArrayList(value));
        }

        #endregion

        #region Copy and text

        public string ToJson()
        {
            return CommandDataConverter.FromCommandDataToJsonString(this);
        }

        public override string ToString()
        {
            return ToJson();
        }

        #endregion

        #region Conversions

        private static Vector2 ToVector2(CommandData data)
        {
            return new Vector2(data.GetFloat("x"), data.GetFloat("y"));
        }

        private static ArrayList ToArrayList(IEnumerable value)
        {
            if (value == null)
                return null;
            var list = value as ArrayList;
            if (list != null)
                return list;
            list = new ArrayList();
            foreach (var item in value)
                list.Add(item);
            return list;
        }

        private static int ToInt(object value)
        {
            if (value is int)
                return (int)value;
            if (value is string)
                return int.Parse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return (int)ToLong(value);
        }

        private static long ToLong(object value)
        {
            if (value is long)
                return (long)value;
            if (value is int)
                return (int)value;
            if (value is double)
                return (long)(double)value;
            if (value is float)
                return (long)(float)value;
            if (value is bool)
                return (bool)value ? 1 : 0;
            if (value is string)
                return long.Parse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private static double ToDouble(object value)
        {
            if (value is double)
                return (double)value;
            if (value is string)
                return double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static bool ToBool(object value)
        {
            if (value is bool)
                return (bool)value;
            if (value is string)
                return bool.Parse((string)value);
            return ToLong(value) != 0;
        }

        private static string ToStringValue(object value)
        {
            if (value == null)
                return null;
            var s = value as string;
            if (s != null)
                return s;
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is CommandData || value is ArrayList)
                return CommandDataConverter.ValueToJsonString(value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
