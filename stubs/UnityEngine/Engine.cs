// Stand-in for Unity's engine (headless): object registry, lifecycle messages, deferred Destroy, Invoke timers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's internal state: live objects and the lifecycle rules.</summary>
    internal static class Engine
    {
        internal static int s_FrameIndex;
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due, long seq)> s_DestroyQueue = new List<(Object, double, long)>();
        static long s_Seq;

        internal static void Register(GameObject go) => s_GameObjects.Add(go);

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed) yield return go;
        }

        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Host.s_Exceptions.Add(e);
            Debug.LogException(e);
            if (Host.RethrowExceptions) throw new Exception("Exception in game code", e);
        }

        // ---- Components ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type '{type}'");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) return ReplaceTransform(go);
                return go.m_Transform;
            }
            // Only the first type named by each RequireComponent is added here. Unity also adds
            // the second and third types that the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (c is Collider2D col) Physics2D.s_Colliders.Add(col);
            if (c is Camera cam) Camera.s_Cameras.Add(cam);
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            var rt = new RectTransform
            {
                m_GameObject = go,
                m_LocalPosition = old.m_LocalPosition,
                m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale,
                m_Parent = old.m_Parent,
            };
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        // ---- Activation ----

        static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Safe(c.SendAwake);
            }
            if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
            if (c.IsEnabledFlag && !c.m_EnabledSent) EnableComponent(c);
        }

        internal static void EnableComponent(Component c)
        {
            if (c.m_EnabledSent) return;
            c.m_EnabledSent = true;
            Safe(c.SendOnEnable);
        }

        internal static void DisableComponent(Component c)
        {
            if (!c.m_EnabledSent) return;
            c.m_EnabledSent = false;
            Safe(c.SendOnDisable);
        }

        /// <summary>The GameObject became active in the hierarchy: Awake/OnEnable its subtree, parents first.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(child.m_GameObject);
            }
        }

        /// <summary>The GameObject left the active hierarchy: OnDisable its subtree and stop its coroutines.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
                DisableComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (!s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
        }

        // ---- Messages ----

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { ReportException(e); }
        }

        // ---- Frame phases (called by Host) ----

        internal static void RunStarts()
        {
            // Starts may create objects that need Start too; Unity runs those before the first Update as well.
            for (int guard = 0; s_PendingStart.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.m_EnabledSent) continue; // started when enabled again
                    mb.m_Started = true;
                    MethodInfo m = Messages.Find(mb.GetType(), "Start");
                    if (m == null) continue;
                    try
                    {
                        object r = m.Invoke(mb, null);
                        if (r is System.Collections.IEnumerator e && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
                    }
                    catch (Exception ex) { ReportException(ex); }
                }
            }
        }

        /// <summary>
        /// FixedUpdate comes through here exactly once per frame, because Host.Frame calls it once.
        /// Unity instead calls FixedUpdate on its own fixed time step, which can be zero, one or
        /// several times in a frame.
        /// </summary>
        internal static void RunUpdates(string message)
        {
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledSent) continue;
                MethodInfo m = Messages.Find(mb.GetType(), message);
                if (m == null) continue;
                try { m.Invoke(mb, null); }
                catch (Exception ex) { ReportException(ex); }
            }
        }

        /// <summary>A message of the application (quit, focus, pause) to every live script, as Unity sends it.</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Messages.Call(mb, message, false, args);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (var e in s_DestroyQueue)
                if (ReferenceEquals(e.obj, obj) && t <= 0f) return;
            s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(0f, t), ++s_Seq));
        }

        internal static void RunDestroys()
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                int best = -1;
                for (int i = 0; i < s_DestroyQueue.Count; i++)
                {
                    var e = s_DestroyQueue[i];
                    if (e.due > Time.s_Time + 1e-5) continue;
                    if (best < 0 || e.due < s_DestroyQueue[best].due ||
                        (e.due == s_DestroyQueue[best].due && e.seq < s_DestroyQueue[best].seq)) best = i;
                }
                if (best < 0) return;
                Object obj = s_DestroyQueue[best].obj;
                s_DestroyQueue.RemoveAt(best);
                if (!obj.m_Destroyed) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Messages.Call(obj, "OnDisable", false);
                        Messages.Call(obj, "OnDestroy", false);
                    }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            DestroySubtree(go);
            Transform t = go.m_Transform;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = null;
        }

        static void DestroySubtree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroySubtree(child.m_GameObject);
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            DisableComponent(c);
            if (c is MonoBehaviour mb)
            {
                Coroutine.StopAll(mb);
                Invoker.Cancel(mb, null);
            }
            if (c.m_Awoken) Safe(c.SendOnDestroy);
            c.m_Destroyed = true;
            if (c is Collider2D col) Physics2D.s_Colliders.Remove(col);
            if (c is Camera cam) Camera.s_Cameras.Remove(cam);
        }

        /// <summary>Destroys everything and forgets all state (Host.Reset).</summary>
        internal static void ResetAll()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in s_GameObjects.ToArray()) go.m_Destroyed = true;
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            Physics2D.s_Colliders.Clear();
            Camera.s_Cameras.Clear();
            Coroutine.Clear();
            Invoker.Clear();
            s_FrameIndex = 0;
        }
    }

    /// <summary>Finds and calls methods by name (any visibility, declared on the type or a base type); cached per type.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A parameterless method named <paramref name="name"/> on the game's part of the type chain.</summary>
        internal static MethodInfo Find(Type type, string name) => Find(type, name, 0);

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out MethodInfo m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Flags))
                {
                    if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition)
                    {
                        m = mi;
                        break;
                    }
                }
                if (m != null) break;
            }
            s_Cache[key] = m;
            return m;
        }

        internal static void Send(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (Exception e) { Engine.ReportException(e); }
        }

        /// <summary>Calls a method by name; returns its result. Logs an error if <paramref name="mustExist"/> and none is found.</summary>
        internal static object Call(Object target, string name, bool mustExist, params object[] args)
        {
            int n = args?.Length ?? 0;
            MethodInfo m = Find(target.GetType(), name, n);
            if (m == null && n == 1) m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                if (mustExist) Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{name} couldn't be called.");
                return null;
            }
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (Exception e) { Engine.ReportException(e); return null; }
        }
    }

    /// <summary>MonoBehaviour.Invoke timers, fired in game time.</summary>
    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
            public long seq;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();
        static long s_Seq;

        internal static void Add(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Entries.Add(new Entry { target = target, method = method, due = Time.s_Time + Math.Max(0f, time), repeat = repeat, seq = ++s_Seq });
        }

        internal static void Cancel(MonoBehaviour target, string method) =>
            s_Entries.RemoveAll(e => (object)e.target == target && (method == null || e.method == method));

        internal static void Clear() => s_Entries.Clear();

        internal static void Run()
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                Entry best = null;
                foreach (Entry e in s_Entries)
                {
                    if (e.due > Time.s_Time + 1e-5) continue;
                    if (best == null || e.due < best.due || (e.due == best.due && e.seq < best.seq)) best = e;
                }
                if (best == null) return;
                if (best.repeat > 0f) { best.due += best.repeat; best.seq = ++s_Seq; }
                else s_Entries.Remove(best);
                if (best.target.m_Destroyed) { s_Entries.Remove(best); continue; }
                Messages.Call(best.target, best.method, true);
            }
        }
    }
}
