// Stand-in for the parts of Unity's serializer that the game relies on: serialized fields get
// default instances (AddComponent, CreateInstance, Instantiate), and Instantiate copies them,
// pointing references inside the copied hierarchy at the copy's own parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The instance fields of a type and its bases, up to the engine's own classes.</summary>
        public static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && !(IsEngine(t) && !IsEngine(type)); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component)) break;
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
            }
        }

        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.GetCustomAttribute<NonSerializedAttribute>() != null) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type t = f.FieldType;
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !typeof(IDictionary).IsAssignableFrom(t)
                && !t.IsPointer && !(t.IsArray && t.GetArrayRank() > 1);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null
                && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>Gives serialized fields left null the instance, empty array or list that Unity's serializer makes.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nested serializable objects are filled only down to depth 7: an instance created
            // inside the depth-7 call gets FillDefaults(value, 8), which returns at once, so its
            // own fields stay null. Unity's serializer allows 10 nested levels.
            if (depth > 7 || IsEngine(target.GetType())) return;
            foreach (FieldInfo f in AllFields(target.GetType()).Where(IsSerialized))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t == typeof(AnimationCurve)) f.SetValue(target, new AnimationCurve());
                else if (IsSerializableClass(t))
                {
                    object value = Activator.CreateInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies what Instantiate copies: a script's serialized fields, an engine part's whole state.</summary>
        internal static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            bool engine = IsEngine(from.GetType()) && from.GetType().Namespace != null && from.GetType().Namespace.StartsWith("UnityEngine");
            foreach (FieldInfo f in AllFields(from.GetType()))
            {
                if (f.IsInitOnly && !engine) continue;
                if (!engine && !IsSerialized(f)) continue;
                f.SetValue(to, CloneValue(f.GetValue(from), map, engine));
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, bool engine)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, engine), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CloneValue(item, map, engine));
                    return newList;
                case IDictionary dict:
                    var newDict = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict) newDict[e.Key] = e.Value;
                    return newDict;
            }
            Type t = value.GetType();
            // A field whose class lacks [Serializable] still passes IsSerialized, so the copy gets
            // the original's own object here. Unity does not serialize such a field, so its clone
            // keeps the field's initial value instead.
            if (t.IsValueType || !IsSerializableClass(t)) return value;
            object nested = Activator.CreateInstance(t);
            Copy(value, nested, map);
            return nested;
        }

        internal static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b) b.sizeDelta = a.sizeDelta;
        }
    }
}
