// Stand-in for UnityEngine.GameObject (Unity engine): plain, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefabAsset;
        internal bool isUnderConstruction;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            EngineHost.AddRoot(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool isPrefabAsset, bool isUnderConstruction)
        {
            this.name = name;
            this.isPrefabAsset = isPrefabAsset;
            this.isUnderConstruction = isUnderConstruction;
            var transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public string tag
        {
            get => tagValue;
            set => tagValue = value;
        }

        /// <summary>
        /// Any int is stored here, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return activeSelfValue && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool wasActive = Lifecycle.IsLiveAndActive(this);
            activeSelfValue = value;
            Lifecycle.AfterActivityChange(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
                if (type.IsInstanceOfType(component))
                    return component;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in components)
                if (component is T found)
                    result.Add(found);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(GameObject current, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !current.activeInHierarchy)
                return;
            result.AddRange(current.GetComponents<T>());
            foreach (Transform child in current.transform.children.ToArray())
                CollectInChildren(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (!current.gameObject.activeInHierarchy)
                    continue;
                T found = current.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public void SendMessage(string methodName, SendMessageOptions options) =>
            Messages.SendMessage(this, methodName, null, options);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Messages.SendMessage(this, methodName, value, options);

        /// <summary>
        /// A leading slash is trimmed, so "/Hand" also matches a Hand that has a parent, unlike
        /// Unity, where a leading slash finds only a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] steps = name.Trim('/').Split('/');
            foreach (GameObject candidate in EngineHost.LiveObjects())
            {
                if (candidate.name != steps[0] || !candidate.activeInHierarchy)
                    continue;
                if (steps.Length == 1)
                    return candidate;
                Transform found = candidate.transform.Find(string.Join("/", steps, 1, steps.Length - 1));
                if (found != null && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, and so null from
        /// FindGameObjectWithTag, unlike Unity, which throws for a tag missing from its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (GameObject candidate in EngineHost.LiveObjects())
                if (candidate.tagValue == tag && candidate.activeInHierarchy)
                    result.Add(candidate);
            return result.ToArray();
        }
    }
}
