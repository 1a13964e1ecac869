/*
 * The tags of a building animator's states.
 */
public static class BuildingStateTags
{
    public const string Active = "Active";
    public const string Done = "Done";
    public const string Hide = "Hide";
    public const string ToWindow = "ToWindow";
}
