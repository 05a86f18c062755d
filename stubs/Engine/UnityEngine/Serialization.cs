// Stand-in for Unity's serializer as the code sees it: Instantiate's deep clone, default-filled serialized fields, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.SceneManagement;
#pragma warning disable SYSLIB0050 // the NotSerialized / Serializable flags are what Unity's serializer reads

namespace UnityEngine
{
    // Unity's rules: a field is serialized when it is public or [SerializeField], not static/const/readonly/[NonSerialized],
    // and of a serializable type. Fields declared by engine stand-in types are the engine's own state and are all kept.
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        /// <summary>
        /// Unity's serializer stops at a depth of 10 nested levels, but cloning and default-filling
        /// here stop at 7.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var scene = parent is not null ? parent.root.gameObject.m_Scene : SceneManager.CreationScene;
            var root = CloneTree(source, map, scene);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";

            var t = root.transform;
            if (parent is null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            else
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }

            Lifecycle.RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, SceneData scene)
        {
            var go = new GameObject(scene, src.name);
            go.SetActiveRaw(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            if (src.transform is RectTransform) go.ReplaceTransform(new RectTransform());
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var comp in src.m_Components.Skip(1))
            {
                if (comp.m_Destroyed) continue;
                map[comp] = go.AttachRaw((Component)Activator.CreateInstance(comp.GetType(), true));
            }
            foreach (var child in src.transform.m_Children)
            {
                var c = CloneTree(child.gameObject, map, scene);
                c.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(c.transform);
            }
            return go;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.DeclaringType.Assembly != s_Engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0;
            if (t.IsValueType) return serializable || t.Assembly == s_Engine;
            return t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && serializable;
        }

        static bool IsElementType(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map, depth));
                    return copy;
            }
            var type = v.GetType();
            // A struct is returned as it is, so any Object references inside it still point into
            // the original hierarchy. Unity's Instantiate remaps references held in serialized
            // structs as well.
            if (type.IsValueType) return v;
            if (depth >= MaxDepth) return null;
            var obj = Create(type);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        // A component made from a scene or prefab never has null serialized strings, lists, arrays or [Serializable]
        // objects: the serializer creates them. AddComponent does the same here.
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && depth < MaxDepth)
                {
                    var value = Create(t);
                    FillSerializedDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }
    }

    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerialized(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        /// <summary>
        /// The type is not checked here. Unity throws an ArgumentException when T derives from
        /// MonoBehaviour or ScriptableObject.
        /// </summary>
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, s_Settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
    }
}
