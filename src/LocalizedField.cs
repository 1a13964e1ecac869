/*
 * A text set in a view by its localization key; Enabled when a key is set.
 */
using System;

[Serializable]
public class LocalizedField
{
    public string key;

    public bool Enabled
    {
        get
        {
            return !string.IsNullOrEmpty(key);
        }
    }

    /// <summary>
    /// The key's text in the current language; empty when no key is set.
    /// </summary>
    public string GetText()
    {
        return Enabled ? LocalizationAssistant.main[key] : string.Empty;
    }
}
