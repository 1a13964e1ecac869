/*
 * Shows only the children whose names match an item ID, ignoring case, and writes that item's
 * count into the child's label.
 */
using System;
using System.Linq;
using UnityEngine;
using TMPro;

public class ItemUIContainer : MonoBehaviour {
	public string Key;
	public int ItemsMax;

	public void SetItemValues(InventoryItemInfo[] items) {
		foreach(Transform child in transform) {
			// Every child is hidden first, so children with no matching item stay hidden; when IDs
			// repeat, the first match is used.
			child.gameObject.SetActive(false);
			InventoryItemInfo item = items.FirstOrDefault(x => x.ItemID.ToLower() == child.name.ToLower());
			if (item != null) {
				child.gameObject.SetActive(true);
				TextMeshProUGUI label = child.GetComponentInChildren<TextMeshProUGUI>();
				if (label) {
					label.text = item.Count.ToString();
				}
			}
		}
	}
}
