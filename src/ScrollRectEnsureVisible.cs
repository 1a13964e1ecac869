/*
 * Scrolls its scroll view so that an item stands at the view's centre.
 */
using System;
using UnityEngine;

public class ScrollRectEnsureVisible : MonoBehaviour
{
    /// <summary>
    /// The content that scrolls; the item's parent when not set.
    /// </summary>
    public RectTransform content;

    public void CenterOnItem(RectTransform item, Action finished = null)
    {
        Transform scrolled = content ? content : item.parent;
        scrolled.position += transform.position - item.position;
        if (finished != null)
            finished();
    }
}
