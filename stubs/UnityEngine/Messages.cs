// Stands in for the Unity engine's message sending: a plain stand-in, not the engine.
// Finds a behaviour's method by name (private or public, in the class or a base class) and calls it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The methods of that name, the most derived class first.
        static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                if (list.Count > 0) break;
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        public static bool Has(MonoBehaviour b, string name)
        {
            return Find(b.GetType(), name).Length > 0;
        }

        // With a value: the one-parameter method that takes it, else the one with none. Without: the one with none first.
        static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
        {
            MethodInfo none = null, one = null;
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = m;
                else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) one = m;
            }
            if (hasValue && value != null) return one ?? none;
            return none ?? one;
        }

        // Calls the method; an exception in it is logged, as the engine does. Returns what it returns.
        public static object Call(MonoBehaviour b, string name, object value, bool hasValue)
        {
            bool found;
            return Call(b, name, value, hasValue, out found);
        }

        public static object Call(MonoBehaviour b, string name, object value, bool hasValue, out bool found)
        {
            var m = Pick(Find(b.GetType(), name), value, hasValue);
            found = m != null;
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasValue ? value : DefaultOf(ps[0].ParameterType) };
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, b);
                return null;
            }
        }

        static object DefaultOf(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        // Sends a message to each behaviour of an active object; true when one had the method.
        public static bool SendToObject(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.isDestroyed) continue;
                bool found;
                var result = Call(b, name, value, true, out found);
                any |= found;
                var routine = result as System.Collections.IEnumerator;
                if (routine != null) PlayerLoop.StartCoroutine(b, routine, name);
            }
            return any;
        }
    }
}
