// Stand-in for the engine's JsonUtility: JSON over the serialized fields (public and
// [SerializeField]), enums as numbers, nested [Serializable] classes, arrays and lists.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                    WriteObject(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // FromJson builds the target with Activator even when the type is a MonoBehaviour or
            // ScriptableObject. Unity's FromJson throws for those types and leaves them to
            // FromJsonOverwrite on an existing instance.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Overwrite(doc.RootElement, objectToOverwrite);
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Engine.SerializedFields(obj.GetType()))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string)) writer.WriteStringValue((string)value ?? string.Empty);
            else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum) writer.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float)) writer.WriteNumberValue((float)value);
            else if (type == typeof(double)) writer.WriteNumberValue((double)value);
            else if (type.IsPrimitive) writer.WriteNumberValue(Convert.ToDecimal(value));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value == null ? 0 : value.GetHashCode());
                writer.WriteEndObject();
            }
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) WriteValue(writer, item, element);
                writer.WriteEndArray();
            }
            else WriteObject(writer, value ?? Activator.CreateInstance(type));
        }

        private static void Overwrite(JsonElement element, object target)
        {
            foreach (FieldInfo f in Engine.SerializedFields(target.GetType()))
            {
                if (element.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
            }
        }

        private static object Read(JsonElement e, Type type, object existing)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive) return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), type) : existing;
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(Read(item, element, null));
                if (type.IsArray) return items.ToArray(element);
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return existing;
            object obj = existing ?? Activator.CreateInstance(type, true);
            Overwrite(e, obj);
            return obj;
        }
    }
}
