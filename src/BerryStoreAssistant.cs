/*
 * The store's list of inventory items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BerryStoreAssistant : MonoBehaviour
{
    public static BerryStoreAssistant main;

    public List<ItemInfo> items = new List<ItemInfo>();

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Null for an id the store does not know.
    /// </summary>
    public ItemInfo GetItemByID(string id)
    {
        return items.Find(x => x.id == id);
    }

    [Serializable]
    public class ItemInfo
    {
        public string id;
        /// <summary>
        /// A global item has one count for all maps.
        /// </summary>
        public bool isGlobal;
        public StoreItemType type;
    }
}
