/*
 * A mine on the map shows once its visible level is open and can be bought (built) once its
 * activating level is passed; once purchased, it can be upgraded from its popup: each upgrade level
 * costs Prices[level] coins and makes the mine give ItemCounts[level] of its resource. Building and
 * upgrading count for the world's mine achievements.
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

    public override void Initialize(bool needCreateObject = true)
    {
        base.Initialize(needCreateObject);
        CheckState();
    }

    public override void CheckState(int currentLevel, int lastOpenedLevel)
    {
        if (State == (int)BuildingState.Hidden && LevelToVisible.Number <= lastOpenedLevel)
        {
            SetState(BuildingState.Visible);
            SetAnimationTrigger(BuildingStateNames.Visible);
        }
        if (State == (int)BuildingState.Visible && ProfileAssistant.main.RealLocalProfile.levels[LevelToActivate.GetLevel()].Stage > (int)LevelState.Incomplete)
            SetState(BuildingState.CanPurchase);
    }

    void SetState(BuildingState state)
    {
        State = (int)state;
        ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = State;
    }

    public override bool CanPurchase
    {
        get { return State == (int)BuildingState.CanPurchase && IsEnoughResources; }
    }

    /// <summary>
    /// Builds the mine: it pays the price and counts for the world's built mines.
    /// </summary>
    public override void Purchase()
    {
        base.Purchase();
        SetState(BuildingState.Purchased);
        ProfileAssistant.main.SaveUserInventory();
        SetAnimationTrigger(BuildingStateNames.Show);
        ActivateCounter();
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, achievTypes.SecBuildAllMines, string.Empty, ProfileAssistant.main.local_profile.CurrentMap.ToString(), 1);
    }

    /// <summary>
    /// A mine that can be bought opens the buy page, a purchased one its upgrade popup, and one not
    /// open yet tells it in its cloud.
    /// </summary>
    public override void OnClick()
    {
        if (State == (int)BuildingState.CanPurchase)
        {
            UIAssistant.main.ShowPage("BuyBuilding", false, true);
            FindObjectOfType<BuildingPurchaser>().SetBuilding(this);
            return;
        }
        if (State != (int)BuildingState.Purchased)
        {
            base.OnClick();
            return;
        }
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
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, achievTypes.SecModernAllMines, string.Empty, profile.CurrentMap.ToString(), 1);
    }
}
