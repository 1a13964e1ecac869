/*
 * Sits on a reward's picture and plays its idle clip on the first Animation under it once the
 * picture is shown in a popup or cloud; a picture without an Animation stays still.
 */
using UnityEngine;

public class RewardAnimator : MonoBehaviour
{
    public string IdleAnimation = "Idle";

    public void PlayIdleAnimation()
    {
        Animation animation = GetComponentInChildren<Animation>();
        if (animation)
        {
            animation.Play(IdleAnimation);
        }
    }
}
