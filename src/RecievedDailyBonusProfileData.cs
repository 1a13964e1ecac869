using System;

public class RecievedDailyBonusProfileData : ICloneable
{
    public int PassedDays
    {
        get;
        set;
    }

    /// <summary>
    /// Null means no daily bonus record yet, which sends TryShowDailyRewardPopup to its setup
    /// branch.
    /// </summary>
    public DateTime? FirstGiftTime
    {
        get;
        set;
    }

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
