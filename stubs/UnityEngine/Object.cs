// Stand-in for UnityEngine.Object (Unity engine): plain, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;

        int instanceId = nextInstanceId++;
        string objectName = "";
        internal bool isDestroyed;

        public string name
        {
            get => GetObjectName();
            set => SetObjectName(value);
        }

        internal virtual string GetObjectName() => objectName;
        internal virtual void SetObjectName(string value) => objectName = value;
        public int GetInstanceID() => instanceId;
        internal void TakeNewInstanceId() => instanceId = nextInstanceId++;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object otherObject ? this == otherObject : other == null && isDestroyed;
        public override int GetHashCode() => instanceId;
        static bool IsNull(Object target) => (object)target == null || target.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object target) => !IsNull(target);
        public static void Destroy(Object target) => Destroy(target, 0f);

        public static void Destroy(Object target, float delay)
        {
            if (!IsNull(target))
                EngineHost.ScheduleDestroy(target, delay);
        }

        public static void DestroyImmediate(Object target) => Lifecycle.DestroyNow(target);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, so assets are destroyed either way,
        /// unlike Unity, which refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object target, bool allowDestroyingAssets) => Lifecycle.DestroyNow(target);

        public static Object Instantiate(Object original) =>
            ObjectCloner.Clone(original, null, false, null);

        public static Object Instantiate(Object original, Transform parent) =>
            ObjectCloner.Clone(original, parent, false, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            ObjectCloner.Clone(original, null, false, (position, rotation));

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            ObjectCloner.Clone(original, parent, false, (position, rotation));

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Instantiate((Object)original, parent, instantiateInWorldSpace);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        public static Object FindObjectOfType(Type type, bool includeInactive = false)
        {
            foreach (Object found in EngineHost.FindObjects(type, includeInactive))
                return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var result = new List<T>();
            foreach (Object found in EngineHost.FindObjects(typeof(T), includeInactive))
                result.Add((T)found);
            return result.ToArray();
        }
    }
}
