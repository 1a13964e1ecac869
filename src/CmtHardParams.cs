/// <summary>
/// Overrides for the state and timing tags used to match map tutorials; a null or empty field keeps
/// the default.
/// </summary>
public class CMTHardParams
{
    public string State;
    public string When;
}
