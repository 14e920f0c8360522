// Stand-in of the Unity engine written for this project: Instantiate (hierarchy clone with serialized-field copy and reference remapping).
#pragma warning disable SYSLIB0050 // FieldInfo.IsNotSerialized reads [NonSerialized], as Unity does
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly Stubs = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Instantiate(GameObject g, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = Build(g, map);
            root.name = g.name + "(Clone)";
            if (parent != null) { root.tr.par = parent; parent.children.Add(root.tr); }
            else { root.tr.localPosition = g.tr.position; root.tr.localScale = g.tr.lossyScale; }
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyLevels(c, kv.Value, c.GetType(), map, 0);
            // Wake sends only Awake to the clone's scripts, whereas Unity also sends OnEnable to
            // each enabled script of an active clone.
            Engine.Wake(root);
            return root;
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            if (src.tr is RectTransform) dst.AddComponent<RectTransform>();
            dst.tag = src.tag;
            dst.active = src.active;
            map[src] = dst;
            map[src.tr] = dst.tr;
            dst.tr.localPosition = src.tr.localPosition;
            dst.tr.localScale = src.tr.localScale;
            dst.tr.eulerAngles = src.tr.eulerAngles;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = dst.AddRaw(c.GetType(), false);
            foreach (var ch in src.tr.children)
            {
                var d = Build(ch.go, map);
                d.tr.par = dst.tr;
                dst.tr.children.Add(d.tr);
            }
            return dst;
        }

        static bool EngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
            || t == typeof(Transform) || t == typeof(Object) || t == typeof(object) || t == typeof(ValueType) || t == null;

        // Copies fields level by level: stubs types copy every field, project types only Unity-serialized ones.
        static void CopyLevels(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (src is Behaviour b) ((Behaviour)dst).en = b.en;
            for (var t = type; !EngineBase(t); t = t.BaseType)
            {
                bool all = t.Assembly == Stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if (!all && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    var v = Copy(src == null ? null : f.GetValue(src), f.FieldType, map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static bool SerializableClass(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
            && !typeof(Delegate).IsAssignableFrom(t) && !t.Assembly.GetName().Name.StartsWith("System");
        static bool Element(Type t) => typeof(Object).IsAssignableFrom(t) || Plain(t) || SerializableClass(t);

        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return v is Object o && map.TryGetValue(o, out var m) ? m : v;
            if (t == typeof(string)) return v ?? "";
            if (Plain(t)) return v;
            if (depth > 7) return Skip;
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if ((t.IsArray && t.GetArrayRank() != 1) || !Element(et)) return Skip;
                var src = (IList)v;
                int n = src?.Count ?? 0;
                IList r = t.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++)
                {
                    var e = Copy(src[i], et, map, depth + 1);
                    if (t.IsArray) r[i] = e; else r.Add(e);
                }
                return r;
            }
            // A field of interface or abstract type marked SerializeReference is skipped here and
            // keeps its default, whereas Unity copies its value on Instantiate.
            if (!SerializableClass(t)) return Skip;
            var obj = New(t);
            CopyLevels(v, obj, t, map, depth + 1);
            return obj;
        }

        internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }
}
