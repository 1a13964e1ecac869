/*
 * A sugar drop: a chip that no match takes; live_count is how many are on the field.
 */
using System.Collections.Generic;

public class SugarChip : AChipBase
{
    public static int live_count;

    void Awake()
    {
        live_count++;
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
