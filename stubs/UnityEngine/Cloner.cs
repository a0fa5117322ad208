// Stand-in for Unity's engine (headless): Instantiate's copy of a GameObject tree and its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal enum CloneMode { KeepWorld, KeepLocal, Placed }

    /// <summary>
    /// Copies objects the way Unity's serializer does. Game fields that Unity would serialize (public or
    /// [SerializeField], not [NonSerialized], of a serializable type) are copied; others keep their constructor value.
    /// Fields declared by the engine stand-ins (this assembly) are all copied except [NonSerialized] ones and
    /// delegates. References to objects inside the copied tree are pointed at their copies; lists, arrays and
    /// [Serializable] classes are copied deeply; other Object references are shared.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, CloneMode mode, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original is GameObject g ? g : (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                Object copy = CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = BuildTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            root.m_ActiveSelf = false; // no messages until the clone is complete and placed

            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, pair.Value, map);
            foreach (var pair in map)
                if (pair.Value is Component cc && !(cc is Transform)) Engine.Safe(cc.AfterClone);

            Transform src = srcGo.m_Transform, dst = root.m_Transform;
            switch (mode)
            {
                case CloneMode.KeepLocal:
                    dst.SetParent(parent, false);
                    break;
                case CloneMode.KeepWorld:
                    dst.m_LocalPosition = src.position;
                    dst.m_LocalRotation = src.rotation;
                    dst.m_LocalScale = src.lossyScale;
                    dst.SetParent(parent, true);
                    break;
                case CloneMode.Placed:
                    dst.SetParent(parent, false);
                    dst.position = position;
                    dst.rotation = rotation;
                    break;
            }

            root.m_ActiveSelf = srcGo.m_ActiveSelf;
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject BuildTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.m_Transform is RectTransform)
            {
                tag = src.tag,
                layer = src.layer,
                m_ActiveSelf = src.m_ActiveSelf,
            };
            Transform st = src.m_Transform, dt = go.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.m_SizeDelta = sr.m_SizeDelta;
                dr.m_Pivot = sr.m_Pivot;
                dr.m_AnchorMin = sr.m_AnchorMin;
                dr.m_AnchorMax = sr.m_AnchorMax;
            }
            map[src] = go;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cg = BuildTree(child.m_GameObject, map);
                cg.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            var copy = (Object)Activator.CreateInstance(t, true);
            CopyFields(original, copy, null);
            if (copy is ScriptableObject)
            {
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
            }
            return copy;
        }

        // ---- Field copying ----

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        /// <summary>The fields Unity would carry over for this type, base types included.</summary>
        internal static FieldInfo[] FieldsOf(Type type)
        {
            if (s_FieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine) { list.Add(f); continue; }
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] arr = list.ToArray();
            s_FieldCache[type] = arr;
            return arr;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Nested collections such as List<List<int>> or int[][] pass this recursive check and
            // get copied, while Unity's serializer does not serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.")) return false;
            if (t.Assembly == s_EngineAssembly && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return v;
                case Array arr:
                {
                    Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                    return copy;
                }
            }
            Type t = v.GetType();
            // Beyond ten levels of nesting this stub hands back the original instance, so the
            // clone shares it; Unity's serializer stops at its depth limit of ten and does not
            // carry that data over.
            if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            string ns = t.Namespace ?? "";
            bool custom = !(ns == "System" || ns.StartsWith("System.")) &&
                          (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == s_EngineAssembly);
            if (!custom || typeof(Delegate).IsAssignableFrom(t)) return v;
            // A [Serializable] class or struct: copy it field by field.
            object copyObj = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) copyObj = ctor.Invoke(null);
            }
            foreach (FieldInfo f in FieldsOf(t))
                f.SetValue(copyObj, CopyValue(f.GetValue(v), map, depth + 1));
            return copyObj;
        }
    }
}
