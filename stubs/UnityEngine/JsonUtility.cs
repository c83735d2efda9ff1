// A plain stand-in for the Unity engine: JsonUtility by Unity's rules (public and [SerializeField] fields of
// [Serializable] types, no properties; null lists and classes written empty, null strings as "").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false) =>
            Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            Fill(JsonNode.Parse(json).AsObject(), objectToOverwrite);

        /// <summary>
        /// Nested class fields are written and read without checking [Serializable], whereas Unity
        /// skips fields whose class type lacks it.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);

        static Type Element(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];

        static JsonNode Write(object value, Type type)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(int)) return JsonValue.Create((int)value);
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            if (typeof(IList).IsAssignableFrom(type))
                return new JsonArray(((IList)value ?? new object[0]).Cast<object>().Select(v => Write(v, Element(type))).ToArray());
            var node = new JsonObject();
            value ??= RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in Fields(type)) node[f.Name] = Write(f.GetValue(value), f.FieldType);
            return node;
        }

        static void Fill(JsonObject node, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (node.TryGetPropertyValue(f.Name, out var v) && v != null) f.SetValue(target, Read(v, f.FieldType));
        }

        static object Read(JsonNode node, Type type)
        {
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type == typeof(float)) return node.GetValue<float>();
            if (type == typeof(int)) return node.GetValue<int>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (typeof(IList).IsAssignableFrom(type))
            {
                var items = node.AsArray().Select(n => Read(n, Element(type))).ToList();
                IList list = type.IsArray ? Array.CreateInstance(Element(type), items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            // Only string, bool, float, int, enums and lists get their own handling here. A double
            // or long field is treated as an object, whereas Unity writes these as numbers.
            object obj = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            Fill(node.AsObject(), obj);
            return obj;
        }
    }
}
