/*
 * The game's time source: the time server's clock rather than the device's. Now is the server's UTC
 * time, NowLocal the same moment in local time; IsKnown says the server has answered.
 */
using System;

public static class TrueTime
{
    public static bool IsKnown => Ask().HasValue;

    public static DateTime Now => Ask() ?? DateTime.UtcNow;

    public static DateTime NowLocal => Now.ToLocalTime();

    static DateTime? Ask()
    {
        return GameServer.UtcNow;
    }
}
