/*
 * Fills a popup's award containers with item prefabs built from the awards array, each showing its
 * count and reward sprite. Subclasses set the awards and call SetContent, which also runs again
 * when an orientation change leaves the popup visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class MixAwardPopupBase : MonoBehaviour, IOrientationUpdateListener {
	protected InventoryPrefabItemInfo[] awards;
	public string AwardContainerName;
	public bool includeInactive;

	public void SetContent() {
		if (awards == null) {
			return;
		}
		// An empty container name falls back to "AwardContainer".
		if (string.IsNullOrEmpty(AwardContainerName)) {
			AwardContainerName = "AwardContainer";
		}
		Transform awardContainer = transform.FindDeepChild(AwardContainerName, includeInactive);
		IEnumerable<ItemUIContainer> uiItems = awardContainer.GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "awards");
		ItemSprites.ItemSpriteInfo[] icons = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;
		// startIndex carries over between containers so awards spill over in order: with 5 awards
		// and two containers of ItemsMax 3, the first container gets items 0–2 and the second gets
		// items 3–4.
		int startIndex = 0;
		foreach(ItemUIContainer target in uiItems) {
			int max = target.ItemsMax;
			Transform cont = target.transform;
			if (!cont) {
				continue;
			}
			foreach (Transform child in cont.transform) {
				Destroy(child.gameObject);
			}
			for (int i = startIndex; i<awards.Length && max>0; i++) {
				InventoryPrefabItemInfo awardItem = awards[i];
				GameObject prefab = ContentAssistant.main.GetPrefab(awardItem.ContentName);
				if (!prefab) {
					startIndex++;
					continue;
				}
				startIndex++;
				max--;
				GameObject addItem = Instantiate(prefab, cont.transform);
				Vector3 saveScale = addItem.transform.localScale;
				addItem.transform.localPosition = Vector3.zero;
				addItem.transform.localScale = saveScale;
				// The item ID is used as the name so that SetItemValues can match this child to
				// its award.
				addItem.name = awardItem.ItemID;
				
				TextMeshProUGUI label = addItem.GetComponentInChildren<TextMeshProUGUI>();
				if (label) {
					label.text = awardItem.Count.ToString();
				}
				
				ItemSprites.ItemSpriteInfo icon = icons.FirstOrDefault(x => x.ItemID == awardItem.ItemID);
				if (icon != null) {
					Image img = addItem.transform.FindDeepChild("Icon", true).GetComponent<UnityEngine.UI.Image>();
					img.sprite = icon.SpriteRef;
				}
			}
		}

		// A second pass hides children that match no award and rewrites the counts of the rest by
		// name.
		foreach(ItemUIContainer target in uiItems) {
			target.SetItemValues(awards);
		}
	}

	/// <summary>
	/// Only a popup that is visible rebuilds its content.
	/// </summary>
	public void OrientationChanged(bool visible) {
		if (visible) {
			SetContent();
		}
	}
}
