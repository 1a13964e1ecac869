// Stand-in for the Unity engine's message calls (Awake, Update, SendMessage ...) found by reflection: plain, no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo> byName = new Dictionary<(Type, string), MethodInfo>();

        // The parameterless method of that name, private ones and base classes' too.
        public static MethodInfo Find(Type type, string name) => Lookup(messages, type, name, 0);

        // The first method of that name with at most one parameter.
        public static MethodInfo FindByName(Type type, string name) => Lookup(byName, type, name, 1);

        static MethodInfo Lookup(Dictionary<(Type, string), MethodInfo> cache, Type type, string name, int maxParameters)
        {
            if (cache.TryGetValue((type, name), out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type current = type; current != null && found == null; current = current.BaseType)
                foreach (MethodInfo method in current.GetMethods(Declared))
                    if (method.Name == name && method.GetParameters().Length <= maxParameters && !method.ContainsGenericParameters)
                    {
                        found = method;
                        break;
                    }
            cache[(type, name)] = found;
            return found;
        }

        public static object Send(MonoBehaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            return method == null ? null : Call(target, method, null);
        }

        public static object Call(object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
            catch (ArgumentException exception)
            {
                Debug.LogException(exception);
            }
            return null;
        }

        public static void SendMessage(GameObject gameObject, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component component in gameObject.components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour))
                    continue;
                MethodInfo method = FindByName(behaviour.GetType(), name);
                if (method == null)
                    continue;
                received = true;
                object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
                Call(behaviour, method, arguments);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
