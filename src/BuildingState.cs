/*
 * The states of map buildings, saved as numbers in the profile. A new building starts at 0:
 * Hidden for one that opens levels, Nothing for a quest building. The tasks read a building that
 * can be bought as 4 and a built one as 3 (TaskLogicBuilding, TaskLogicMine): a bought mine or air
 * station (Purchased) is built as an opened building (Active) is.
 */
public enum BuildingState
{
    Hidden = 0,
    Nothing = 0,
    Visible,
    Purchased = 3,
    Active = 3,
    CanPurchase,
    Available,
    InProgress,
}
