// Stands in for the Unity engine's Component and Behaviour: a plain stand-in, not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go == null ? null : go.transform; }
        }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set { if (go == null) base.name = value; else go.name = value; }
        }

        public string tag
        {
            get { return go == null ? "Untagged" : go.tag; }
            set { if (go != null) go.tag = value; }
        }

        // Asked through a behaviour, it is the behaviour's code asking of its own object (GameObject.GetComponent(Type, bool)).
        public T GetComponent<T>()
        {
            return go == null ? default(T) : (T)(object)go.GetComponent(typeof(T), this is MonoBehaviour);
        }

        public Component GetComponent(Type type)
        {
            return go == null ? null : go.GetComponent(type, this is MonoBehaviour);
        }

        public Component GetComponent(string type)
        {
            return go == null ? null : go.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return go == null ? new T[0] : go.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return go == null ? new Component[0] : go.GetComponents(type);
        }

        public void GetComponents<T>(List<T> results)
        {
            if (go == null) results.Clear();
            else go.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return go == null ? default(T) : go.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return go == null ? default(T) : go.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return go == null ? null : go.GetComponentInChildren(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go == null ? new T[0] : go.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go == null ? new T[0] : go.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            if (go == null) results.Clear();
            else go.GetComponentsInChildren(includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return go == null ? new Component[0] : go.GetComponentsInChildren(type);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return go == null ? new Component[0] : go.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go == null ? default(T) : go.GetComponentInParent<T>();
        }

        public Component GetComponentInParent(Type type)
        {
            return go == null ? null : go.GetComponentInParent(type);
        }

        public T[] GetComponentsInParent<T>()
        {
            return go == null ? new T[0] : go.GetComponentsInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return go == null ? new T[0] : go.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            if (go != null) go.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            if (go != null) go.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            if (go != null) go.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (go != null) go.SendMessage(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            if (go != null) go.SendMessageUpwards(methodName);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            if (go != null) go.SendMessageUpwards(methodName, value);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            if (go != null) go.SendMessageUpwards(methodName, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            if (go != null) go.SendMessageUpwards(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            if (go != null) go.BroadcastMessage(methodName);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            if (go != null) go.BroadcastMessage(methodName, parameter);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            if (go != null) go.BroadcastMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (go != null) go.BroadcastMessage(methodName, parameter, options);
        }

        // The older engine's shortcuts to a sibling component.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        /// <summary>
        /// This getter, like the renderer one above and the ones below, returns the sibling that
        /// GetComponent finds. In Unity these properties are marked obsolete as errors, and their
        /// getters throw.
        /// </summary>
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                var b = this as MonoBehaviour;
                if (b != null) PlayerLoop.Refresh(b);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && go != null && go.activeInHierarchy; }
        }
    }
}
