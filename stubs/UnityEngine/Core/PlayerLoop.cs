// Stand-in for the Unity engine (not Unity's code): object registries, lifecycle messages, destruction and
// the player loop frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class EngineCore
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, double due)> timedDestroy = new List<(Object, double)>();
        internal static int deferDepth;
        internal static bool inFrame;
        internal static int busy; // inside EngineHost.Build: scene loads wait until it returns
        static readonly Stopwatch frameClock = Stopwatch.StartNew();

        // ---- construction ----

        internal static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static Component Construct(Type type, GameObject owner)
        {
            GameObject prev = Component.s_Constructing;
            Component.s_Constructing = owner;
            Component c;
            try { c = (Component)New(type); }
            finally { Component.s_Constructing = prev; }
            c.m_GameObject = owner;
            owner.m_Components.Add(c);
            components.Add(c);
            return c;
        }

        // ---- messages, found by reflection (any visibility, base classes included) and cached ----

        internal sealed class Messages { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> sendCache = new Dictionary<(Type, string, Type), MethodInfo>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Messages For(Type t)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue(t, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"),
                    Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"),
                    OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                };
                messageCache[t] = m;
                return m;
            }
        }

        static MethodInfo Find(Type t, string name)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        // A method taking the argument (or nothing), for GameObject.SendMessageInternal.
        internal static MethodInfo FindMessage(Type t, string name, Type argType)
        {
            lock (sendCache)
            {
                if (sendCache.TryGetValue((t, name, argType), out MethodInfo found)) return found;
                for (Type c = t; c != null && c != typeof(Object) && found == null; c = c.BaseType)
                {
                    MethodInfo none = null;
                    foreach (MethodInfo m in c.GetMethods(Declared))
                    {
                        if (m.Name != name) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType))) { found = m; break; }
                        if (ps.Length == 0) none = m;
                    }
                    found ??= none;
                }
                sendCache[(t, name, argType)] = found;
                return found;
            }
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // ---- activation: Awake once when first active, OnEnable/OnDisable following enabled && activeInHierarchy ----

        internal static void Sync(GameObject go)
        {
            if (deferDepth > 0 || go is null || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) SyncComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Sync(child.m_GameObject);
        }

        internal static void SyncComponent(Component c)
        {
            if (deferDepth > 0 || c.m_Destroyed || c.m_GameObject is null) return;
            GameObject go = c.m_GameObject;
            if (go.IsAsset) return;
            if (!c.m_Awoken && go.activeInHierarchy) { c.m_Awoken = true; Invoke(c, For(c.GetType()).Awake); }
            if (c.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            bool want = active && (c is not Behaviour b || b.m_Enabled);
            if (want && !c.m_EnabledCalled) { c.m_EnabledCalled = true; Invoke(c, For(c.GetType()).OnEnable); }
            else if (!want && c.m_EnabledCalled) { c.m_EnabledCalled = false; Invoke(c, For(c.GetType()).OnDisable); }
            if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void SyncAll()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.m_Transform.m_Parent is null) Sync(go);
        }

        // ---- destruction ----

        internal static void MarkForDestroy(Object o) { lock (pendingDestroy) if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }
        internal static void DestroyLater(Object o, double due) { lock (timedDestroy) timedDestroy.Add((o, due)); }

        internal static void ProcessDestroys()
        {
            lock (timedDestroy)
                for (int i = 0; i < timedDestroy.Count; i++)
                    if (Time.s_Time >= timedDestroy[i].due - 1e-6) { MarkForDestroy(timedDestroy[i].obj); timedDestroy.RemoveAt(i--); }
            for (int round = 0; round < 100; round++)
            {
                Object[] batch;
                lock (pendingDestroy) { batch = pendingDestroy.ToArray(); pendingDestroy.Clear(); }
                if (batch.Length == 0) return;
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Invoke(c, For(c.GetType()).OnDisable); }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c.m_Awoken) Invoke(c, For(c.GetType()).OnDestroy);
                    c.m_GameObject?.m_Components.Remove(c);
                    components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Invoke(so, For(so.GetType()).OnDisable);
                    Invoke(so, For(so.GetType()).OnDestroy);
                    so.m_Destroyed = true;
                    break;
                default: o.m_Destroyed = true; break;
            }
        }

        // OnDisable on the whole hierarchy, then OnDestroy, then everything turns null.
        static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            void Collect(GameObject g) { all.Add(g); foreach (Transform t in g.m_Transform.m_Children) Collect(t.m_GameObject); }
            Collect(root);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Invoke(c, For(c.GetType()).OnDisable); }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Invoke(c, For(c.GetType()).OnDestroy);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
            components.RemoveAll(c => c.m_Destroyed);
            gameObjects.RemoveAll(g => g.m_Destroyed);
        }

        // ---- queries ----

        internal static IEnumerable<T> FindLive<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in gameObjects.ToArray())
                    if (!go.m_Destroyed && go.activeInHierarchy) yield return go as T;
                yield break;
            }
            foreach (Component c in components.ToArray())
                if (c is T t && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) yield return t;
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
            if (Networking.UnityWebRequest.PendingRequests > 0)
            {
                double wait = dt - frameClock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            frameClock.Restart();
            inFrame = true;
            try
            {
                Time.Advance(dt);
                Input.NewFrame();
                SyncAll();
                foreach (Component c in components.ToArray())
                {
                    if (c.m_Destroyed || !c.m_EnabledCalled || c.m_Started) continue;
                    c.m_Started = true;
                    // A Start that returns IEnumerator is invoked but its result is dropped, so
                    // its iterator body never runs. Unity runs such a Start as a coroutine.
                    Invoke(c, For(c.GetType()).Start);
                }
                // Physics advances once per frame with the frame's deltaTime, and no FixedUpdate
                // message is sent. Unity instead runs physics and FixedUpdate on a fixed timestep,
                // zero or more times per frame.
                try { Physics.Simulate(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
                foreach (Component c in components.ToArray())
                    if (!c.m_Destroyed && c.m_Started && c.m_EnabledCalled) Invoke(c, For(c.GetType()).Update);
                RunCoroutines();
                foreach (Component c in components.ToArray())
                    if (!c.m_Destroyed && c.m_Started && c.m_EnabledCalled) Invoke(c, For(c.GetType()).LateUpdate);
                SceneManager.EndOfFrame();
                ProcessDestroys();
            }
            finally { inFrame = false; }
        }

        internal static void Reset()
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Reset called from inside a frame.");
            deferDepth = busy = 0;
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent is null) DestroyNow(go);
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            lock (pendingDestroy) pendingDestroy.Clear();
            lock (timedDestroy) timedDestroy.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            frameClock.Restart();
        }
    }
}
