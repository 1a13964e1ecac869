/*
 * The logic of a plain coloured chip: it matches with its colour and a hit destroys it alone.
 */
using System.Collections.Generic;

public class SimpleChip : AChipBase
{
    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        if (!stack.Contains(chip))
            stack.Add(chip);
        return stack;
    }
}
