// Stand-in for the Unity engine (not Unity's code): JsonUtility over System.Text.Json, with Unity's
// serialization rules (serialized fields only, no properties, no Nullable<T>, no nulls for classes).
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity stops nesting serializable classes at this depth.
        const int MaxDepth = 10;

        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface || type.IsArray || type.IsPrimitive || type == typeof(string)
                || typeof(UnityEngine.Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}'.");

            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                object target = CreateInstance(type);
                Populate(target, doc.RootElement, 0);
                return target;
            }
        }

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            Type type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || IsList(type))
                return "{}";
            var buffer = new ArrayBufferWriter<byte>();
            var options = new JsonWriterOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                SkipValidation = true,
            };
            using (var writer = new Utf8JsonWriter(buffer, options))
                WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        // ---- which fields are serialized ----

        static FieldInfo[] SerializedFields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            {
                // Engine base classes of components hold no user data.
                if (c.Assembly == typeof(JsonUtility).Assembly && typeof(UnityEngine.Object).IsAssignableFrom(c)) break;
                chain.Add(c);
            }
            chain.Reverse();
            var fields = new List<FieldInfo>();
            foreach (Type c in chain)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSupported(f.FieldType, true)) continue;
                    fields.Add(f);
                }
            }
            return fields.ToArray();
        });

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsNumeric(Type t) =>
            t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int)
            || t == typeof(uint) || t == typeof(long) || t == typeof(ulong) || t == typeof(float) || t == typeof(double);

        static bool IsSupported(Type t, bool allowCollection)
        {
            if (t == typeof(string) || t == typeof(bool) || IsNumeric(t) || t.IsEnum) return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSupported(t.GetElementType(), false);
            if (IsList(t))
                return allowCollection && IsSupported(t.GetGenericArguments()[0], false);
            if (t.IsPrimitive || t.IsPointer || t.IsInterface || t.IsAbstract || t.ContainsGenericParameters) return false;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (Nullable.GetUnderlyingType(t) != null) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // DateTime, decimal, Dictionary ...
            if (t.IsValueType && t.Assembly == typeof(JsonUtility).Assembly) return true; // Vector3, Color ...
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return RuntimeHelpers.GetUninitializedObject(t);
            try { return ctor.Invoke(null); }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
        }

        // ---- reading ----

        static void Populate(object target, JsonElement obj, int depth)
        {
            FieldInfo[] fields = SerializedFields(target.GetType());
            if (fields.Length == 0) return;
            foreach (JsonProperty prop in obj.EnumerateObject())
            {
                // A derived class's field hides a base one of the same name.
                FieldInfo field = null;
                for (int i = fields.Length - 1; i >= 0; i--)
                    if (fields[i].Name == prop.Name) { field = fields[i]; break; }
                if (field == null) continue;
                if (TryRead(prop.Value, field.FieldType, field.GetValue(target), depth + 1, out object value))
                    field.SetValue(target, value);
            }
        }

        // Returns false when the JSON value does not fit the type; the field then keeps its value.
        static bool TryRead(JsonElement e, Type t, object current, int depth, out object value)
        {
            value = null;
            if (t == typeof(string))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: value = e.GetString(); return true;
                    case JsonValueKind.Null: value = ""; return true; // Unity's serializer holds no null strings
                    default: return false;
                }
            }
            if (t == typeof(bool))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.True: value = true; return true;
                    case JsonValueKind.False: value = false; return true;
                    default: return false;
                }
            }
            if (t.IsEnum)
            {
                if (!TryInteger(e, Enum.GetUnderlyingType(t), out object raw)) return false;
                value = Enum.ToObject(t, raw);
                return true;
            }
            if (t == typeof(float) || t == typeof(double))
            {
                if (!TryDouble(e, out double d)) return false;
                value = t == typeof(float) ? (object)(float)d : d;
                return true;
            }
            if (IsNumeric(t)) return TryInteger(e, t, out value);
            if (t.IsArray || IsList(t))
            {
                Type elem = ElementType(t);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object start = DefaultElement(elem);
                        items.Add(TryRead(item, elem, start, depth, out object v) ? v : start);
                    }
                }
                else if (e.ValueKind != JsonValueKind.Null) return false;
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    value = array;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) list.Add(item);
                    value = list;
                }
                return true;
            }
            // [Serializable] class or struct
            if (e.ValueKind == JsonValueKind.Null)
            {
                if (t.IsValueType) return false;
                value = CreateInstance(t); // a class field is never left null by Unity's serializer
                return true;
            }
            if (e.ValueKind != JsonValueKind.Object || depth > MaxDepth) return false;
            object target = current ?? CreateInstance(t); // boxed for structs: fields are set on the box
            Populate(target, e, depth);
            value = target;
            return true;
        }

        static object DefaultElement(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            return IsSupported(t, false) ? CreateInstance(t) : null;
        }

        static bool TryDecimal(JsonElement e, out decimal m)
        {
            m = 0;
            if (e.ValueKind == JsonValueKind.Number)
            {
                if (e.TryGetDecimal(out m)) return true;
                if (e.TryGetDouble(out double d) && Math.Abs(d) < 7.9e28) { m = (decimal)d; return true; }
                return false;
            }
            return false;
        }

        // A number with a fraction is truncated toward zero; a value outside the type's range is ignored.
        static bool TryInteger(JsonElement e, Type t, out object value)
        {
            value = null;
            if (!TryDecimal(e, out decimal m)) return false;
            try { value = Convert.ChangeType(decimal.Truncate(m), t, CultureInfo.InvariantCulture); return true; }
            catch (OverflowException) { return false; }
        }

        static bool TryDouble(JsonElement e, out double d)
        {
            d = 0;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.TryGetDouble(out d);
                default: return false;
            }
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                // Fields come from obj's runtime type, so a derived instance in a base-typed field
                // also writes its extra fields; Unity writes only the declared type's fields.
                foreach (FieldInfo f in SerializedFields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                if (double.IsFinite(d))
                {
                    if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d);
                }
                else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (t.IsEnum) { v = Convert.ChangeType(v, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture); t = v.GetType(); }
            if (IsNumeric(t)) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || IsList(t))
            {
                Type elem = ElementType(t);
                w.WriteStartArray();
                if (v != null)
                    foreach (object item in (IEnumerable)v)
                        WriteValue(w, item, elem, depth);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? CreateInstance(t), depth); // a null class is written as a default instance
        }
    }
}
