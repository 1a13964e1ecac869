// Stand-in for the Unity player's engine loop (host-only API, not Unity's): scene roots, frames, input feed. Plain, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object target, double due)> pendingDestroys = new List<(Object, double)>();

        public static TextWriter Output { get; set; } = Console.Out;
        public static TimeSpan ClockOffset { get; set; }
        public static DateTime UtcNow => DateTime.UtcNow + ClockOffset;

        public static IReadOnlyList<GameObject> Roots => roots.AsReadOnly();

        internal static bool BeforeEndOfFrame { get; private set; }

        public static void Reset()
        {
            foreach (GameObject root in roots)
                Lifecycle.Drop(root);
            roots.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            CoroutineScheduler.Reset();
            InvokeScheduler.Reset();
            MEC.Timing.Reset();
            Input.Reset();
            Time.Reset();
            PlayerPrefs.Unload();
            Resources.Reset();
            Screen.Reset();
        }

        public static void Frame()
        {
            BeforeEndOfFrame = true;
            Time.Advance();
            Input.BeginFrame();
            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in current)
                if (IsRunning(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    if (Messages.Send(behaviour, "Start") is System.Collections.IEnumerator routine)
                        behaviour.StartCoroutine(routine);
                }
            SendMouseOver(current);
            SendToRunning(current, "Update");
            CoroutineScheduler.ResumeDue();
            MEC.Timing.RunSegment();
            SendToRunning(behaviours.ToArray(), "LateUpdate");
            BeforeEndOfFrame = false;
            CoroutineScheduler.ResumeEndOfFrame();
            DestroyDue();
            InvokeScheduler.RunDue();
            Input.EndFrame();
            behaviours.RemoveAll(behaviour => behaviour.isDestroyed);
        }

        // OnMouseOver, each frame, to the behaviours of the first object whose enabled collider holds the pointer (screen and world map 1:1).
        static void SendMouseOver(MonoBehaviour[] current)
        {
            // Unlike Unity, which casts a ray from the camera and sends OnMouseOver for the
            // collider hit nearest, this takes behaviours in registration order, skips any whose
            // type has no OnMouseOver method, and checks only the first Collider2D on that
            // behaviour's object.
            Vector2 point = Input.mousePosition;
            foreach (MonoBehaviour behaviour in current)
                if (IsRunning(behaviour) && Messages.Find(behaviour.GetType(), "OnMouseOver") != null)
                {
                    Collider2D collider = behaviour.GetComponent<Collider2D>();
                    if (collider != null && collider.enabled && collider.OverlapPoint(point))
                    {
                        foreach (MonoBehaviour receiver in behaviour.GetComponents<MonoBehaviour>())
                            if (IsRunning(receiver))
                                Messages.Send(receiver, "OnMouseOver");
                        return;
                    }
                }
        }

        static bool IsRunning(MonoBehaviour behaviour) => !behaviour.isDestroyed && behaviour.isActiveAndEnabled;

        // A behaviour enabled during this frame's updates waits for the next frame, as in Unity.
        static void SendToRunning(MonoBehaviour[] current, string message)
        {
            foreach (MonoBehaviour behaviour in current)
                if (behaviour.started && IsRunning(behaviour) && behaviour.enabledFrame != Time.frameCount)
                    Messages.Send(behaviour, message);
        }

        // Frames until that much (unscaled) game time has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameLength - 1e-3);
            for (int frame = 0; frame < frames; frame++)
                Frame();
        }

        public static GameObject Find(string path)
        {
            string[] steps = path.Trim('/').Split('/');
            GameObject root = roots.Find(candidate => candidate.name == steps[0]);
            if (root == null || steps.Length == 1)
                return root;
            Transform found = root.transform.Find(string.Join("/", steps, 1, steps.Length - 1));
            return found == null ? null : found.gameObject;
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name, true, false);
        // The fields stay null, as an empty field is in Unity, on the behaviour and its clones.
        public static void LeaveEmpty(MonoBehaviour behaviour, params string[] fields) => behaviour.leftEmpty = fields;
        public static void Click(GameObject gameObject) => PointerEvents.Click(gameObject);
        public static void KeyDown(KeyCode key) => Input.FeedKey(key);
        public static void MouseDown(Vector3 position) => Input.FeedMouse(position, true, false);
        public static void MouseMove(Vector3 position) => Input.FeedMouse(position, false, false);
        public static void MouseUp(Vector3 position) => Input.FeedMouse(position, false, true);

        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (IsRunning(behaviour))
                    Messages.Send(behaviour, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void AddRoot(GameObject gameObject)
        {
            if (!gameObject.isPrefabAsset && !gameObject.isUnderConstruction && !gameObject.isDestroyed
                && gameObject.transform.parentTransform == null && !roots.Contains(gameObject))
                roots.Add(gameObject);
        }

        internal static void RemoveRoot(GameObject gameObject) => roots.RemoveAll(root => ReferenceEquals(root, gameObject));

        internal static void MoveRoot(GameObject gameObject, int index)
        {
            if (roots.RemoveAll(root => ReferenceEquals(root, gameObject)) == 0)
                return;
            roots.Insert(Math.Clamp(index, 0, roots.Count), gameObject);
        }

        internal static List<Transform> RootTransforms() => roots.ConvertAll(root => root.transform);
        internal static void Register(MonoBehaviour behaviour) => behaviours.Add(behaviour);

        internal static void ScheduleDestroy(Object target, float delay) =>
            pendingDestroys.Add((target, Time.timeAsDouble + delay));

        static void DestroyDue()
        {
            Predicate<(Object target, double due)> isDue = entry => Time.timeAsDouble + 1e-5 >= entry.due;
            List<(Object target, double due)> due = pendingDestroys.FindAll(isDue);
            pendingDestroys.RemoveAll(isDue);
            foreach ((Object target, double due) entry in due)
                Lifecycle.DestroyNow(entry.target);
        }

        // Every scene object, depth first in root order (active or not).
        internal static IEnumerable<GameObject> LiveObjects()
        {
            var stack = new Stack<Transform>();
            for (int index = roots.Count - 1; index >= 0; index--)
                stack.Push(roots[index].transform);
            while (stack.Count > 0)
            {
                Transform current = stack.Pop();
                yield return current.gameObject;
                for (int index = current.children.Count - 1; index >= 0; index--)
                    stack.Push(current.children[index]);
            }
        }

        // Active scene objects and components of the type, as FindObjectsOfType gives them.
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (GameObject gameObject in new List<GameObject>(LiveObjects()))
            {
                if (!includeInactive && !gameObject.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(gameObject))
                    yield return gameObject;
                foreach (Component component in gameObject.components.ToArray())
                    if (type.IsInstanceOfType(component))
                        yield return component;
            }
        }
    }
}
