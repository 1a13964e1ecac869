/*
 * Saved state of one map building.
 */
using System;

public class BuildingInfo : ICloneable
{
    public int State { get; set; }
    /// <summary>
    /// The upgrade level of a mine.
    /// </summary>
    public int UpgradeLevel { get; set; }
    /// <summary>
    /// The building's quest is done.
    /// </summary>
    public bool Completed { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
