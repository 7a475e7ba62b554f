// Stand-in for Unity: UnityEngine.JsonUtility (Unity's field rules; System.Text.Json for the text).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            JsonWriterOptions options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, options))
                    WriteObject(w, obj, obj.GetType(), 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object o = FromJson(json, typeof(T));
            return o == null ? default(T) : (T)o;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, options))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                        throw new ArgumentException("JSON must represent an object type.");
                    object target = SerialRules.Create(type);
                    Populate(doc.RootElement, target, type, 0);
                    return target;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in SerialRules.Fields(type, false))
                {
                    if (!SerialRules.IsSerializable(f.FieldType))
                        continue;
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string))
                w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool))
                w.WriteBooleanValue((bool)v);
            else if (t.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d))
                    w.WriteNumberValue(0);
                else if (t == typeof(float))
                    w.WriteNumberValue((float)v);
                else
                    w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong))
                w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive)
                w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t.IsArray || SerialRules.IsList(t))
            {
                Type et = SerialRules.ElementType(t);
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object e in (IList)v)
                        WriteValue(w, e, et, depth + 1);
                }
                w.WriteEndArray();
            }
            else
                WriteObject(w, v ?? SerialRules.Create(t), t, depth + 1);
        }

        static void Populate(JsonElement e, object target, Type type, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object || depth >= MaxDepth)
                return;
            foreach (FieldInfo f in SerialRules.Fields(type, false))
            {
                JsonElement p;
                if (!SerialRules.IsSerializable(f.FieldType) || !e.TryGetProperty(f.Name, out p))
                    continue;
                object v;
                if (TryRead(p, f.FieldType, depth, out v))
                    f.SetValue(target, v);
            }
        }

        static bool TryRead(JsonElement e, Type t, int depth, out object value)
        {
            value = null;
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    if (t != typeof(string))
                        return false;
                    value = e.GetString();
                    return true;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (t != typeof(bool))
                        return false;
                    value = e.GetBoolean();
                    return true;
                case JsonValueKind.Number:
                    if (!t.IsPrimitive && !t.IsEnum || t == typeof(bool))
                        return false;
                    long l;
                    if (t.IsEnum)
                        value = Enum.ToObject(t, e.TryGetInt64(out l) ? l : (long)e.GetDouble());
                    else if (t == typeof(float) || t == typeof(double))
                        value = Convert.ChangeType(e.GetDouble(), t);
                    else if (t == typeof(ulong))
                        value = e.GetUInt64();
                    else
                        value = Convert.ChangeType(e.TryGetInt64(out l) ? l : (long)e.GetDouble(), t);
                    return true;
                case JsonValueKind.Array:
                    if (!t.IsArray && !SerialRules.IsList(t))
                        return false;
                    Type et = SerialRules.ElementType(t);
                    IList list = t.IsArray ? (IList)Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                    int i = 0;
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object v;
                        if (!TryRead(item, et, depth + 1, out v) && et.IsValueType)
                            v = Activator.CreateInstance(et);
                        if (t.IsArray)
                            list[i++] = v;
                        else
                            list.Add(v);
                    }
                    value = list;
                    return true;
                case JsonValueKind.Object:
                    if (!SerialRules.IsComposite(t))
                        return false;
                    value = SerialRules.Create(t);
                    Populate(e, value, t, depth + 1);
                    return true;
                default:
                    return false;
            }
        }
    }
}
