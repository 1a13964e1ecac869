/*
 * Inventory item info that carries one tutorial type id.
 */
using System;

[Serializable]
public class TutorialTypeInfo : InventoryItemInfo
{
    public string TutorialTypeId;

}
