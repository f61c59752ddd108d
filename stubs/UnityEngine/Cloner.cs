// Stands in for the Unity engine's Instantiate: a plain stand-in, not the engine.
// Clones a GameObject with its children and components; fields are copied shallowly, and a field
// that names an object inside the cloned tree is pointed at its clone.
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
            for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                 && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(Flags))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            var array = value as Array;
            if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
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
