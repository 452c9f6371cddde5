// Stand-in for Unity's serializer: which fields are serialized, how Instantiate copies them
// (references inside the copied hierarchy point at the copy), and JsonUtility over the same fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Public fields and [SerializeField] ones, as Unity's serializer picks them. For the
        /// stand-in's own components every field but the bookkeeping is state to keep.</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> found)) return found;
            found = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Serializer).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (own || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) found.Add(f);
                }
            }
            fieldCache[type] = found;
            return found;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Delegate d)
            {
                return d.Target is Object target && map.TryGetValue(target, out Object t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                // A dictionary is copied into a new one with the same keys and values, none of
                // them remapped to the copy; Unity does not serialize dictionaries, so its
                // Instantiate does not copy them.
                return Activator.CreateInstance(type, dictionary);
            }
            object clone = type.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }

        // ---- JSON ----

        internal static JsonNode Write(object value)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (value is string s) return JsonValue.Create(s);
            if (value is bool b) return JsonValue.Create(b);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            if (value is float f) return JsonValue.Create(f);
            if (value is double d) return JsonValue.Create(d);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (value is IList list)
            {
                JsonArray a = new JsonArray();
                foreach (object item in list) a.Add(Write(item));
                return a;
            }
            JsonObject o = new JsonObject();
            foreach (FieldInfo field in Fields(t))
            {
                // Fields that hold a UnityEngine.Object are left out of the JSON here, where
                // Unity's JsonUtility writes such a reference as an instance ID.
                if (typeof(Object).IsAssignableFrom(field.FieldType) || field.DeclaringType.Assembly == typeof(Serializer).Assembly) continue;
                o[field.Name] = Write(field.GetValue(value));
            }
            return o;
        }

        internal static object Read(JsonNode node, Type t, object existing)
        {
            if (node == null) return null;
            if (t == typeof(string)) return node.GetValue<string>();
            if (t == typeof(bool)) return node.GetValue<bool>();
            if (t.IsEnum)
            {
                return node.GetValueKind() == System.Text.Json.JsonValueKind.String ? Enum.Parse(t, node.GetValue<string>()) : Enum.ToObject(t, node.GetValue<int>());
            }
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                JsonArray a = node.AsArray();
                Array array = Array.CreateInstance(t.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++) array.SetValue(Read(a[i], t.GetElementType(), null), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                Type item = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonNode n in node.AsArray()) list.Add(Read(n, item, null));
                return list;
            }
            // Without an existing object, one is made through the type's constructor, a non-public
            // one too, whatever the type; Unity's FromJson refuses MonoBehaviour and
            // ScriptableObject types, which need FromJsonOverwrite.
            object target = existing ?? Activator.CreateInstance(t, true);
            JsonObject o = node.AsObject();
            foreach (FieldInfo field in Fields(t))
            {
                if (o.TryGetPropertyValue(field.Name, out JsonNode value) && !typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(target, Read(value, field.FieldType, null));
                }
            }
            return target;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return Serializer.Write(obj).ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)Serializer.Read(JsonNode.Parse(json), typeof(T), null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Serializer.Read(JsonNode.Parse(json), objectToOverwrite.GetType(), objectToOverwrite);
        }
    }
}
