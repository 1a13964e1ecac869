/*
 * The game's time source: the time server's clock rather than the device's. Now is the server's UTC
 * time, NowLocal the same moment in local time; IsKnown says the server has answered.
 */
using System;
using System.Collections.Generic;

public static class TrueTime
{
    public static bool IsKnown => Ask().HasValue;

    public static DateTime Now => Ask() ?? DateTime.UtcNow;

    public static DateTime NowLocal => Now.ToLocalTime();

    static readonly List<ScheduledTask> scheduled = new List<ScheduledTask>();

    public static void Unschedule(ScheduledTask task) { scheduled.Remove(task); }

    static DateTime? Ask()
    {
        return GameServer.UtcNow;
    }
}
