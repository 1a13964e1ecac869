/*
 * Counts what the player spends in each world, for the game's analytics.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsAssistant : MonoBehaviour
{
    public static AnalyticsAssistant main;

    /// <summary>
    /// Resources spent by world, then by item id.
    /// </summary>
    public Dictionary<int, Dictionary<string, int>> worldResourcesSpent = new Dictionary<int, Dictionary<string, int>>();

    void Awake()
    {
        main = this;
    }

    public void SetWorldResourcesSpent(string itemId, int count)
    {
        int world = ProfileAssistant.main.local_profile.CurrentMap;
        if (!worldResourcesSpent.ContainsKey(world))
            worldResourcesSpent[world] = new Dictionary<string, int>();
        Dictionary<string, int> spent = worldResourcesSpent[world];
        spent[itemId] = (spent.ContainsKey(itemId) ? spent[itemId] : 0) + count;
    }
}
