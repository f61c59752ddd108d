// Stands in for what the Unity engine's scene files and asset loading give: a plain stand-in, not the engine.
// Blank gives a blank object of a type; Fill and AddFilled give a scene behaviour's unset serialized fields
// what a scene file would: blank objects for engine-object references, empty strings, lists and arrays.
// A blank prefab, and its copies, has whatever component the code asks of it (GetComponent adds a filled one).
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        // A blank asset of the type: a GameObject kept out of the scene for a prefab (with the component
        // when a component type is asked), a blank texture, text read from the file if one is given.
        public static Object Blank(Type type, string name, string file)
        {
            Object o;
            if (type == typeof(Object) || type == typeof(GameObject))
                o = new GameObject(name, false) { blankAsset = true };
            else if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(name, false) { blankAsset = true };
                o = type == typeof(Transform) ? go.transform : go.AddComponent(type);
            }
            else if (type == typeof(TextAsset))
                o = new TextAsset(file == null ? null : File.ReadAllBytes(file));
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                var t = new Texture2D(2, 2);
                if (file != null) t.LoadImage(File.ReadAllBytes(file));
                o = t;
            }
            else if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
                return null;
            else
                o = (Object)Activator.CreateInstance(type, true);
            if (o != null && !(o is Component)) o.name = name ?? "";
            return o;
        }

        // Adds a component whose serialized fields are filled (Fill) before its Awake, as a scene file does.
        public static T AddFilled<T>(GameObject go) where T : Component
        {
            return (T)AddFilled(go, typeof(T));
        }

        public static Component AddFilled(GameObject go, Type type)
        {
            var c = go.AddComponent(type, false);
            if (c == null) return null;
            Fill(c);
            var b = c as MonoBehaviour;
            if (b != null) PlayerLoop.Register(b);
            return c;
        }

        // A blank asset (or its copy) asked for a component it lacks gets a filled one, as if the missing
        // prefab had held it.
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return null;
            return AddFilled(go, type);
        }

        // Fills the unset serialized fields of every behaviour in the object and its children.
        public static void Fill(GameObject root)
        {
            foreach (var b in root.GetComponentsInChildren<MonoBehaviour>(true))
                Fill(b);
        }

        // The serialized fields (public or [SerializeField]) that are unset get what a scene file gives:
        // an engine-object field a new child object with a component of its type, or a blank asset;
        // a string field ""; a list or array field an empty one; a [Serializable] class field a new one.
        public static void Fill(Component c)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!ReferenceEquals(f.GetValue(c), null)) continue;
                    var value = Make(f.FieldType, f.Name, c.transform);
                    if (value != null) f.SetValue(c, value);
                }
        }

        static object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                return Activator.CreateInstance(type);
            if (!typeof(Object).IsAssignableFrom(type))
            {
                if (!type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false)) return null;
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor == null ? null : ctor.Invoke(null);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component)) return null;
                // A prefab's placeholder parts belong to the prefab: out of the scene, as it is.
                var go = new GameObject(name, parent.gameObject.inScene);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform) || type == typeof(Component)) return go.transform;
                return go.AddComponent(type);
            }
            return Blank(type, name, null);
        }
    }
}
