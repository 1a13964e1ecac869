/*
 * Shows the rewards of the collection group named CurrGroupName on the current location's chest
 * map; set the name first, then call UpdateContent.
 */
using UnityEngine;
using System.Linq;

public class MixAwardPopupCollection : MixAwardPopupBase {
	[HideInInspector]
	public string CurrGroupName;
	public void UpdateContent() {
		awards = LevelMap.main.CurrentLocation.GetComponent<CollectionChestMap>().groups
			.FirstOrDefault(gr => gr.GroupName == CurrGroupName).RewardItems;
		SetContent();
	}
}
