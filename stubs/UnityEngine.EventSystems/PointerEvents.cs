// Stand-in for the Unity EventSystem's pointer click (ExecuteEvents): plain, no raycasts beyond the canvas groups' raycast flags.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    internal static class PointerEvents
    {
        // Down, up and click, each to the nearest object (itself or a parent) that has a handler; then the OnMouse messages.
        public static void Click(GameObject gameObject)
        {
            if (!ReceivesRaycasts(gameObject))
                return;
            Vector3 position = gameObject.transform.position;
            var eventData = new PointerEventData { position = position, button = PointerEventData.InputButton.Left };
            Execute<IPointerDownHandler>(gameObject, handler => handler.OnPointerDown(eventData));
            Execute<IPointerUpHandler>(gameObject, handler => handler.OnPointerUp(eventData));
            Execute<IPointerClickHandler>(gameObject, handler => handler.OnPointerClick(eventData));
            foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
                    if (behaviour.isActiveAndEnabled)
                        Messages.Send(behaviour, message);
        }

        // As the UI raycaster: a CanvasGroup on the object or a parent that blocks no raycasts hides it, up to a group that ignores its parents.
        static bool ReceivesRaycasts(GameObject gameObject)
        {
            for (Transform current = gameObject.transform; current != null; current = current.parent)
            {
                CanvasGroup group = current.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                    continue;
                if (!group.blocksRaycasts)
                    return false;
                if (group.ignoreParentGroups)
                    return true;
            }
            return true;
        }

        static void Execute<T>(GameObject gameObject, Action<T> call)
        {
            for (Transform current = gameObject.transform; current != null; current = current.parent)
            {
                var handlers = new List<T>();
                foreach (Component component in current.gameObject.components)
                    if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                        handlers.Add(handler);
                foreach (T handler in handlers)
                {
                    try
                    {
                        call(handler);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
                if (handlers.Count > 0)
                    return;
            }
        }
    }
}
