// Stands in for the Unity engine: what Unity's serialization does to a component's fields when it
// creates or clones it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity serialization by reflection. IsSerialized keeps public or SerializeField fields
    /// that are neither readonly nor NonSerialized, InitializeFields fills their nulls, and Remap
    /// repoints references into a cloned hierarchy.
    /// </summary>
    internal static class SerializedFields
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericTypeDefinition;
        }

        /// <summary>A null serialized field gets what Unity would deserialize into it: "" for a string,
        /// an empty list or array, a new instance of a [Serializable] class (recursively).</summary>
        internal static void InitializeFields(object target, int depth = 0)
        {
            // Nested objects deeper than depth 7 stay null here, while Unity serializes up to ten
            // levels of nesting.
            if (depth > 7) return;
            foreach (FieldInfo f in AllFields(target.GetType()).Where(IsSerialized))
            {
                if (f.GetValue(target) != null) continue;
                Type type = f.FieldType;
                object value = null;
                if (type == typeof(string)) value = string.Empty;
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                else if (IsSerializableClass(type))
                {
                    value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
                    InitializeFields(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal static object ShallowCopy(object source) { return memberwiseClone.Invoke(source, null); }

        /// <summary>After cloning, references into the cloned hierarchy point to the clones, events
        /// and serialized objects are copied, as Unity's Instantiate does.</summary>
        internal static void Remap(object target, Dictionary<Object, Object> map, int depth = 0)
        {
            if (depth > 7) return;
            // Walks every field, serialized or not, so references held in unserialized fields are
            // remapped too, while Unity's Instantiate does not carry such fields into the clone.
            foreach (FieldInfo f in AllFields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null || f.FieldType.IsValueType || value is string) continue;
                f.SetValue(target, Copy(value, map, depth));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEventBase e) return e.CloneRemapped(target => target is Object t && map.TryGetValue(t, out Object m) ? m : target);
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(copy.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Copy(item, map, depth));
                return copy;
            }
            if (IsSerializableClass(value.GetType()) && !(value is IEnumerable))
            {
                object copy = ShallowCopy(value);
                Remap(copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
