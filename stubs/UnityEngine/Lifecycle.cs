// Stand-in for the Unity engine's object lifecycle (Awake, OnEnable, OnDisable, OnDestroy): plain, no rendering.
using System;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        // In the scene: not destroyed, not part of a prefab asset, not a clone still being built.
        public static bool IsLive(GameObject gameObject)
        {
            if (gameObject.isDestroyed)
                return false;
            GameObject root = gameObject.transform.root.gameObject;
            return !root.isPrefabAsset && !root.isUnderConstruction;
        }

        public static bool IsLiveAndActive(GameObject gameObject) => IsLive(gameObject) && gameObject.activeInHierarchy;

        public static void AfterActivityChange(GameObject gameObject, bool wasActive)
        {
            bool isActive = IsLiveAndActive(gameObject);
            if (isActive != wasActive)
                Propagate(gameObject, isActive);
        }

        static void Propagate(GameObject gameObject, bool active)
        {
            foreach (Component component in gameObject.components.ToArray())
                if (component is MonoBehaviour behaviour)
                {
                    if (active)
                        Activate(behaviour);
                    else
                        Deactivate(behaviour);
                }
            foreach (Transform child in gameObject.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, active);
        }

        static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.isDestroyed || !IsLiveAndActive(behaviour.gameObject))
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Placeholders.Fill(behaviour);
                EngineHost.Register(behaviour);
                Messages.Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableSent && !behaviour.isDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableSent = true;
                behaviour.enabledFrame = Time.frameCount;
                Messages.Send(behaviour, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.activeInHierarchy && IsLive(behaviour.gameObject))
                return;
            Disable(behaviour);
            CoroutineScheduler.Stop(behaviour, coroutine => true);
        }

        static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.enableSent)
                return;
            behaviour.enableSent = false;
            Messages.Send(behaviour, "OnDisable");
        }

        public static void AfterEnabledChange(MonoBehaviour behaviour)
        {
            if (behaviour.enabled)
                Activate(behaviour);
            else
                Disable(behaviour);
        }

        public static Component AddComponent(GameObject gameObject, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? ToRectTransform(gameObject) : gameObject.transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in require.Types)
                    if (required != null && gameObject.GetComponent(required) == null)
                        gameObject.AddComponent(required);
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(gameObject);
            gameObject.components.Add(component);
            if (component is MonoBehaviour behaviour && IsLiveAndActive(gameObject))
                Activate(behaviour);
            return component;
        }

        public static RectTransform ToRectTransform(GameObject gameObject)
        {
            Transform old = gameObject.transform;
            if (old is RectTransform existing)
                return existing;
            var rect = new RectTransform();
            rect.Attach(gameObject);
            rect.CopyLocalFrom(old);
            rect.parentTransform = old.parentTransform;
            rect.children = old.children;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
            foreach (Transform child in rect.children)
                child.parentTransform = rect;
            gameObject.components[0] = rect;
            old.isDestroyed = true;
            return rect;
        }

        /// <summary>
        /// Takes effect at once, as Unity's DestroyImmediate does; Unity's Destroy waits until
        /// after the current Update loop.
        /// </summary>
        public static void DestroyNow(Object target)
        {
            if (target == null)
                return;
            if (target is GameObject gameObject)
            {
                DestroyTree(gameObject);
                Transform parent = gameObject.transform.parentTransform;
                if (parent != null)
                    parent.children.RemoveAll(child => ReferenceEquals(child, gameObject.transform));
                else
                    EngineHost.RemoveRoot(gameObject);
            }
            else if (target is Transform)
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                    Retire(behaviour);
                component.isDestroyed = true;
                component.gameObject.components.RemoveAll(other => ReferenceEquals(other, component));
            }
            else
                target.isDestroyed = true;
        }

        static void DestroyTree(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
                if (component is MonoBehaviour behaviour)
                    Retire(behaviour);
            foreach (Transform child in gameObject.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component component in gameObject.components)
                component.isDestroyed = true;
            gameObject.isDestroyed = true;
        }

        static void Retire(MonoBehaviour behaviour)
        {
            Disable(behaviour);
            CoroutineScheduler.Stop(behaviour, coroutine => true);
            InvokeScheduler.Cancel(behaviour, null);
            if (behaviour.awoken)
                Messages.Send(behaviour, "OnDestroy");
        }

        // Marks a whole hierarchy destroyed without messages (EngineHost.Reset).
        public static void Drop(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children)
                Drop(child.gameObject);
            foreach (Component component in gameObject.components)
                component.isDestroyed = true;
            gameObject.isDestroyed = true;
        }
    }
}
