// Stand-in for the Unity engine's field serialization rules (which fields a prefab keeps): plain, no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public static readonly System.Reflection.Assembly StubsAssembly = typeof(Object).Assembly;

        // Public non-readonly fields without [NonSerialized], or [SerializeField] ones, of a type Unity can keep.
        public static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(field.FieldType);
        }

        public static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsElementType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementType(type.GetGenericArguments()[0]);
            // Every struct in the stubs assembly counts as kept here, with no attribute check. In
            // Unity, a struct field is kept only for its built-in types or for a struct marked
            // [Serializable].
            if (type.IsValueType && type.Assembly == StubsAssembly)
                return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !type.IsAbstract
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
        }

        static bool IsElementType(Type type) =>
            !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(type);

        // Serialized fields declared on the type and its bases, stopping at (and excluding) the given base.
        public static IEnumerable<FieldInfo> Fields(Type type, Type stopAt)
        {
            for (Type current = type; current != null && current != stopAt && current != typeof(object); current = current.BaseType)
                foreach (FieldInfo field in current.GetFields(Declared))
                    if (IsSerialized(field))
                        yield return field;
        }
    }
}
