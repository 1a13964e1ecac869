/*
 * Named, serializable group of trailer items tied to a LevelsRange text. NonEmptyItemsInfo builds
 * a fresh array on each read and skips "Empty" placeholder entries. Exists searches that array
 * linearly by id, so placeholders never count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrailerGroupItemInfo
{
    public string Name;

    public List<TrailerItemInfo> TrailerItemInfoArray;

    public string LevelsRange;

    public TrailerGroupItemInfo()
    {
        Name = "NewGroup";
    }

    public TrailerGroupItemInfo(string name)
    {
        Name = name;
    }

    public TrailerItemInfo[] NonEmptyItemsInfo
    {
        get
        {
            return TrailerItemInfoArray.FindAll(x => x.ItemId != "Empty").ToArray();
        }
    }

    public bool Exists(string itemName)
    {
        return NonEmptyItemsInfo.FirstOrDefault(x => x.ItemId == itemName) != null;
    }
}
