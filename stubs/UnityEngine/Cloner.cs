// Stands in for the Unity engine's Instantiate: a plain stand-in, not the engine.
// Clones a GameObject with its children and components; a copy gets the fields that the engine serializes, a
// field that names an object inside the cloned tree pointed at its clone, what the engine serializes by value
// (a [Serializable] object, a list, an array) the copy's own; other fields keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (ReferenceEquals(original, null) || original.isDestroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (comp != null) go = comp.gameObject;
            if (go == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(go, map);
            copy.name = go.name + "(Clone)";
            foreach (var pair in map)
            {
                var c = pair.Key as Component;
                if (c != null && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            var t = copy.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            Wake(copy);
            return comp != null ? map[comp] : copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.blankAsset = source.blankAsset;
            if (!source.activeSelf) copy.SetActive(false);
            var st = source.transform;
            var ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in st.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(ct, false);
            }
            return copy;
        }

        // Copies the fields that the engine serializes (public or [SerializeField], of a kind that it serializes) of a component's own
        // classes (the engine's base classes keep their state) or of a [Serializable] object; the others keep what the new one's
        // field initialisers gave them, as the engine's copy is made from what it serializes.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            var b = from as Behaviour;
            if (b != null) ((Behaviour)to).enabled = b.enabled;
            for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                 && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(Flags))
                    if (Placeholders.IsSerialized(f) && Serialized(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        // An engine object inside the cloned tree is its clone, in a list or array too. A [Serializable] object, and a list or array,
        // is the copy's own, as the engine serializes them by value: a new one whose serialized fields are copied in turn (the
        // project's classes hold none of their own kind, so this ends).
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value != null && ByValue(value.GetType()))
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        // A kind that the engine serializes: a number, an enum, a string, an engine object or value (a vector, a colour), a class that
        // it serializes by value, or a list or array of one of these (a dictionary, a delegate, an interface or object it does not).
        static bool Serialized(Type type)
        {
            if (type.IsArray) return Serialized(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.IsValueType && type.Assembly == typeof(Object).Assembly || ByValue(type);
        }

        // A class that the engine serializes by value: the project's own [Serializable] one, neither an engine object, a
        // delegate nor generic (a list is copied above; the system's classes, object and string among them, are not).
        static bool ByValue(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.Assembly != typeof(object).Assembly
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false);
        }

        static void Wake(GameObject copy)
        {
            foreach (var t in new List<Transform>(copy.transform.SelfAndDescendants()))
                foreach (var c in t.gameObject.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null) PlayerLoop.Register(b);
                }
        }
    }
}
