/*
 * Placed on a map location, lists the items that finishing the game awards.
 */
using System;
using UnityEngine;

public class GameFinishAwards : MonoBehaviour {
	[Serializable]
	public class AwardInfo {
		public string itemId;
		public string prefabName;
		public int count;
	}
	public InventoryPrefabItemInfo[] awards;
}
