// Stand-in for UnityEngine.JsonUtility with Unity's rules: public and [SerializeField] fields (no
// properties, no dictionaries), nested [Serializable] classes, List<T> and arrays, enums as numbers.
// After FromJson, nested classes, lists and arrays are never null (empty instead), as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] flags are what Unity reads

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity's serialization depth limit
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException ex) { throw new ArgumentException("JSON parse error: " + ex.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, type, 0);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var f)) return f;
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
                return fieldCache[t] = chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(x => !x.IsInitOnly && !x.IsNotSerialized && (x.IsPublic || x.IsDefined(typeof(SerializeField), true)) && Supported(x.FieldType))
                    .ToArray();
            }
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>
        /// Fields whose type derives from UnityEngine.Object fail IsClass and Supported here, so
        /// they are never written or read. Unity's JsonUtility writes such a reference as an object
        /// holding its instanceID.
        /// </summary>
        static bool IsClass(Type t) => !t.IsAbstract && !t.IsPrimitive && t.Namespace?.StartsWith("System") != true && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && Element(t) == null && ((t.Attributes & TypeAttributes.Serializable) != 0 || t.IsValueType && t.Namespace == "UnityEngine")
            && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        static bool Supported(Type t)
        {
            var e = Element(t);
            if (e != null) return Element(e) == null && Supported(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || IsClass(t);
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static object Empty(Type t) => t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);

        static object ReadObject(JsonElement e, Type t, int depth)
        {
            object o = New(t);
            foreach (var f in Fields(t))
            {
                bool isNested = Element(f.FieldType) != null || IsClass(f.FieldType);
                if (isNested && depth >= MaxDepth) continue;
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out var v))
                {
                    object value = Read(v, f.FieldType, depth + 1, out bool ok);
                    if (ok) { f.SetValue(o, value); continue; }
                }
                if (isNested && f.GetValue(o) == null) f.SetValue(o, IsClass(f.FieldType) ? ReadObject(default, f.FieldType, depth + 1) : Empty(f.FieldType));
            }
            return o;
        }

        static object Read(JsonElement v, Type t, int depth, out bool ok)
        {
            ok = true;
            var k = v.ValueKind;
            if (t == typeof(string))
                return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Null ? null : v.GetRawText();
            var el = Element(t);
            if (el != null)
            {
                var items = k == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, el, depth, out bool good) ?? (el.IsValueType ? Activator.CreateInstance(el) : null)).ToList() : new List<object>();
                var list = t.IsArray ? (IList)Array.CreateInstance(el, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            if (IsClass(t)) return ReadObject(v, t, depth);
            string text = k == JsonValueKind.Number ? v.GetRawText() : k == JsonValueKind.String ? v.GetString()
                : k == JsonValueKind.True ? "1" : k == JsonValueKind.False ? "0" : null;
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                if (text == null) { ok = false; return null; }
                if (t == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || (double.TryParse(text, System.Globalization.NumberStyles.Float, inv, out var d) && d != 0);
                if (t.IsEnum) return Enum.ToObject(t, long.Parse(text, inv));
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(double.Parse(text, inv), t, inv);
                if (t == typeof(char)) return text.Length > 0 ? text[0] : '\0';
                return Convert.ChangeType(decimal.Parse(text, System.Globalization.NumberStyles.Float, inv), t, inv);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException) { ok = false; return null; }
        }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                bool isNested = Element(f.FieldType) != null || IsClass(f.FieldType);
                if (isNested && depth >= MaxDepth) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(o), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(char)) w.WriteNumberValue((char)v);
            else if (t == typeof(float)) w.WriteNumberValue(float.IsFinite((float)v) ? (float)v : 0f);
            else if (t == typeof(double)) w.WriteNumberValue(double.IsFinite((double)v) ? (double)v : 0d);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v, inv));
            else if (Element(t) is Type el)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, x, el, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? New(t), depth);
        }
    }
}
