/*
 * A label whose text is the current language's text for its key.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        GetComponent<TextMeshProUGUI>().text = LocalizationAssistant.main[key];
    }
}
