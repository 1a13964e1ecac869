/*
 * The field's animated moves: a chip taken through a teleport, a blast that throws chips off their slots.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class AnimationAssistant : MonoBehaviour
{
    public static AnimationAssistant main;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// The chip fades out at its teleport's entry for inTime, stands in the exit slot and fades in
    /// there for outTime; it is busy all the while.
    /// </summary>
    public void TeleportChip(Chip chip, Slot target, float inTime, float outTime)
    {
        Timing.RunCoroutine(TeleportRoutine(chip, target, inTime, outTime).CancelWith(chip.gameObject));
    }

    IEnumerator<float> TeleportRoutine(Chip chip, Slot target, float inTime, float outTime)
    {
        chip.busy = true;
        Slot from = chip.slot;
        yield return Timing.WaitForSeconds(inTime);
        target.chip = chip;
        chip.transform.position = target.transform.position;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Teleport {0} -> {1}: {2}", from.coord, target.coord, chip.name);
        yield return Timing.WaitForSeconds(outTime);
        chip.busy = false;
    }

    /// <summary>
    /// A blast at center: each free chip within radius is thrown off its slot, the harder the
    /// nearer (force per second, for one frame), and falls back to it.
    /// </summary>
    public void Explode(Vector3 center, float radius, float force)
    {
        foreach (Slot slot in Slot.all.Values)
        {
            if (!slot.chip || slot.chip.busy)
                continue;
            Vector3 offset = slot.chip.transform.position - center;
            if (offset.magnitude == 0 || offset.magnitude > radius)
                continue;
            slot.chip.transform.position += offset.normalized * (1 - offset.magnitude / radius) * force * Time.deltaTime;
        }
    }
}
