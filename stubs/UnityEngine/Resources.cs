// Stands in for the Unity engine's Resources and AssetBundle: a plain stand-in, not the engine.
// A load gives a blank placeholder of the asked type (a GameObject for a prefab), the same one for the
// same path; a text file under Resources in Application.dataPath, or beside the program (a build's own
// resources), is read into its TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Forget()
        {
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, GuessType(path));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            o = Placeholders.Loaded(Placeholders.Blank(systemTypeInstance, Path.GetFileName(path), FindFile(path)), path);
            if (o != null) loaded[key] = o;
            return o;
        }

        public static Object[] LoadAll(string path)
        {
            return new Object[0];
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return new Object[0];
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.finished = true;
            return op;
        }

        static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            return FindFile(Application.dataPath, path) ?? FindFile(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        static string FindFile(string root, string path)
        {
            var dir = Path.Combine(Path.Combine(root, "Resources"), Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return f;
            return null;
        }

        // An untyped load is a prefab unless its folder says it holds textures.
        static Type GuessType(string path)
        {
            var file = FindFile(path);
            var ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".txt" || ext == ".json" || ext == ".xml" || ext == ".bytes") return typeof(TextAsset);
            if (ext == ".png" || ext == ".jpg" || path.StartsWith("Textures/", StringComparison.OrdinalIgnoreCase)) return typeof(Texture2D);
            return typeof(GameObject);
        }
    }

    // Bundles hold blank placeholders: what a load asks for is made on first ask and kept.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal AssetBundle() { }

        public Object Load(string name)
        {
            return Load(name, typeof(GameObject));
        }

        public Object Load(string name, Type type)
        {
            var key = type.FullName + ":" + name;
            Object o;
            if (!assets.TryGetValue(key, out o))
            {
                o = Placeholders.Loaded(Placeholders.Blank(type, name, null), name);
                assets[key] = o;
            }
            return o;
        }

        public Object[] LoadAll()
        {
            return new List<Object>(assets.Values).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }
}
