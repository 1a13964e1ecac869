/*
 * The icons of the inventory items, one per item ID. It sits on the content prefab
 * "RewardItemSprites"; popups that list awards or prices look up each item's icon here.
 */
using System;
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
}
