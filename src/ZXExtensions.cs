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
}
