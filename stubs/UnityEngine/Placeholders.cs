// Stands in for what the Unity engine's scene files and asset loading give: a plain stand-in, not the engine.
// Blank gives a blank object of a type; Fill gives a scene behaviour's unset serialized references
// (public or [SerializeField] fields of an engine-object type) blank objects, as a scene file would fill them.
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
                o = new GameObject(name, false);
            else if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(name, false);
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

        // Fills the unset serialized references of every behaviour in the object and its children.
        public static void Fill(GameObject root)
        {
            foreach (var b in root.GetComponentsInChildren<MonoBehaviour>(true))
                Fill(b);
        }

        // For each unset field of a component or game object type: a new child object (with a component
        // of the field's type); for an asset type: a blank asset. Lists and arrays stay as they are.
        public static void Fill(Component c)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(flags))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.IsDefined(typeof(HideInInspector), true) && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!ReferenceEquals(f.GetValue(c), null)) continue;
                    var value = Make(f.FieldType, f.Name, c.transform);
                    if (value != null) f.SetValue(c, value);
                }
        }

        static Object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component)) return null;
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform) || type == typeof(Component)) return go.transform;
                return go.AddComponent(type);
            }
            return Blank(type, name, null);
        }
    }
}
