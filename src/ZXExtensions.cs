/*
 * Extension helpers for scene objects.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ZXExtensions
{
    /// <summary>
    /// The nearest descendant with that name, searched level by level; inactive ones only when
    /// includeInactive is set. Null when there is none.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name, bool includeInactive = false)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            foreach (Transform child in queue.Dequeue())
            {
                if (!includeInactive && !child.gameObject.activeSelf)
                    continue;
                if (child.name == name)
                    return child;
                queue.Enqueue(child);
            }
        }
        return null;
    }

    public static void ActivateAllChilds(this Transform parent, bool active)
    {
        foreach (Transform child in parent)
            child.gameObject.SetActive(active);
    }

    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
            child.gameObject.SetLayerRecursively(layer);
    }

    /// <summary>
    /// The time as minutes and seconds ("05:09"), with hours in front when there are any.
    /// </summary>
    public static string ToShortString(this System.TimeSpan time)
    {
        return time.TotalHours >= 1 ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds) : string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Shows or hides the renderers of that type on the component's object (and its children).
    /// </summary>
    public static void EnableRenderers<T>(this Component component, bool enable, bool includeChildren) where T : Renderer
    {
        T[] renderers = includeChildren ? component.GetComponentsInChildren<T>(true) : component.GetComponents<T>();
        foreach (T renderer in renderers)
            renderer.enabled = enable;
    }
}
