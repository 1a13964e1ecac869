/*
 * The states of map buildings, saved as numbers in the profile. A new building starts at 0:
 * Hidden for one that opens levels, Nothing for a quest building. The tasks read a building that
 * can be bought as 4 and a built one as 3 (TaskLogicBuilding).
 */
public enum BuildingState
{
    Hidden = 0,
    Nothing = 0,
    Visible,
    Purchased,
    Active,
    CanPurchase,
    Available,
    InProgress,
}
