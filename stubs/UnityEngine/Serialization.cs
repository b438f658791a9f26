// Plain stand-in for the game engine's API (UnityEngine): the serializer's field rules (defaults of new components, Instantiate's copy) and JsonUtility over Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Type[] engineBases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // A type the engine's serializer keeps: primitives, enums, strings, engine objects, [Serializable] types, and arrays or Lists of those.
        internal static bool Serializable(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (element && (t.IsArray || IsList(t))) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0], true);
            // Fields of interface or abstract type are dropped here, and [SerializeReference] is
            // never checked. Unity keeps such fields when they carry that attribute.
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Public and [SerializeField] instance fields of the game's own classes, base classes first.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)));
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || t.IsValueType
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // What the serializer leaves in a field that holds null: "", an empty array or List, or a new filled instance.
        internal static object Default(Type t, int depth = 0)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth > 7 || !Serializable(t)) return null;
            var o = New(t);
            FillDefaults(o, depth + 1);
            return o;
        }

        internal static void FillDefaults(object o, int depth = 0)
        {
            foreach (var f in Fields(o.GetType()))
                if (!f.FieldType.IsValueType && f.GetValue(o) == null) f.SetValue(o, Default(f.FieldType, depth));
        }

        static object Copy(object v, Type t, Dictionary<object, object> map, int depth)
        {
            if (v == null) return typeof(Object).IsAssignableFrom(t) ? null : Default(t, depth);
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is string || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth), i);
                return r;
            }
            if (v is IList l)
            {
                var r = (IList)Activator.CreateInstance(t);
                Type e = t.GetGenericArguments()[0];
                foreach (var x in l) r.Add(Copy(x, e, map, depth));
                return r;
            }
            if (depth > 7) return null;
            object c = New(v.GetType());
            CopyFields(v, c, map, depth + 1);
            return c;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
            if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
        }

        // Copies a GameObject with its children and components; references into the copied tree point at the copies.
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject Make(GameObject s, Transform parent)
            {
                var d = new GameObject(s.name) { tag = s.tag, active = s.active };
                var st = s.transform; var dt = d.transform;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
                map[s] = d; map[st] = dt;
                if (parent != null) dt.SetParent(parent, false);
                foreach (var c in s.components)
                {
                    if (c is Transform) continue;
                    var n = (Component)New(c.GetType());
                    d.Attach(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (Transform child in st) Make(child.gameObject, dt);
                return d;
            }
            var root = Make(src, null);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            return root;
        }

        internal static readonly JsonSerializerSettings json = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        // JsonUtility's rules: only serialized fields (no properties), engine objects left out, null read and written as the serializer's default.
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                Fields(t).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType.IsArray ? f.FieldType.GetElementType() : IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : f.FieldType))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new DefaultingProvider((FieldInfo)member);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.DefaultCreator = () => New(t);
                c.OnDeserializedCallbacks.Add((o, context) => FillDefaults(o));   // as the serializer leaves them, fields the JSON leaves out are never null
                return c;
            }
        }

        class DefaultingProvider : IValueProvider
        {
            readonly FieldInfo f;
            public DefaultingProvider(FieldInfo f) { this.f = f; }
            public object GetValue(object target) => f.GetValue(target) ?? Default(f.FieldType);
            public void SetValue(object target, object value) => f.SetValue(target, value);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft writes a top-level array, List or primitive as JSON here. Unity's ToJson
        /// handles only plain classes and structs at the top level.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.json);
        /// <summary>
        /// Any T is accepted here. Unity's FromJson throws for MonoBehaviour and ScriptableObject
        /// types, which need FromJsonOverwrite instead.
        /// </summary>
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, Serialization.json);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, Serialization.json);
        }
    }
}
