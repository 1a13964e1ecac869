/*
 * Inspector-set definition of one collection set: name, reward items and panel background.
 */
using UnityEngine;

[System.Serializable]
public class CollectionChestGroupInfo
{
    public string GroupName;

    public InventoryPrefabItemInfo[] RewardItems;

    public Color BackColor;

    public  Sprite BackSprite;

    [HideInInspector]
    public Building[] buildings;
}
