/*
 * The crush of the whole field after a mix: the frozen objects are crushed ring by ring from the
 * mix's slot outward.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public class MixEffectArmageddon : MonoBehaviour
{
    public static IEnumerator<float> CrushFreezedObjectsRoutine(List<FieldObject> targets, int2 center, string jamType, float ringDelay)
    {
        // Targets without a slot are dropped, and the rest are crushed ring by ring, nearest
        // first. For example, with the centre at (3,3), slot (5,2) is ring 2.
        foreach (var ring in targets.Where(x => x && x.GetSlot()).GroupBy(x => Ring(x.GetSlot().coord, center)).OrderBy(x => x.Key).ToList())
        {
            foreach (FieldObject target in ring)
            {
                // A target destroyed during an earlier ring's wait is skipped.
                if (!target)
                    continue;
                Slot slot = target.GetSlot();
                target.destroying = false;
                Jam.JamIt(slot, jamType);
                AChipBase chip = target as AChipBase;
                if (chip)
                {
                    chip.chip.busy = false;
                    chip.chip.jamType = jamType;
                    chip.SetScoreForShow(DestroyByWho.BombExplotion);
                }
                target.Hit(true);
            }
            // The wait also follows the last ring, so the routine ends ringDelay after the
            // outermost ring is hit.
            yield return Timing.WaitForSeconds(ringDelay);
        }
    }

    static int Ring(int2 coord, int2 center)
    {
        // This is Chebyshev distance, so all eight slots around the centre, diagonals included,
        // are ring 1.
        return Mathf.Max(Mathf.Abs(coord.x - center.x), Mathf.Abs(coord.y - center.y));
    }
}
