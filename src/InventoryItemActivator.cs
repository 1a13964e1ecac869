/*
 * Remembers which inventory items the player has already been shown as present (activated).
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Keeps a list of item IDs marked as activated, each at most once, and writes it to or reads it
/// from a JSON array of strings.
/// </summary>
public class InventoryItemActivator
{
    List<string> activatedItems = new List<string>();

    public bool IsItemActivated(string itemId)
    {
        return activatedItems.Contains(itemId);
    }

    public void ActivateExistanceItem(string itemId)
    {
        if (!activatedItems.Contains(itemId))
            activatedItems.Add(itemId);
    }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(activatedItems);
    }

    public void FromJson(string json)
    {
        // JSON that reads as null, such as "null", leaves an empty list instead of none.
        activatedItems = JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
    }
}
