/*
 * A chip that a generator makes next, before its random ones: its kind, its level and its colour
 * (1-based into the level's colours; 0 for any).
 */
using System;

[Serializable]
public class SlotGeneratorChipSettings
{
    public string chip = "SimpleChip";
    public int chip_level = 1;
    public int color_id;
}
