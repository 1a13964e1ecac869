/*
 * The triggers of a building's animator.
 */
public static class BuildingStateNames
{
    /// <summary>
    /// Each string must match the trigger's name in the building's animator exactly, since the
    /// animator finds triggers by their text.
    /// </summary>
    public const string Visible = "Visible";
    public const string Show = "Show";
    public const string ShowAgain = "ShowAgain";
    public const string ShowOpened = "ShowOpened";
    public const string Hide = "Hide";
    public const string Click = "Click";
    public const string ToWindow = "ToWindow";
    public const string FromWindow = "FromWindow";
}
