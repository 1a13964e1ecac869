/*
 * The icons of the inventory items, one per item ID. It sits on the content prefab
 * "RewardItemSprites"; popups that list awards or prices look up each item's icon here.
 */
using System;
using System.Linq;
using UnityEngine;

public class ItemSprites : MonoBehaviour
{
    [Serializable]
    public class ItemSpriteInfo
    {
        public string ItemID;
        public Sprite SpriteRef;
    }

    public ItemSpriteInfo[] Sprites = new ItemSpriteInfo[0];

    /// <summary>
    /// The icon of an item ID from the content's RewardItemSprites; null when it has none.
    /// </summary>
    public static Sprite FindSprite(string itemId)
    {
        ItemSpriteInfo info = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites.FirstOrDefault(x => x.ItemID == itemId);
        return info != null ? info.SpriteRef : null;
    }
}
