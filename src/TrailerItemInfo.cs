/*
 * Serializable entry pairing an item id with its field portion. The parameterless constructor
 * makes an "Empty" placeholder that NonEmptyItemsInfo filters out, and Clone's shallow copy is
 * independent because the fields are a string and an int.
 */
using System;
using UnityEngine;

[Serializable]
public class TrailerItemInfo
{
    public string ItemId;

    public int FieldPortion;

    public TrailerItemInfo()
    {
        ItemId = "Empty";
        FieldPortion = 0;
    }

    public TrailerItemInfo(string name, int percent)
    {
        ItemId = name;
        FieldPortion = percent;
    }

    public TrailerItemInfo Clone()
    {
        return (TrailerItemInfo)MemberwiseClone();
    }

    public override string ToString()
    {
        return string.Format("[TrailerItemInfo] name - {0}, percent - {1}", ItemId, FieldPortion);
    }
}
