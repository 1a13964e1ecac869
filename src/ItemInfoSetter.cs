/*
 * Marks a slot of a popup's award or price list with the item it stands for; the popup shows the
 * slots whose item the building gives or asks for and writes the count into them.
 */
using UnityEngine;

public class ItemInfoSetter : MonoBehaviour
{
    public InventoryItemInfo ItemInfo = new InventoryItemInfo();
}
