/*
 * The game's texts in each language, read from the text asset Resources/Localization (one object
 * a language: key to text). The chosen language is saved on the device; changing it refills the
 * LocalizedText labels.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class LocalizationAssistant : MonoBehaviour
{
    public static LocalizationAssistant main;

    const string LanguageKey = "Language";

    public List<SystemLanguage> languages = new List<SystemLanguage>();
    public SystemLanguage current_language;

    Dictionary<SystemLanguage, Dictionary<string, string>> texts;

    void Awake()
    {
        main = this;
        texts = JsonConvert.DeserializeObject<Dictionary<SystemLanguage, Dictionary<string, string>>>(Resources.Load<TextAsset>("Localization").text);
        languages = texts.Keys.ToList();
        current_language = (SystemLanguage)PlayerPrefs.GetInt(LanguageKey, (int)languages[0]);
        if (!languages.Contains(current_language))
            current_language = languages[0];
    }

    /// <summary>
    /// The text of the key in the current language; the key itself when it has none.
    /// </summary>
    public string this[string key]
    {
        get
        {
            string text;
            return key != null && texts[current_language].TryGetValue(key, out text) ? text : key;
        }
    }

    public void LearnLanguage(SystemLanguage language)
    {
        current_language = language;
        PlayerPrefs.SetInt(LanguageKey, (int)language);
        PlayerPrefs.Save();
        foreach (LocalizedText label in FindObjectsOfType<LocalizedText>())
            label.Refresh();
    }
}
