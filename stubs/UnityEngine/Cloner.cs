// Stands in for the Unity engine's Instantiate: a plain stand-in, not the engine.
// Clones a GameObject with its children and components; a field that names an object inside the cloned
// tree is pointed at its clone, what the engine serializes by value (a [Serializable] object, a list, an
// array) is the copy's own, and other fields are copied shallowly.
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

        // Copies the fields of the component's own classes (the engine's base classes keep their state).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var b = from as Behaviour;
            if (b != null) ((Behaviour)to).enabled = b.enabled;
            CopyFields(from, to, map, true);
        }

        // The fields of a component, all of them, or of a [Serializable] object, those that the engine serializes.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                 && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(Flags))
                    if (all || Placeholders.IsSerialized(f))
                        f.SetValue(to, Remap(f.GetValue(from), map, Placeholders.IsSerialized(f)));
        }

        // An engine object inside the cloned tree is its clone, in a list or array too. In a field that the engine serializes
        // (public or [SerializeField]) a [Serializable] object, and a list or array, is the copy's own, as the engine serializes
        // them by value: a new one whose serialized fields are copied in turn (the project's classes hold none of their own
        // kind, so this ends).
        static object Remap(object value, Dictionary<Object, Object> map, bool serialized)
        {
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            var array = value as Array;
            if (array != null && Copied(array.GetType().GetElementType(), serialized))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, serialized), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                && Copied(value.GetType().GetGenericArguments()[0], serialized))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map, serialized));
                return copy;
            }
            if (serialized && value != null && ByValue(value.GetType()))
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map, false);
                return copy;
            }
            return value;
        }

        // A list or array that the copy holds as its own: of engine objects, or, in a field that the engine serializes, of
        // what it serializes by value (numbers, strings and other values too).
        static bool Copied(Type element, bool serialized)
        {
            return typeof(Object).IsAssignableFrom(element) || serialized && (element.IsValueType || element == typeof(string) || ByValue(element));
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
