/*
 * A count per item ID (what a level's session collected, what analytics sums up); an item not held
 * counts 0.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InventoryContainer
{
    public Dictionary<string, int> inventory = new Dictionary<string, int>();

    public int this[string itemId]
    {
        get
        {
            int count;
            return inventory.TryGetValue(itemId, out count) ? count : 0;
        }
        set
        {
            inventory[itemId] = value;
        }
    }
}
