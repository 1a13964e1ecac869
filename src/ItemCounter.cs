/*
 * Shows a profile item's count in its label, refreshed on enable and whenever RefreshAll invokes
 * the shared static delegate.
 */
using System;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ItemCounter : MonoBehaviour {
	private TextMeshProUGUI label;
	public string itemID;

	void Awake() {
		label = GetComponent<TextMeshProUGUI>();
	}
	void OnEnable() {
		// Counters subscribe only while enabled, so RefreshAll updates only active counters.
		refresh += Refresh;
		Refresh();
	}

	void OnDisable() {
		refresh -= Refresh;
	}

	void OnDestroy() {
	}

	public void Refresh() {
		if (!label) {
			return;
		}
		if (ProfileAssistant.main.local_profile != null) {
			label.text = ProfileAssistant.main.local_profile[itemID].ToString();
		} else {
			label.text = "0";
		}
	}

	public static void RefreshAll() {
		refresh();
	}
	/// <summary>
	/// Starts as an empty lambda, so RefreshAll does not throw when no counter is subscribed.
	/// </summary>
	public static Action refresh = () => {};
}
