using System;

/// <summary>
/// Per-gift send state in the profile. FirstGiftTime is overwritten on every send, so it holds the
/// time of the last send.
/// </summary>
public class TransmittedGiftProfileData : ICloneable
{
    public string Id
    {
        get;
        set;
    }

    public int Quantity
    {
        get;
        set;
    }

    public DateTime FirstGiftTime
    {
        get;
        set;
    }

    /// <summary>
    /// A shallow copy; all its members are value types or strings, so the copy does not share
    /// mutable state.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
