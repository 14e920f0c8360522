// Stand-in of the Unity engine written for this project: JsonUtility (Unity-serialized fields only) on top of Newtonsoft.Json.
#pragma warning disable SYSLIB0050 // FieldInfo.IsNotSerialized reads [NonSerialized], as Unity does
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType))
                            list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new Filled(p.ValueProvider, p.PropertyType);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.DefaultCreator = () => Cloner.New(objectType);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }

        // Unity writes "" for null strings, [] for null arrays and lists, and default values for null serializable classes.
        sealed class Filled : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public Filled(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type);
                return Cloner.SerializableClass(type) && !Reaches(type, type, new HashSet<Type>()) ? RuntimeHelpers.GetUninitializedObject(type) : null;
            }
        }

        static bool Reaches(Type from, Type target, HashSet<Type> seen)
        {
            if (!seen.Add(from)) return false;
            foreach (var f in from.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
                if (t == target || (Cloner.SerializableClass(t) && Reaches(t, target, seen))) return true;
            }
            return false;
        }

        static bool Supported(Type t)
        {
            // Fields holding an Object are left out of the JSON entirely, whereas Unity writes
            // such a reference as an object holding its instance ID.
            if (typeof(Object).IsAssignableFrom(t) || t == typeof(DateTime)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (Cloner.IsList(t)) return Element(t.GetGenericArguments()[0]);
            return Cloner.SerializableClass(t);
        }
        static bool Element(Type t) => !t.IsArray && !Cloner.IsList(t) && Supported(t);

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>
        /// Output is always compact here; there is no counterpart to Unity's ToJson overload that
        /// takes a prettyPrint flag.
        /// </summary>
        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, Settings);

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            var o = Cloner.New(typeof(T));
            JsonConvert.PopulateObject(json, o, Settings);
            return (T)o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
    }
}
