using System;

/// <summary>
/// Stored in the profile so the next allowed spin time survives a restart.
/// </summary>
public class BanditInfo
{
    public DateTime NextPlayTime { get; set; }
}
