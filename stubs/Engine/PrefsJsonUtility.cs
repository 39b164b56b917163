// Stand-in for Unity's JsonUtility: serialized fields (public or [SerializeField]) to and from JSON, written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" :
            Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            JsonNode node;
            try { node = JsonNode.Parse(json); }
            catch (JsonException) { throw new ArgumentException("JSON parse error: Invalid value."); }
            if (node is not JsonObject o) throw new ArgumentException("JSON must represent an object type.");
            // Unity's JsonUtility refuses a T derived from UnityEngine.Object and throws
            // ArgumentException, but this stub builds one like any other class.
            return (T)Read(o, typeof(T), null);
        }

        // Fields as Unity serializes them, base class fields first.
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            if (t.BaseType != null && t.BaseType != typeof(object) && t.BaseType != typeof(ValueType))
                foreach (var f in Fields(t.BaseType)) yield return f;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
                    yield return f;
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>
        /// Fields holding UnityEngine.Object references are left out entirely here, while Unity's
        /// JsonUtility writes them as an object holding an instanceID.
        /// </summary>
        static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
            || (Element(t) is Type e && Element(e) == null && Serializable(e))
            || (!typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute)));

        static JsonNode Write(object v, Type t)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t == typeof(bool)) return JsonValue.Create((bool)v);
            if (t == typeof(float)) return JsonValue.Create((float)v);
            if (t == typeof(double)) return JsonValue.Create((double)v);
            if (t == typeof(char)) return JsonValue.Create((int)(char)v);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToDecimal(v));
            if (Element(t) is Type e)
                return new JsonArray(((IEnumerable)v ?? Array.Empty<object>()).Cast<object>().Select(x => Write(x, e)).ToArray());
            var o = new JsonObject();
            v ??= Create(t);
            foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(v), f.FieldType);
            return o;
        }

        static object Create(Type t) => t.IsValueType ? Activator.CreateInstance(t)
            : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo c
                ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        // Fields missing from the JSON keep the value they had.
        static object Read(JsonNode n, Type t, object current)
        {
            if (n == null) return current;
            if (t == typeof(string)) return n is JsonValue ? n.ToString() : current;
            if (t.IsEnum) return n is JsonValue ? Enum.ToObject(t, n.GetValue<long>()) : current;
            if (t == typeof(bool)) return n is JsonValue b && b.TryGetValue(out bool r) ? r : current;
            if (t == typeof(char)) return n is JsonValue ? (char)n.GetValue<int>() : current;
            if (t.IsPrimitive) return n is JsonValue ? Convert.ChangeType(n.GetValue<double>(), t) : current;
            if (Element(t) is Type e)
            {
                if (n is not JsonArray a) return current;
                var items = a.Select(x => Read(x, e, Default(e))).ToList();
                if (t.IsArray) { var arr = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (n is not JsonObject o) return current;
            object obj = current ?? Create(t);
            foreach (var f in Fields(t))
                if (o.TryGetPropertyValue(f.Name, out var fn)) f.SetValue(obj, Read(fn, f.FieldType, f.GetValue(obj)));
            return obj;
        }

        static object Default(Type t) => t == typeof(string) ? "" : t.IsValueType ? Activator.CreateInstance(t) : null;
    }
}
