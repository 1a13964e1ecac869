/*
 * A booster a level gives when it is won: the booster's item ID, how many and its icon.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardBoosterPrefabInfo
{
    public string BoosterID;
    public int Quantity;
    public Sprite IconSprite;
}
