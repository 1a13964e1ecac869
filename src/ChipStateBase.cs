/*
 * A state of a chip that has states (a ChipStateController): entering it plays its animation on
 * the chip.
 */
using UnityEngine;

public class ChipStateBase : MonoBehaviour
{
    public string AnimationName;

    public void Initialize(ChipStateController controller)
    {
        FieldObjectAnimation animation = controller.GetComponentInChildren<FieldObjectAnimation>();
        if (animation && !string.IsNullOrEmpty(AnimationName))
            animation.Play(AnimationName);
    }
}
