// Stands in for the Unity engine's Object: a plain stand-in, not the engine.
// A destroyed object compares equal to null, as the game's code expects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        string objectName = "";
        internal bool isDestroyed;
        internal bool destroyPending;
        internal bool dontDestroyOnLoad;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public override bool Equals(object other)
        {
            if (other == null) return isDestroyed;
            var o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Makes a copy of an asset; components and game objects are cloned with their hierarchy.
        protected virtual Object CloneObject()
        {
            var copy = (Object)MemberwiseClone();
            copy.Renew();
            return copy;
        }

        internal void Renew()
        {
            instanceId = nextId++;
            isDestroyed = false;
            destroyPending = false;
            dontDestroyOnLoad = false;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null, null, false);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, position, rotation, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, null, null, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, null, null, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null, null, false);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj)) return;
            if (t > 0f) PlayerLoop.DestroyLater(obj, Time.time + t);
            else PlayerLoop.DestroyAtFrameEnd(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            PlayerLoop.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub and the object is always destroyed,
        /// whereas Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsDead(target)) return;
            var go = target as GameObject;
            var c = target as Component;
            if (c != null) go = c.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
            else target.dontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in PlayerLoop.FindObjects(type, false))
                return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(PlayerLoop.FindObjects(type, false)).ToArray();
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return FindObjectsOfType(type);
        }

        internal Object CloneAsset()
        {
            return CloneObject();
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
