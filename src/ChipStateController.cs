/*
 * The states of a chip that has them: a hit plays its destroying and then removes it.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class ChipStateController : MonoBehaviour
{
    AChipBase mChip;

    public void Initialize(AChipBase chip)
    {
        mChip = chip;
    }

    public void Hit(bool force)
    {
        Timing.RunCoroutine(HitRoutine().CancelWith(gameObject));
    }

    IEnumerator<float> HitRoutine()
    {
        yield return Timing.WaitUntilDone(mChip.Destroying().CancelWith(gameObject));
        mChip.SendFinishDestructionEvent();
        if (mChip.chip.destroying)
            Destroy(gameObject);
    }

    /// <summary>
    /// The state the chip takes when it is destroyed by its own generator or self-destructor.
    /// </summary>
    public ChipStateBase DestroyState;
}
