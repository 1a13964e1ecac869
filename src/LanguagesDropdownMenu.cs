/*
 * Dropdown listing the localization languages; picking one switches the language and refreshes the
 * item counters.
 */
using System.Linq;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
public class LanguagesDropdownMenu : MonoBehaviour {
	private TMP_Dropdown menu;

	void Awake () {
	}

	void OnEnable() {
		menu = GetComponent<TMP_Dropdown>();

		menu.options = LocalizationAssistant.main.languages.Select(x => new TMP_Dropdown.OptionData(x.ToString())).ToList();
		// Options are built in the same order as the languages list, so a dropdown index maps
		// straight back to its language in OnValueChanged.
		menu.value = LocalizationAssistant.main.languages.IndexOf(LocalizationAssistant.main.current_language);

		// The listener is added after the value is set, so the initial selection does not switch
		// the language.
		menu.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDisable() {
		// Removes every listener on the dropdown, not only this one.
		menu.onValueChanged.RemoveAllListeners();
	}

	private void OnValueChanged(int value) {
		LocalizationAssistant.main.LearnLanguage(LocalizationAssistant.main.languages[value]);
		ItemCounter.RefreshAll();
	}
}
