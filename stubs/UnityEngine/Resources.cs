// Stand-in for Unity's engine (headless): Resources, TextAsset, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? Array.Empty<byte>(); }

        public byte[] bytes => (byte[])m_Bytes.Clone();

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        /// <summary>The folder Resources.Load reads (Host.Configure may override it).</summary>
        internal static string Root { get; set; }

        /// <summary>
        /// Only this one folder is searched. Unity merges every folder named Resources in the
        /// project.
        /// </summary>
        static string RootOrDefault => Root ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Register(string path, Object asset) => s_Registered[Normalize(path)] = asset;

        internal static void ClearCache()
        {
            s_Cache.Clear();
            s_Registered.Clear();
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// A registered asset, else from the Resources folder: a TextAsset from any file whose name without extension
        /// matches; a ScriptableObject from the .json of its serialized fields; a Sprite, AudioClip, Material or
        /// AnimationClip placeholder named after the path. Null when nothing fits.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);
            if (s_Registered.TryGetValue(key, out Object reg) && Object.IsAlive(reg))
            {
                if (type.IsInstanceOfType(reg)) return reg;
                if (reg is GameObject rg && typeof(Component).IsAssignableFrom(type)) return rg.GetComponent(type);
            }
            if (s_Cache.TryGetValue((key, type), out Object cached) && Object.IsAlive(cached)) return cached;
            Object result = LoadNew(key, type);
            if (result != null) s_Cache[(key, type)] = result;
            return result;
        }

        static Object LoadNew(string key, Type type)
        {
            string file = FindFile(key, type);
            string assetName = key.Contains('/') ? key.Substring(key.LastIndexOf('/') + 1) : key;
            // These four types get a placeholder even when no file exists, whereas Unity returns
            // null for a path with no asset.
            if (type == typeof(Sprite)) return new Sprite(assetName);
            if (type == typeof(AudioClip)) return new AudioClip(assetName, 0f);
            if (type == typeof(Material)) return new Material { name = assetName };
            if (type == typeof(AnimationClip)) return new AnimationClip(assetName, 0f);
            if (file == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                ScriptableObject so = JsonAssets.LoadScriptableObject(type, File.ReadAllText(file));
                if (so != null) so.name = assetName;
                return so;
            }
            // A file with any extension becomes a TextAsset here. Unity makes TextAssets only from
            // text-type files such as .txt, .json or .bytes, so an image would load as a texture.
            if (type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return null;
        }

        static string FindFile(string key, Type type)
        {
            string root = RootOrDefault;
            string dir = Path.Combine(root, Path.GetDirectoryName(key) ?? "");
            string fileName = Path.GetFileName(key);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            bool wantJson = typeof(ScriptableObject).IsAssignableFrom(type);
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                string[] hits = files.Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), fileName, cmp)).ToArray();
                if (hits.Length == 0) continue;
                if (wantJson) return hits.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) ?? hits[0];
                return hits[0];
            }
            return null;
        }

        /// <summary>
        /// Nothing is unloaded here. Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class JsonUtility
    {
        /// <summary>Overwrites the serialized fields of an object with the values in the JSON.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonAssets.Overwrite(json, objectToOverwrite);
    }

    /// <summary>Fills objects from JSON the way Unity's serializer would: serialized fields by name; Object references by asset path.</summary>
    internal static class JsonAssets
    {
        internal static ScriptableObject LoadScriptableObject(Type type, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                return NewScriptableObject(type, doc.RootElement);
        }

        /// <summary>
        /// An asset of the class its "m_Script" names (Unity keeps an asset's script there; here it is the class
        /// name), else of the type asked for, named by its "m_Name"; null when that class is abstract.
        /// </summary>
        static ScriptableObject NewScriptableObject(Type type, JsonElement obj)
        {
            if (obj.TryGetProperty("m_Script", out JsonElement script) && script.ValueKind == JsonValueKind.String)
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script.GetString()))
                    .FirstOrDefault(t => t != null && type.IsAssignableFrom(t)) ?? type;
            if (type.IsAbstract) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Populate(so, obj);
            if (obj.TryGetProperty("m_Name", out JsonElement name) && name.ValueKind == JsonValueKind.String) so.name = name.GetString();
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }

        internal static void Overwrite(string json, object target)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                Populate(target, doc.RootElement);
        }

        static void Populate(object target, JsonElement obj)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            FieldInfo[] fields = Cloner.FieldsOf(target.GetType());
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                // The last fallback is a case-insensitive name match. Unity's JsonUtility matches
                // serialized field names exactly.
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name)
                              ?? fields.FirstOrDefault(x => x.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == p.Name))
                              ?? fields.FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (f == null) continue;
                f.SetValue(target, Convert(p.Value, f.FieldType));
            }
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            // An Object field is filled from an asset path string or an inline object. Unity's
            // JsonUtility instead stores Object references as an instance ID.
            if (typeof(Object).IsAssignableFrom(t))
            {
                // An asset named by its path, or one kept inside this asset (a sub-asset) written out in place.
                if (e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), t);
                return e.ValueKind == JsonValueKind.Object && typeof(ScriptableObject).IsAssignableFrom(t) ? NewScriptableObject(t, e) : null;
            }
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return JsonSerializer.Deserialize(e.GetRawText(), t);
            if (t.IsArray && e.ValueKind == JsonValueKind.Array)
            {
                Type et = t.GetElementType();
                var items = e.EnumerateArray().Select(x => Convert(x, et)).ToArray();
                Array arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && e.ValueKind == JsonValueKind.Array)
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, et));
                return list;
            }
            string ns = t.Namespace ?? "";
            bool system = ns == "System" || ns.StartsWith("System.");
            if (!system && e.ValueKind == JsonValueKind.Object && !t.IsAbstract && !t.IsInterface)
            {
                object o = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
                Populate(o, e);
                return o;
            }
            // System types such as Dictionary are filled here by System.Text.Json. Unity's
            // JsonUtility does not serialize Dictionary fields and leaves them unchanged.
            return JsonSerializer.Deserialize(e.GetRawText(), t, new JsonSerializerOptions { IncludeFields = true });
        }

        static object NewInstance(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
