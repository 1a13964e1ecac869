/*
 * Holds a stage number; Clone returns a shallow member-wise copy.
 */
using System;

public class LevelInfo : ICloneable
{
    public int Stage { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
