/*
 * A label whose text is a localized format filled with named values (words) that the game
 * publishes; it keeps itself up to date while update is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class DinaLabel : MonoBehaviour
{
    /// <summary>
    /// The values labels can show, by name.
    /// </summary>
    public static Dictionary<string, Func<string>> words = new Dictionary<string, Func<string>>();

    [Serializable]
    public class Mask
    {
        public string value;
    }

    /// <summary>
    /// The localization key of the format; the masks' words fill its {0}, {1}, ...
    /// </summary>
    public string key;
    public List<Mask> masks = new List<Mask>();
    public bool update = true;

    public string text
    {
        get
        {
            return GetComponent<TextMeshProUGUI>().text;
        }
    }

    void Update()
    {
        if (update)
            UpdateLabel();
    }

    public void UpdateLabel()
    {
        GetComponent<TextMeshProUGUI>().text = GetText();
    }

    public string GetText()
    {
        object[] values = masks.Select(x => (object)(words.ContainsKey(x.value) ? words[x.value]() : string.Empty)).ToArray();
        return string.Format(LocalizationAssistant.main[key] ?? string.Empty, values);
    }
}
