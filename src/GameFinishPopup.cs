/*
 * Reward popup for finishing the game; Purchase adds the current location's awards to the profile,
 * then opens the level list or the map selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFinishPopup : MixAwardPopupBase {
	/// <summary>
	/// Static, so the flag stays set across popup instances.
	/// </summary>
	public static bool Showed;

	private void OnEnable() {
		// Each time it shows, the awards of the location shown: the ones Purchase adds.
		awards = LevelMap.main.CurrentLocation.GetComponent<GameFinishAwards>().awards;
		SetContent();

        Showed = true;
    }

	public void Purchase() {
		GameFinishAwards gameAwards = LevelMap.main.CurrentLocation.GetComponent<GameFinishAwards>();
		foreach (InventoryPrefabItemInfo item in gameAwards.awards) {
			ProfileAssistant.main.local_profile[item.ItemID] += item.Count;
		}
		if (GameVariant.main.OneMapGame) {
			UIAssistant.main.ShowPageWithAnimControlDelay("LevelList", false, true);
		} else {
			UIAssistant.main.ShowPageWithAnimControlDelay("SelectMap", false, true);
		}

		GameFinishChecker.TryFinishAltarTeleport();
		ItemCounter.RefreshAll();
	}
}
