/*
 * A mine on the map, once purchased, can be upgraded from its popup: each upgrade level costs Prices[level] coins
 * and makes the mine give ItemCounts[level] of its resource.
 */
using UnityEngine;

public class MineBuilding : Building
{
    public BuildingResourceType MineType;
    public int[] Prices = new int[0];
    public int[] ItemCounts = new int[0];

    public int UpgradeLevel
    {
        get
        {
            return Mathf.Max(1, ProfileAssistant.main.local_profile.buildings[gameObject.name].UpgradeLevel);
        }
    }

    /// <summary>
    /// A purchased mine opens its upgrade popup.
    /// </summary>
    public override void OnClick()
    {
        if (State != (int)BuildingState.Purchased)
            return;
        UIAssistant.main.ShowPage("UpgradeMine", false, true);
        FindObjectOfType<UpgradeMinePopup>().SetBuilding(this);
    }

    /// <summary>
    /// A next level exists and the player has the coins for it.
    /// </summary>
    public bool CanUpgrade()
    {
        return UpgradeLevel < Prices.Length && ProfileAssistant.main.local_profile["seed"] >= Prices[UpgradeLevel];
    }

    public void IncreaseUpgradingLevel()
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        profile["seed"] -= Prices[UpgradeLevel];
        profile.buildings[gameObject.name].UpgradeLevel = UpgradeLevel + 1;
        ProfileAssistant.main.SaveUserInventory();
        ItemCounter.RefreshAll();
    }
}
