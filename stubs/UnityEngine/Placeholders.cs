// Stands in for what the Unity engine's scene files and asset loading give: a plain stand-in, not the engine.
// Blank gives a blank object of a type; Fill and AddFilled give a scene behaviour's unset serialized fields
// what a scene file would: blank objects for engine-object references, empty strings, lists and arrays,
// and the parts' fields in turn (a field of the type of another object being filled, or of the scene's, is
// that object; one of the type of its holder is a blank prefab of its own). What they make (a blank prefab
// and its copies, a scene's objects and their parts) has whatever component and child the code asks of it
// (GetComponent adds a filled one; GetChild and Find a blank child).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        // What the player's prefab files hold beyond blank parts: called with the path and the new blank
        // prefab of each load by path (Resources, asset bundles); set by the start program, cleared by Reset.
        public static Action<string, GameObject> PrefabContents;

        // What a part holds beyond blank parts, by its type: called with each part that a fill adds, once its
        // fields are filled and before its Awake; set by the start program, cleared by Reset.
        public static Action<Component> PartContents;

        internal static Object Loaded(Object o, string path)
        {
            var go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            if (go != null && PrefabContents != null) PrefabContents(path, go);
            return o;
        }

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
                o = type == typeof(Transform) ? go.transform : AddFilled(go, type);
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

        // An object of the scene made for a behaviour that the scene holds: as its parts, it has whatever
        // component and child the code asks of it.
        public static GameObject SceneObject(string name)
        {
            return new GameObject(name, true) { blankAsset = true };
        }

        // Adds a component whose serialized fields are filled (Fill) before its Awake, as a scene file does.
        public static T AddFilled<T>(GameObject go) where T : Component
        {
            return (T)AddFilled(go, typeof(T));
        }

        public static Component AddFilled(GameObject go, Type type)
        {
            return AddFilled(go, type, new List<object>());
        }

        // As AddFilled, for a behaviour of a scene whose other objects are made: a field of the type of one
        // of them is that object, as a scene file refers to the objects in it.
        public static Component AddFilled(GameObject go, Type type, IEnumerable<Component> sceneObjects)
        {
            return AddFilled(go, type, new List<object>(sceneObjects));
        }

        static Component AddFilled(GameObject go, Type type, List<object> owners)
        {
            var c = go.AddComponent(type, false);
            if (c == null) return null;
            Fill(c, c.transform, owners);
            if (PartContents != null) PartContents(c);
            var b = c as MonoBehaviour;
            if (b != null) PlayerLoop.Register(b);
            return c;
        }

        // As AddFilled, for a behaviour whose fields name prefabs (a scene's container of prefabs): each is a
        // blank prefab, out of the scene.
        public static Component AddFilledWithPrefabs(GameObject go, Type type)
        {
            var c = go.AddComponent(type, false);
            if (c == null) return null;
            foreach (var f in SerializedFields(type))
                if (ReferenceEquals(f.GetValue(c), null) && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)))
                    f.SetValue(c, Blank(f.FieldType, f.Name, null));
            Fill(c);
            var b = c as MonoBehaviour;
            if (b != null) PlayerLoop.Register(b);
            return c;
        }

        // A list field of the behaviour that the code reads as a table of prefabs by kind: entries that pair
        // a kind (an enum) with a prefab. It gets an entry of each kind, its prefab a blank one named after it.
        public static void PrefabsOfEachKind(Component c, string field)
        {
            var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
            var entry = f.FieldType.GetGenericArguments()[0];
            var fields = SerializedFields(entry);
            var kind = fields.Find(e => e.FieldType.IsEnum);
            foreach (var value in Enum.GetValues(kind.FieldType))
            {
                var e = Activator.CreateInstance(entry);
                kind.SetValue(e, value);
                foreach (var prefab in fields)
                    if (typeof(Object).IsAssignableFrom(prefab.FieldType)) prefab.SetValue(e, Blank(prefab.FieldType, value.ToString(), null));
                list.Add(e);
            }
            f.SetValue(c, list);
        }

        // A blank object asked for a component it lacks gets a filled one, as if the missing prefab or scene
        // had held it; but not a behaviour that an object above it holds. The engine looks at the object alone:
        // code looking at it (through it or its transform, as a walk up the parents does) gets none, and finds
        // that one above. A behaviour asking of its own object gets the one that the blank objects above it have:
        // a part may be, in the prefab, its holder's own object (they hold each once, so a behaviour whose part
        // asks for it ends there).
        internal static Component AddBlankComponent(GameObject go, Type type, bool byBehaviour)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
                for (var t = go.transform.parent; !ReferenceEquals(t, null) && (t.gameObject.blankAsset || !byBehaviour); t = t.parent)
                    foreach (var c in t.gameObject.components)
                        if (!c.isDestroyed && type.IsInstanceOfType(c)) return byBehaviour ? c : null;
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
        // The new parts and objects, and the [Serializable] objects already set, are filled in turn. A field of
        // the type of an object being filled (or of the scene's objects) is that object: each object is made
        // once, so a cycle of references ends. But a part is never its own holder: a field of the type of an
        // object above it (a prefab that the code copies, a part that it shows or hides) gets a blank prefab of
        // its own, out of the scene, filled in turn; as a prefab refers to nothing outside itself, its fields of the types of
        // objects outside it stay unset.
        public static void Fill(Component c)
        {
            Fill(c, c.transform, new List<object>());
        }

        // The fields of a behaviour or of a [Serializable] object in it; parts go under the behaviour's object.
        static void Fill(object target, Transform parent, List<object> owners)
        {
            owners.Add(target);
            foreach (var f in SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                if (ReferenceEquals(value, null))
                {
                    value = Make(f.FieldType, f.Name, parent, owners);
                    if (value != null) f.SetValue(target, value);
                }
                else if (IsSerializableClass(value.GetType()) && !owners.Contains(value))
                    Fill(value, parent, owners);
            }
            owners.RemoveAt(owners.Count - 1);
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        // The fields that a scene file holds: public or [SerializeField], of the class and its own bases.
        static List<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<FieldInfo>();
            for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(flags))
                    if (IsSerialized(f))
                        list.Add(f);
            return list;
        }

        // A field that the engine serializes: public or [SerializeField], neither readonly nor [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static object Make(Type type, string name, Transform parent, List<object> owners)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            var owner = owners.Find(o => o.GetType() == type);
            var holder = false;
            for (var t = parent; owner is Component && !holder && !ReferenceEquals(t, null); t = t.parent)
                holder = ReferenceEquals(t, ((Component)owner).transform);
            if (owner != null && !holder)
                return owner is Component && (parent.gameObject.inScene || ReferenceEquals(((Component)owner).transform.root, parent.root)) ? owner : null;
            if (!typeof(Object).IsAssignableFrom(type))
            {
                if (!IsSerializableClass(type) || type.IsAbstract) return null;
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor == null) return null;
                var o = ctor.Invoke(null);
                Fill(o, parent, owners);
                return o;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component)) return null;
                // A part is blank, as all that is made here; a prefab's parts belong to it: out of the scene, as it is.
                // A field of the type of its holder gets a prefab of its own: out of the scene, under nothing.
                var go = new GameObject(name, parent.gameObject.inScene && !holder) { blankAsset = true };
                if (!holder) go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform) || type == typeof(Component)) return go.transform;
                return AddFilled(go, type, owners);
            }
            return Blank(type, name, null);
        }
    }
}
