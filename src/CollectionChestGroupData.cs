/*
 * Saved chest state of one set; Clone makes a shallow copy.
 */
using System;

public class CollectionChestGroupData : ICloneable
{
    public CollectionGroupState State { get; set; }

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
