/*
 * Each time the object is enabled, shows the level's character icon in place of the default level
 * icon if one is set.
 */
using UnityEngine;

public class FieldLevelIconMask : MonoBehaviour {
	public GameObject LevelIcon;
	public GameObject CharacterIcon;

	
	private void OnEnable() {
		// Old children are removed first so that repeated enables do not stack icons.
		foreach (Transform obj in CharacterIcon.transform) {
			Destroy(obj.gameObject);
		}
		if (!string.IsNullOrEmpty(LevelProfile.main.CharacterIcon)) {
			GameObject icon = ContentAssistant.main.GetItem(LevelProfile.main.CharacterIcon);
			// Setting transform.parent keeps world scale, so the local scale is restored to keep
			// the item's own size.
			Vector3 saveScale = icon.transform.localScale;
			icon.transform.parent = CharacterIcon.transform;
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localScale = saveScale;
			LevelIcon.SetActive(false);
		}
		else {
			LevelIcon.SetActive(true);
		}
	}
}
