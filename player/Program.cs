// The player's entry: boots the game, then runs each line of standard input as a command until its end or `quit`.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        AnalyticsServer.StartIfAsked();
        PlayerConsole.Boot();
        var console = new PlayerConsole(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!console.Execute(line))
                break;
        }
        EngineHost.Quit();
        return 0;
    }
}
