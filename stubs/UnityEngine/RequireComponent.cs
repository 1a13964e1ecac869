// Stand-in for UnityEngine.RequireComponent (Unity engine): AddComponent adds the named components first.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        public RequireComponent(Type requiredComponent) => Types = new[] { requiredComponent };

        public RequireComponent(Type requiredComponent, Type requiredComponent2) =>
            Types = new[] { requiredComponent, requiredComponent2 };

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) =>
            Types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
    }
}
