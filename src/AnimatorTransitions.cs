/*
 * What a map character's animator controller (a missing asset) does: a trigger set on the
 * animator leads, once its clip would have played, to the state named for it.
 */
using UnityEngine;

public class AnimatorTransitions : MonoBehaviour
{
    public string[] Triggers = new string[0];
    public string[] States = new string[0];

    void Update()
    {
        Animator animator = GetComponent<Animator>();
        for (int i = 0; i < Triggers.Length; i++)
            if (animator.GetBool(Triggers[i]))
            {
                animator.ResetTrigger(Triggers[i]);
                animator.Play(States[i]);
            }
    }
}
