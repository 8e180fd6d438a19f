// Stand-in for the Unity engine (UnityEngine.JsonUtility): JSON by the engine's rules: public and [SerializeField] fields of serializable classes and structs; no properties, dictionaries, static, readonly or [NonSerialized] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // The engine stops nesting at ten levels.
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            using var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options))
                WriteObject(writer, obj, obj.GetType(), 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            object obj = Cloner.New(type);
            return Read(Parse(json), obj, type, 0);
        }

        private static JsonElement Parse(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                return doc.RootElement.Clone();
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // The fields kept for a type, base classes first; the engine's own objects add none of theirs.
        private static FieldInfo[] Fields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out var cached))
                    return cached;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && !(t.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                    chain.Insert(0, t);
                var fields = new List<FieldInfo>();
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (Cloner.Kept(f) && Supported(f.FieldType))
                            fields.Add(f);
                    }
                }
                return _fields[type] = fields.ToArray();
            }
        }

        private static bool IsLeaf(Type type) { return type.IsPrimitive || type.IsEnum || type == typeof(string); }

        // A nested class or struct is kept when marked [Serializable] (the engine's value types need no mark).
        private static bool IsNested(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.IsPrimitive || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.IsValueType && type.Namespace == "UnityEngine")
                return true;
            return (type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? "").StartsWith("System");
        }

        // Arrays and lists of lists are not kept.
        private static bool Supported(Type type)
        {
            var element = Cloner.ElementType(type);
            if (element != null)
                return Cloner.ElementType(element) == null && (IsLeaf(element) || IsNested(element));
            return IsLeaf(type) || IsNested(type);
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (var f in Fields(type))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        // Nothing is written as null: a missing string is "", a missing list [], a missing object its defaults.
        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            var element = Cloner.ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                if (value != null)
                    foreach (var item in (IList)value)
                        WriteValue(writer, item, element, depth);
                writer.WriteEndArray();
            }
            else if (type == typeof(string))
                writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float))
                writer.WriteNumberValue((float)value);
            else if (type == typeof(double))
                writer.WriteNumberValue((double)value);
            else if (type == typeof(ulong))
                writer.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else
                WriteObject(writer, value ?? Cloner.New(type), type, depth + 1);
        }

        // Fields absent from the JSON keep their value.
        private static object Read(JsonElement json, object obj, Type type, int depth)
        {
            if (json.ValueKind != JsonValueKind.Object || depth > MaxDepth)
                return obj;
            foreach (var f in Fields(type))
            {
                if (json.TryGetProperty(f.Name, out var value) && TryConvert(value, f.FieldType, f.GetValue(obj), depth, out var result))
                    f.SetValue(obj, result);
            }
            return obj;
        }

        private static bool TryConvert(JsonElement json, Type type, object current, int depth, out object result)
        {
            result = null;
            var element = Cloner.ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                    return false;
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in json.EnumerateArray())
                    list.Add(TryConvert(item, element, null, depth, out var r) ? r : Default(element));
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    result = array;
                }
                else
                    result = list;
                return true;
            }
            if (type == typeof(string))
            {
                result = json.ValueKind == JsonValueKind.String ? json.GetString() : null;
                return result != null;
            }
            if (type == typeof(bool))
            {
                result = json.ValueKind == JsonValueKind.True;
                return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (json.ValueKind != JsonValueKind.Number)
                    return false;
                if (type == typeof(float) || type == typeof(double))
                    result = Convert.ChangeType(json.GetDouble(), type);
                else if (type.IsEnum)
                    result = Enum.ToObject(type, json.GetInt64());
                else
                    result = Convert.ChangeType(json.TryGetInt64(out var l) ? l : (long)json.GetDouble(), type);
                return true;
            }
            result = Read(json, current ?? Cloner.New(type), type, depth + 1);
            return true;
        }

        private static object Default(Type type) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
    }
}
