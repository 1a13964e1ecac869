/*
 * Sets up one world dropdown entry. It reads the world number from the ItemLabel text, replaces
 * that text with the localized map name, and makes the toggle non-interactive and the label gray
 * when that world is locked.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldsDropDownItem : MonoBehaviour
{
    public TMP_Dropdown dropdown;
    public int id;

    protected void Start()
    {
        Refresh();
        
    }

    public void Refresh()
    {
        GlobalItemContainer<int, MapCardData> worlds = ProfileAssistant.main.local_profile.worlds;

        var lockedWorlds = worlds.container.Where(x => x.Value.State == MapCardState.Locked).Select(x => x.Key).ToList();

        Toggle toggle = base.gameObject.GetComponent<Toggle>();
        Transform label = transform.Find("ItemLabel");
        if (label)
        {
            string idStr = label.gameObject.GetComponent<TextMeshProUGUI>().text;
            // id becomes 0 when the text is not an integer.
            int.TryParse(idStr, out id);
            // Example: label text "3" looks up the key Map3_MapName.
            label.gameObject.GetComponent<TextMeshProUGUI>().text = LocalizationAssistant.main["Map" + id.ToString() + "_MapName"];
            if (lockedWorlds.Contains(id) && toggle != null)
            {
                toggle.interactable = false;
                label.gameObject.GetComponent<TextMeshProUGUI>().color = Color.gray;
            }
            else if (toggle != null)
            {
                toggle.interactable = true;
            }
        }
    }
}
