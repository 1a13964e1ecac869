/*
 * Drives a booster highlight through its Animator's Show and Hide triggers. Hide also starts a
 * coroutine that waits while layer 0 stays in a state tagged Hide or Idle, then destroys the
 * object. An inactive object only gets the trigger and is not destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

public class BoosterBacklight : MonoBehaviour
{
    private Animator mAnimator;

    public string boosterID;

    public Action FinishHidingCallback;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    public void Show()
    {
        mAnimator.SetTrigger("Show");
    }

    public void Hide()
    {
        mAnimator.SetTrigger("Hide");
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(HideRoutine());
        }
    }

    IEnumerator HideRoutine()
    {
        var state = mAnimator.GetCurrentAnimatorStateInfo(0);

        while (state.IsTag("Hide") || state.IsTag("Idle"))
        {
            yield return null;
            state = mAnimator.GetCurrentAnimatorStateInfo(0);
        }
        Destroy(gameObject);
    }
}
