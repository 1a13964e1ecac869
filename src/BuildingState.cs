/*
 * The states of map buildings, saved as numbers in the profile. A new building starts at 0:
 * Hidden for one that opens levels, Nothing for a quest building.
 */
public enum BuildingState
{
    Hidden = 0,
    Nothing = 0,
    Visible,
    CanPurchase,
    Purchased,
    Active,
    Available,
    InProgress,
}
