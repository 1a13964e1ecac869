/*
 * Saved state of one collection card; Clone makes a shallow copy.
 */
using System;

public class CollectionItemData : ICloneable
{
    public CollectionItemCardState State { get; set; }

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
