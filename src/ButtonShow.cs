/*
 * Plays a button's Show animation and then marks it Active. The MEC coroutine waits one frame so
 * the animator can enter the Show state, then polls until that tagged state ends.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonShow : MonoBehaviour
{
    private Animator mAnimator;
    private bool _hidden;

    private void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    public void PlayShow()
    {
        mAnimator.SetBool("Active", false);
        mAnimator.SetTrigger("Show");
        Timing.RunCoroutine(ShowRoutine());
    }

    IEnumerator<float> ShowRoutine()
    {
        yield return Timing.WaitForOneFrame;
        AnimatorStateInfo state = mAnimator.GetCurrentAnimatorStateInfo(0);

        // If the Show state has not been entered after one frame, Active is set at once.
        while (state.IsTag("Show"))
        {
            yield return 0;
            state = mAnimator.GetCurrentAnimatorStateInfo(0);
        }

        mAnimator.SetBool("Active", true);

    }

    public void SetActiveAnim()
    {
        mAnimator.SetBool("Active", true);
    }

    public void HideImmediately()
    {
        mAnimator.SetBool("Active", false);
        mAnimator.SetTrigger("Hidden");
    }


}
