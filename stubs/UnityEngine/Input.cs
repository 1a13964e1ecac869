// Stand-in for UnityEngine.Input (Unity engine): the keys and mouse button 0 that EngineHost feeds for a frame, plain.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static bool pendingMouseDown, pendingMouseUp, mouseDown, mouseUp, mouseHeld;

        public static Vector3 mousePosition { get; private set; }

        // A mouse is the pointer here, so no touches are reported (as on a desktop player).
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        /// <summary>
        /// True only in the frame the key was fed, unlike Unity, where GetKey holds every frame the
        /// key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => frameKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => frameKeys.Contains(key);
        /// <summary>
        /// Buttons other than 0 always give false here; Unity also reports 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        internal static void FeedKey(KeyCode key) => pendingKeys.Add(key);

        internal static void FeedMouse(Vector3 position, bool down, bool up)
        {
            mousePosition = position;
            pendingMouseDown |= down;
            pendingMouseUp |= up;
        }

        internal static void BeginFrame()
        {
            frameKeys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            mouseDown = pendingMouseDown;
            mouseUp = pendingMouseUp;
            mouseHeld = (mouseHeld || mouseDown) && !mouseUp;
            pendingMouseDown = pendingMouseUp = false;
        }

        internal static void EndFrame()
        {
            frameKeys.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            EndFrame();
            pendingKeys.Clear();
            pendingMouseDown = pendingMouseUp = mouseHeld = false;
            mousePosition = Vector3.zero;
        }
    }
}
