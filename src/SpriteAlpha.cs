/*
 * Gives every SpriteRenderer under the object the same alpha. Sprites do not follow a UI
 * group's fade, so a sprite shown in a UI page carries this: a change of Alpha is applied at the
 * end of the frame, and ForceUpdateAlpha applies it at once, to sprites added since too.
 */
using UnityEngine;

public class SpriteAlpha : MonoBehaviour
{
    public float Alpha = 1f;

    private float mAppliedAlpha = -1f;

    void LateUpdate()
    {
        if (Alpha != mAppliedAlpha)
        {
            ForceUpdateAlpha();
        }
    }

    public void ForceUpdateAlpha()
    {
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
        {
            Color color = sprite.color;
            color.a = Alpha;
            sprite.color = color;
        }
        mAppliedAlpha = Alpha;
    }
}
