/*
 * Defuses every time bomb found by the attached TargetSelectorBase once the session is playing:
 * for each, the Launcher sends a NuclearBombUI object, and on arrival the bomb's sectors blink,
 * the chip is destroyed and the slot's block is crushed. The routine does not wait for the
 * flights; it releases CriticalOperation, reports success and destroys the booster straight away.
 */
using Berry.Utils;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class ZXSUBoosterNuclearBomb : SUBoosterBase
{
    // рабочая область индексации игрового поля
    private List<Slot> mTargets = new List<Slot>();

    protected override void BoosterActivation()
    {
        Timing.RunCoroutine(BoosterRoutine().CancelWith(gameObject));
    }

    private IEnumerator<float> BoosterRoutine()
    {
        while (!SessionAssistant.main.isPlaying)
        {
            yield return 0;
        }
        SessionAssistant.main.CriticalOperation = true;

        TargetSelectorBase targetSelector = this.GetComponent<TargetSelectorBase>();

        mTargets.Clear();
        mTargets = targetSelector.FindSlots();

        foreach (var targetSlot in mTargets)
        {
            if (Launcher != null)
            {
                targetSlot.Freezed = false;
                // Each found slot must hold a chip whose logic is a TimeBomb for this cast to
                // succeed.
                TimeBomb tb = (TimeBomb)targetSlot.chip.logic;
                Launcher.MoveUIToFieldObject("NuclearBombUI", tb, () =>
                    {
                        Timing.RunCoroutine(SafeDeactivation(tb).CancelWith(tb.gameObject));
                        FieldAssistant.main.BlockCrush(targetSlot.coord, false, DestroyByWho.Booster);
                    });
                    
            }
        }
        SessionAssistant.main.CriticalOperation = false;
        ItemCounter.RefreshAll();
        BoosterSuccess();
        Destroy(gameObject);
    }

    private IEnumerator<float> SafeDeactivation(TimeBomb chipItem)
    {
        // Both coroutines are tied to the bomb's GameObject, so the blink stops and the chip is
        // not destroyed here if the bomb disappears first.
        yield return Timing.WaitUntilDone(
            TurnOffTimeBomb(chipItem).
                CancelWith(chipItem.gameObject));
        chipItem.GetComponent<Chip>().DestroyChip();
    }

    private IEnumerator<float> TurnOffTimeBomb(TimeBomb timeBomb)
    {
        Transform bombSectors = timeBomb.transform.FindDeepChild("BombSectors", true);
        bool trigger = true;
        // Five steps of 0.2 s toggle the sectors on, off, on, off, on, so they end visible after
        // about one second.
        for (int i = 0; i <= 4; i++)
        {
            foreach (Transform child in bombSectors)
            {
                child.gameObject.SetActive(trigger);
            }
            trigger = !trigger;
            yield return Timing.WaitForSeconds(0.2f);
        }
        yield return 0;
    }
}
