// Stands in for the Unity engine's player loop: a plain stand-in, not the engine.
// A start program or a test makes frames with RunFrame/Run; each frame: a pending scene load, Start,
// FixedUpdate, Update, Invoke calls, coroutines, LateUpdate, end-of-frame coroutines, destroyed objects
// removed, then Time moves on. The engine knows no scenes: SceneLoader builds a scene's root objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Stopwatch frameClock = new Stopwatch();
        internal static string sceneName = "";
        internal static PendingScene pendingScene;
        internal static bool quitRequested;
        static bool quitDone;

        // Game seconds per frame; with RealTime the frame takes the real time that went by instead.
        public static float FrameTime = 1f / 30f;
        public static bool RealTime;

        // Called with a scene's name when Application.LoadLevel loads it: builds that scene's root objects.
        public static Action<string> SceneLoader;

        // The scenes in build order, for LoadLevel(int) and loadedLevel; empty means any name loads.
        public static readonly List<string> SceneNames = new List<string>();

        // True once Application.Quit has ended the loop.
        public static bool HasQuit
        {
            get { return quitDone; }
        }

        internal sealed class PendingScene
        {
            public string name;
            public bool additive;
            public AsyncOperation operation;
        }

        sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public bool cancelled;
        }

        public static void RunFrame()
        {
            if (quitDone) return;
            if (!frameClock.IsRunning) frameClock.Start();
            if (pendingScene != null) LoadPendingScene();
            StartPending();
            // FixedUpdate goes out exactly once per frame here, whatever the frame's step, whereas
            // Unity runs it zero or more times per frame at its fixed timestep.
            Send("FixedUpdate");
            Send("Update");
            RunInvokes();
            AdvanceCoroutines(false);
            Send("LateUpdate");
            AdvanceCoroutines(true);
            ProcessDestroys();
            objects.RemoveAll(o => o.isDestroyed);
            behaviours.RemoveAll(b => b.isDestroyed);
            // Without RealTime, every frame advances the game clock by the same FrameTime,
            // whatever real time went by, whereas Unity measures each frame's real duration.
            float step = FrameTime;
            if (RealTime)
            {
                step = Math.Min((float)frameClock.Elapsed.TotalSeconds, 0.3333f);
                frameClock.Reset();
                frameClock.Start();
            }
            Time.Advance(step);
            if (quitRequested) DoQuit();
        }

        // Runs frames until that many have run or Application.Quit was called; returns how many ran.
        public static int Run(int frames)
        {
            int n = 0;
            while (n < frames && !quitDone)
            {
                RunFrame();
                n++;
            }
            return n;
        }

        // Runs frames until Application.Quit or until the real seconds have gone by; paces frames to
        // FrameTime when RealTime is set.
        public static void RunUntilQuit(float realSecondsLimit)
        {
            var clock = Stopwatch.StartNew();
            while (!quitDone && clock.Elapsed.TotalSeconds < realSecondsLimit)
            {
                var start = clock.Elapsed.TotalSeconds;
                RunFrame();
                if (RealTime)
                {
                    var rest = FrameTime - (clock.Elapsed.TotalSeconds - start);
                    if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
                }
            }
        }

        // For tests: forgets every object, coroutine, scene, setting and the time, without sending messages.
        public static void Reset()
        {
            FrameTime = 1f / 30f;
            RealTime = false;
            SceneLoader = null;
            Placeholders.PrefabContents = null;
            Placeholders.PartContents = null;
            SceneNames.Clear();
            foreach (var go in objects) go.isDestroyed = true;
            foreach (var b in behaviours) b.isDestroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            sceneName = "";
            pendingScene = null;
            quitRequested = false;
            quitDone = false;
            Time.Reset();
            Resources.Forget();
            PlayerPrefs.Forget();
        }

        // ---- objects and behaviours

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Register(MonoBehaviour b)
        {
            if (b.go == null || !b.go.inScene || b.registered) return;
            b.registered = true;
            behaviours.Add(b);
            Refresh(b);
        }

        static bool IsLive(MonoBehaviour b)
        {
            return !b.isDestroyed && b.go != null && b.go.IsLive;
        }

        // Sends Awake, OnEnable or OnDisable as the behaviour's object and enabled state now ask.
        internal static void Refresh(MonoBehaviour b)
        {
            if (!b.registered || b.isDestroyed || b.go == null || !b.go.inScene) return;
            if (IsLive(b) && !b.awoken)
            {
                b.awoken = true;
                Messages.Call(b, "Awake", null, false);
            }
            bool shouldRun = IsLive(b) && b.enabled;
            if (shouldRun && !b.running)
            {
                b.running = true;
                Messages.Call(b, "OnEnable", null, false);
            }
            else if (!shouldRun && b.running)
            {
                b.running = false;
                Messages.Call(b, "OnDisable", null, false);
            }
            if (!b.isDestroyed && !b.go.activeInHierarchy) StopCoroutines(b, null, null, null);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (!go.inScene) return;
            foreach (var t in new List<Transform>(go.transform.SelfAndDescendants()))
                foreach (var c in t.gameObject.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null) Refresh(b);
                }
        }

        static void StartPending()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.running || b.started || b.isDestroyed) continue;
                b.started = true;
                var routine = Messages.Call(b, "Start", null, false) as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, "Start");
            }
        }

        static void Send(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.running && b.started && !b.isDestroyed && Messages.Has(b, message))
                    Messages.Call(b, message, null, false);
        }

        // Sends a message to every live behaviour (OnLevelWasLoaded, OnApplicationQuit, ...).
        internal static void SendToAll(string message, object value, bool hasValue)
        {
            foreach (var b in behaviours.ToArray())
                if (IsLive(b) && Messages.Has(b, message))
                    Messages.Call(b, message, value, hasValue);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in objects.ToArray())
                if (!go.isDestroyed && go.activeInHierarchy) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.isDestroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // By name, or by a path "root/child/..." from a root object.
        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in LiveObjects())
                    if (go.name == name) return go;
                return null;
            }
            var path = name.TrimStart('/');
            int cut = path.IndexOf('/');
            string rootName = cut < 0 ? path : path.Substring(0, cut);
            string rest = cut < 0 ? "" : path.Substring(cut + 1);
            foreach (var go in LiveObjects())
            {
                if (!ReferenceEquals(go.transform.parent, null) || go.name != rootName) continue;
                var t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && (t.Name == name || t.FullName == name)) return t;
            }
            return null;
        }

        // ---- destroying

        internal static void DestroyAtFrameEnd(Object obj)
        {
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyLater(Object obj, float time)
        {
            timedDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
                if (timedDestroys[i].Value <= Time.time)
                {
                    DestroyAtFrameEnd(timedDestroys[i].Key);
                    timedDestroys.RemoveAt(i);
                }
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var all = new List<Transform>(go.transform.SelfAndDescendants());
                foreach (var t in all)
                    foreach (var c in t.gameObject.components.ToArray())
                    {
                        var b = c as MonoBehaviour;
                        if (b != null && b.running)
                        {
                            b.running = false;
                            Messages.Call(b, "OnDisable", null, false);
                        }
                    }
                foreach (var t in all)
                    foreach (var c in t.gameObject.components.ToArray())
                    {
                        var b = c as MonoBehaviour;
                        if (b != null && b.awoken && !b.isDestroyed) Messages.Call(b, "OnDestroy", null, false);
                    }
                var parent = go.transform.parent;
                if (!ReferenceEquals(parent, null)) parent.children.Remove(go.transform);
                foreach (var t in all)
                {
                    t.gameObject.isDestroyed = true;
                    foreach (var c in t.gameObject.components)
                    {
                        c.isDestroyed = true;
                        var b = c as MonoBehaviour;
                        if (b != null) Forget(b);
                    }
                }
                return;
            }
            var comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. Destroy the GameObject instead.");
                return;
            }
            if (comp != null)
            {
                var b = comp as MonoBehaviour;
                if (b != null && b.running)
                {
                    b.running = false;
                    Messages.Call(b, "OnDisable", null, false);
                }
                if (b != null && b.awoken) Messages.Call(b, "OnDestroy", null, false);
                comp.isDestroyed = true;
                if (comp.go != null) comp.go.components.Remove(comp);
                if (b != null) Forget(b);
                return;
            }
            obj.isDestroyed = true;
        }

        static void Forget(MonoBehaviour b)
        {
            StopCoroutines(b, null, null, null);
            CancelInvoke(b);
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy || owner.isDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine up to its next yield and notes what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var yielded = top.Current;
                var nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = yielded;
                co.resumeFrame = Time.frameCount + 1;
                var wait = yielded as WaitForSeconds;
                co.resumeTime = wait == null ? 0f : Time.time + wait.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.waitingFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            var other = y as Coroutine;
            if (other != null) return other.done;
            var op = y as AsyncOperation;
            if (op != null) return op.isDone;
            var www = y as WWW;
            if (www != null) return www.isDone;
            if (Time.frameCount < co.resumeFrame) return false;
            return !(y is WaitForSeconds) || Time.time >= co.resumeTime;
        }

        static void AdvanceCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.isDestroyed)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine which, string methodName)
        {
            bool all = routine == null && which == null && methodName == null;
            foreach (var co in coroutines)
            {
                if (!ReferenceEquals(co.owner, owner)) continue;
                if (all || (routine != null && ReferenceEquals(co.routine, routine)) || ReferenceEquals(co, which)
                    || (methodName != null && co.methodName == methodName))
                    co.done = true;
            }
        }

        // ---- Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        static void CancelInvoke(MonoBehaviour target)
        {
            foreach (var i in invokes)
                if (ReferenceEquals(i.target, target)) i.cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled) continue;
                if (i.target.isDestroyed)
                {
                    i.cancelled = true;
                    continue;
                }
                if (Time.time < i.time) continue;
                i.cancelled = true;
                Messages.Call(i.target, i.method, null, false);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        // ---- scenes

        internal static AsyncOperation RequestScene(string name, bool additive)
        {
            var op = new AsyncOperation();
            if (name == null)
            {
                Debug.LogError("Scene couldn't be loaded: it is not in the list of scenes.");
                return op;
            }
            pendingScene = new PendingScene { name = name, additive = additive, operation = op };
            return op;
        }

        internal static int SceneIndex(string name)
        {
            int i = SceneNames.IndexOf(name);
            return i < 0 ? 0 : i;
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < SceneNames.Count ? SceneNames[index] : null;
        }

        internal static bool SceneKnown(string name)
        {
            return SceneNames.Count == 0 || SceneNames.Contains(name);
        }

        static void LoadPendingScene()
        {
            var p = pendingScene;
            pendingScene = null;
            if (!p.additive)
            {
                foreach (var go in objects.ToArray())
                    if (!go.isDestroyed && ReferenceEquals(go.transform.parent, null) && !go.dontDestroyOnLoad)
                        DestroyNow(go);
                sceneName = p.name;
                Time.levelLoadTime = Time.time;
            }
            var loader = SceneLoader;
            if (loader != null)
            {
                try
                {
                    loader(p.name);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            p.operation.finished = true;
            SendToAll("OnLevelWasLoaded", SceneIndex(p.name), true);
        }

        // ---- quitting

        static void DoQuit()
        {
            SendToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            foreach (var go in objects.ToArray())
                if (!go.isDestroyed && ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            quitDone = true;
        }
    }
}
