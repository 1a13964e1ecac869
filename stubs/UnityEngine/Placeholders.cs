// Stand-in for the scene's missing references: blank children for engine-typed fields the view left empty. Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity leaves an unassigned reference null and an empty array or list empty, but here such
    /// fields get a new blank GameObject parented under the owner, so reads find an object and the
    /// owner's transform gains children Unity would not have.
    /// </summary>
    internal static class Placeholders
    {
        // Before the first Awake: each empty serialized field of an engine type, declared on the project's classes,
        // gets a blank child named after the field (one element for arrays and lists).
        public static void Fill(MonoBehaviour behaviour)
        {
            for (Type type = behaviour.GetType(); type != null && type.Assembly != Serialization.StubsAssembly; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialization.IsSerialized(field) && System.Array.IndexOf(behaviour.leftEmpty, field.Name) < 0)
                        FillField(behaviour, field);
        }

        static void FillField(MonoBehaviour behaviour, FieldInfo field)
        {
            Type type = field.FieldType;
            object value = field.GetValue(behaviour);
            if (IsEngineType(type))
            {
                if ((Object)value == null)
                    field.SetValue(behaviour, MakeBlank(behaviour, field.Name, type));
            }
            else if (type.IsArray && IsEngineType(type.GetElementType()))
            {
                if (value == null || ((Array)value).Length == 0)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), 1);
                    array.SetValue(MakeBlank(behaviour, field.Name, type.GetElementType()), 0);
                    field.SetValue(behaviour, array);
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsEngineType(type.GetGenericArguments()[0]))
            {
                var list = (IList)value ?? (IList)Activator.CreateInstance(type);
                if (list.Count == 0)
                    list.Add(MakeBlank(behaviour, field.Name, type.GetGenericArguments()[0]));
                field.SetValue(behaviour, list);
            }
        }

        static bool IsEngineType(Type type) =>
            type == typeof(GameObject)
            || (typeof(Component).IsAssignableFrom(type) && type.Assembly == Serialization.StubsAssembly && !type.IsAbstract);

        static Object MakeBlank(MonoBehaviour owner, string name, Type type)
        {
            var blank = new GameObject(name);
            if (owner.transform is RectTransform || type == typeof(RectTransform))
                Lifecycle.ToRectTransform(blank);
            blank.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject))
                return blank;
            return blank.GetComponent(type) ?? blank.AddComponent(type);
        }
    }
}
