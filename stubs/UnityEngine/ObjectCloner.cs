// Stand-in for the Unity engine's Object.Instantiate (copies a hierarchy and its serialized fields): plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const int MaxDepth = 10;
        static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Any other Object is copied field by field with MemberwiseClone, so
                // non-serialized fields come along and referenced objects, arrays and lists are
                // shared with the original, whereas Unity copies only the serialized data and
                // duplicates it.
                var copy = (Object)memberwiseClone.Invoke(original, null);
                copy.TakeNewInstanceId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneObjects(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component component)
                    CopyComponent(component, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            Place(clone, source, parent, worldPositionStays, pose);
            return map[original];
        }

        static void Place(GameObject clone, GameObject source, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            Transform transform = clone.transform;
            clone.isUnderConstruction = false;
            if (parent == null)
                EngineHost.AddRoot(clone);
            else
            {
                transform.parentTransform = parent;
                parent.children.Add(transform);
            }
            if (pose != null)
            {
                transform.position = pose.Value.Item1;
                transform.rotation = pose.Value.Item2;
            }
            else if (parent == null || worldPositionStays)
            {
                transform.position = source.transform.position;
                transform.rotation = source.transform.rotation;
                if (parent != null)
                    transform.localScale = Divide(source.transform.lossyScale, parent.lossyScale);
            }
            Lifecycle.AfterActivityChange(clone, false);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false, true);
            map[source] = clone;
            clone.activeSelfValue = source.activeSelfValue;
            clone.tag = source.tag;
            clone.layer = source.layer;
            foreach (Component component in source.components)
            {
                Component copy;
                if (component is Transform)
                    copy = component is RectTransform ? Lifecycle.ToRectTransform(clone) : clone.transform;
                else
                {
                    copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    copy.Attach(clone);
                    clone.components.Add(copy);
                }
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneObjects(child.gameObject, map);
                childClone.isUnderConstruction = false;
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Transform sourceTransform)
            {
                ((Transform)copy).CopyLocalFrom(sourceTransform);
                return;
            }
            if (source is Behaviour behaviour)
                ((Behaviour)copy).enabledValue = behaviour.enabledValue;
            if (source is MonoBehaviour monoBehaviour)
                ((MonoBehaviour)copy).leftEmpty = monoBehaviour.leftEmpty;
            foreach (FieldInfo field in Serialization.Fields(source.GetType(), typeof(MonoBehaviour)))
                field.SetValue(copy, CopyValue(field.GetValue(source), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy, while Unity's serializer keeps no null for a field of
            // a plain serializable class, so there such a field comes back from Instantiate as a
            // new default instance.
            if (value == null)
                return null;
            if (value is Object reference)
                return map.TryGetValue(reference, out Object mapped) ? mapped : reference;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
                return value;
            if (value is UnityEventBase unityEvent)
                return unityEvent.CloneWith(target => target is Object listener && map.TryGetValue(listener, out Object copy) ? copy : target);
            if (type.IsValueType && type.Assembly == Serialization.StubsAssembly)
                return value;
            if (depth >= MaxDepth)
                return null;
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int index = 0; index < array.Length; index++)
                    arrayCopy.SetValue(CopyValue(array.GetValue(index), map, depth + 1), index);
                return arrayCopy;
            }
            if (value is IList list)
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    listCopy.Add(CopyValue(item, map, depth + 1));
                return listCopy;
            }
            bool hasConstructor = !type.IsValueType && type.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            object plainCopy = hasConstructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in Serialization.Fields(type, null))
                field.SetValue(plainCopy, CopyValue(field.GetValue(value), map, depth + 1));
            return plainCopy;
        }
    }
}
