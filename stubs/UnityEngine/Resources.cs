// Stands in for the Unity engine's Resources: text assets and ScriptableObjects from data files, prefabs from registered builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        public TextAsset() { m_Bytes = Array.Empty<byte>(); }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        internal static void ClearCache() => s_Cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Cache.TryGetValue(path, out var cached) && cached && systemTypeInstance.IsInstanceOfType(cached)) return cached;
            var obj = LoadNew(path, systemTypeInstance);
            if (obj != null) { obj.name = Path.GetFileName(path); s_Cache[path] = obj; }
            return obj;
        }

        static Object LoadNew(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var prefab = EngineLoop.LoadPrefab(path);
                if (prefab != null || type == typeof(GameObject)) return prefab;
            }
            string file = Path.Combine(EngineLoop.ResourcesPath, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                if (File.Exists(file + ".json"))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(file + ".json"));
                    var soType = type;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out var tn))
                        soType = FindType(tn.GetString()) ?? type;
                    if (typeof(ScriptableObject).IsAssignableFrom(soType) && !soType.IsAbstract)
                    {
                        var so = (ScriptableObject)Activator.CreateInstance(soType, true);
                        Populate(so, doc.RootElement);
                        so.Wake();
                        return so;
                    }
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
                foreach (var ext in s_TextExtensions)
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext));
            return null;
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        // Sets an object's serialized fields from a JSON object, by field name.
        internal static void Populate(object target, JsonElement json)
        {
            var fields = Scene.CopiedFields(target.GetType());
            foreach (var prop in json.EnumerateObject())
            {
                var f = fields.FirstOrDefault(x => x.Name == prop.Name);
                if (f != null) f.SetValue(target, Convert(prop.Value, f.FieldType));
            }
        }
        static object Convert(JsonElement v, Type t)
        {
            // References to engine objects in the JSON always come out null, so a ScriptableObject
            // loaded here has no links to other assets, whereas Unity restores such references
            // when it loads the asset.
            if (typeof(Object).IsAssignableFrom(t) || v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(e => Convert(e, t.GetElementType())).ToArray();
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in v.EnumerateArray()) l.Add(Convert(e, t.GetGenericArguments()[0]));
                return l;
            }
            var o = Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object) Populate(o, v);
            return o;
        }
    }
}
