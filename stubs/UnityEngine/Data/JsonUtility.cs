// Stand-in for Unity's JsonUtility: (de)serialises public and [SerializeField] fields of serialisable classes and structs by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type type = obj.GetType();
            var ms = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(ms, options))
            {
                if (IsComposite(type) || IsUnityObject(type)) WriteObject(w, obj, 0);
                else { w.WriteStartObject(); w.WriteEndObject(); }
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (IsUnityObject(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object obj = New(type);
            using JsonDocument doc = Parse(json);
            Populate(doc.RootElement, obj, 0);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using JsonDocument doc = Parse(json);
            Populate(doc.RootElement, objectToOverwrite, 0);
        }

        static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (doc.RootElement.ValueKind != JsonValueKind.Object) { doc.Dispose(); throw new ArgumentException("JSON must represent an object type."); }
            return doc;
        }

        // ---- which fields and types are serialised ----

        static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            {
                if (c.Namespace == "UnityEngine" && IsUnityObject(c)) break;
                chain.Insert(0, c);
            }
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || HasSerializeField(f)) && CanSerialize(f.FieldType))
                .ToArray();
        });

        static bool HasSerializeField(FieldInfo f) => f.IsDefined(typeof(SerializeField), true);

        static bool IsUnityObject(Type t) => typeof(Object).IsAssignableFrom(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool IsLeaf(Type t) => (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t == typeof(string) || t.IsEnum;

        static bool IsComposite(Type t) =>
            !IsLeaf(t) && !IsUnityObject(t) && !t.IsArray && !IsList(t) && !t.IsAbstract && !t.IsInterface && !t.IsPointer
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System")
            && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false));

        static bool CanSerialize(Type t)
        {
            if (IsLeaf(t) || IsUnityObject(t) || IsComposite(t)) return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && (IsLeaf(e) || IsUnityObject(e) || IsComposite(e));
            }
            return false;
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(char)) w.WriteNumberValue((int)(char)v);
            else if (t == typeof(float)) WriteReal(w, (float)v);
            else if (t == typeof(double)) WriteReal(w, (double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (IsUnityObject(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                if (v != null && depth <= MaxDepth)
                    foreach (object item in (IEnumerable)v) WriteValue(w, ElementType(t), item, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? New(t), depth);
        }

        static void WriteReal(Utf8JsonWriter w, double d)
        {
            if (double.IsFinite(d)) w.WriteNumberValue(d);
            else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
        }

        static void WriteReal(Utf8JsonWriter w, float f)
        {
            if (float.IsFinite(f)) w.WriteNumberValue(f);
            else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
        }

        // ---- reading ----

        static void Populate(JsonElement el, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (el.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, f.GetValue(target), depth + 1, out object r))
                    f.SetValue(target, r);
        }

        static bool TryRead(JsonElement v, Type t, object existing, int depth, out object result)
        {
            result = null;
            try
            {
                switch (v.ValueKind)
                {
                    case JsonValueKind.String:
                        if (t == typeof(string)) { result = v.GetString(); return true; }
                        if (t == typeof(float)) { result = float.Parse(v.GetString(), CultureInfo.InvariantCulture); return true; }
                        if (t == typeof(double)) { result = double.Parse(v.GetString(), CultureInfo.InvariantCulture); return true; }
                        return false;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        if (t == typeof(bool)) { result = v.GetBoolean(); return true; }
                        if (t == typeof(string)) { result = v.GetRawText(); return true; }
                        return false;
                    case JsonValueKind.Number:
                        if (t == typeof(string)) { result = v.GetRawText(); return true; }
                        if (t == typeof(bool)) { result = v.GetDouble() != 0; return true; }
                        if (t == typeof(float)) { result = (float)v.GetDouble(); return true; }
                        if (t == typeof(double)) { result = v.GetDouble(); return true; }
                        if (t == typeof(ulong)) { result = v.TryGetUInt64(out ulong u) ? u : (ulong)v.GetDouble(); return true; }
                        if (t == typeof(char)) { result = (char)v.GetInt32(); return true; }
                        if (t.IsEnum || t.IsPrimitive)
                        {
                            long n = v.TryGetInt64(out long l) ? l : (long)Math.Truncate(v.GetDouble());
                            result = t.IsEnum ? Enum.ToObject(t, n) : Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
                            return true;
                        }
                        return false;
                    case JsonValueKind.Array:
                        if (depth > MaxDepth || !(t.IsArray || IsList(t))) return false;
                        Type e = ElementType(t);
                        var items = new List<object>();
                        foreach (JsonElement item in v.EnumerateArray())
                            items.Add(TryRead(item, e, null, depth, out object r) ? r : (e.IsValueType ? Activator.CreateInstance(e) : IsComposite(e) ? New(e) : null));
                        if (t.IsArray)
                        {
                            Array a = Array.CreateInstance(e, items.Count);
                            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                            result = a;
                        }
                        else
                        {
                            var list = (IList)Activator.CreateInstance(t);
                            foreach (object item in items) list.Add(item);
                            result = list;
                        }
                        return true;
                    case JsonValueKind.Object:
                        if (depth > MaxDepth || !IsComposite(t)) return false;
                        result = existing ?? New(t);
                        Populate(v, result, depth);
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
        }
    }
}
