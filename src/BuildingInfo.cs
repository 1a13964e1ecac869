/*
 * Saved state of one map building.
 */
using System;

public class BuildingInfo : ICloneable
{
    public int State { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
