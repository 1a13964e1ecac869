/*
 * A sugar drop (chip type Sugar): a chip that no match takes and nothing crushes (its chip is not
 * destroyable); live_count is how many are on the field. Once it rests in a bottom slot
 * (sugarDropSlot) it drops: it leaves the field and counts toward the goal.
 */
using System.Collections.Generic;
using UnityEngine;

public class SugarChip : AChipBase
{
    public static int live_count;

    void Awake()
    {
        live_count++;
    }

    void Update()
    {
        if (!chip.slot || !chip.slot.sugarDropSlot || chip.IsMoving || chip.busy || chip.destroying)
            return;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Sugar drop {0} leaves the field", chip.slot.coord);
        chip.destroyable = true;
        chip.DestroyChip();
    }

    void OnDestroy()
    {
        live_count--;
    }

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        return stack;
    }
}
