/*
 * An inventory item, its count and the name of the prefab that shows it.
 */
using System;

[Serializable]
public class InventoryPrefabItemInfo : InventoryItemInfo
{
    public string ContentName;
}
