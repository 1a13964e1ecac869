/*
 * A reward a level gives on the map: the name of the map object it goes to and the prefab that
 * shows it (with its RewardPrefab visuals).
 */
using System;
using UnityEngine;

[Serializable]
public class RewardPrefabInfo
{
    public string Name;
    public GameObject Prefab;
}
