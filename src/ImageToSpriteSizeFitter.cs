/*
 * Gives a UI copy of a field object the object's size on the screen.
 */
using UnityEngine;

public class ImageToSpriteSizeFitter : MonoBehaviour
{
    /// <summary>
    /// The screen size of one unit of the field.
    /// </summary>
    public float PixelsPerUnit = 100f;

    public void FitSize(RectTransform target)
    {
        if (target)
            target.sizeDelta = new Vector2(transform.localScale.x, transform.localScale.y) * PixelsPerUnit;
    }
}
