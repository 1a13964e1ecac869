/*
 * An inventory item and its count.
 */
using System;

[Serializable]
public class InventoryItemInfo
{
    public string ItemID;
    public int Count;
}
