/*
 * A line bomb (chip type HLineBomb or VLineBomb): a coloured chip that matches like any other and,
 * when crushed, crushes every other chip and hits every block of its row (HLineBomb) or column
 * (VLineBomb). The bombs it reaches go off in turn; each chip it crushes scores as a bomb's.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineBomb : IRealBomb
{
    public override IEnumerator<float> Destroying()
    {
        Slot own = chip.slot;
        if (own)
            DebugHelper.LogFormat(DebugName.ChipDestroying, "{0} {1} goes off", chip.chipType, own.coord);
        foreach (Slot slot in GetDangeredSlots(new List<Slot>(), own))
            if (slot != own)
                Crush(slot);
        yield break;
    }

    /// <summary>
    /// The slots of the bomb's row or column through targetSlot (its own slot by default).
    /// </summary>
    public override List<Slot> GetDangeredSlots(List<Slot> stack, Slot targetSlot)
    {
        if (targetSlot == null)
            targetSlot = chip.slot;
        if (!targetSlot)
            return stack;
        bool horizontal = chip.chipType == "HLineBomb";
        stack.AddRange(Slot.all.Values.Where(x => (horizontal ? x.coord.y == targetSlot.coord.y : x.coord.x == targetSlot.coord.x) && !stack.Contains(x)));
        return stack;
    }

    void Crush(Slot slot)
    {
        FieldAssistant.main.JellyCrush(slot.coord);
        if (slot.block)
        {
            FieldAssistant.main.BlockCrush(slot.coord, false, DestroyByWho.BombExplotion);
            return;
        }
        if (!slot.chip)
            return;
        Chip target = slot.chip;
        target.jamType = chip.jamType;
        target.logic.SetScoreForShow(DestroyByWho.BombExplotion);
        if (target.destroyable && !target.destroying)
            target.logic.ShowScore();
        target.DestroyChip();
    }

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        if (!stack.Contains(chip))
            stack.Add(chip);
        return stack;
    }
}
