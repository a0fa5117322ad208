// Stand-in for Unity's engine (headless): UnityEngine.Object with fake-null, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal readonly int m_InstanceID;
        internal bool m_Destroyed;
        string m_Name = "";

        public Object() { m_InstanceID = ++s_NextId; }

        public string name
        {
            get => GetNameCore();
            set => SetNameCore(value);
        }

        internal virtual string GetNameCore() => m_Name;
        internal virtual void SetNameCore(string value) => m_Name = value ?? "";

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.m_Destroyed;
            if (aNull) return b.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => IsAlive(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() => m_InstanceID;

        public override string ToString() => m_Destroyed ? "null" : $"{name} ({GetType().FullName})";

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (or after <paramref name="t"/> seconds of game time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// This stub does nothing here, whereas Unity keeps the root GameObject of the target alive
        /// when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) =>
            Cloner.Clone(original, null, CloneMode.KeepWorld, default, default);

        public static Object Instantiate(Object original, Transform parent) =>
            Instantiate(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Clone(original, parent, instantiateInWorldSpace ? CloneMode.KeepWorld : CloneMode.KeepLocal, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, CloneMode.Placed, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        // ---- Find ----

        /// <summary>Components of type T on active GameObjects (or ScriptableObjects of type T that are alive), in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) { result.Add(g); continue; }
                foreach (Component c in go.m_Components)
                    if (c is T t && IsAlive(c)) result.Add(t);
            }
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }
}
