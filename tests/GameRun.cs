// Starts the game as the player does and drives it with the player's commands.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameRun
{
    public readonly string PrefsFile;
    readonly StringWriter output = new StringWriter();

    public GameRun(string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
        SeeFirstVisits(PrefsFile);
        PlayerPrefs.FilePath = PrefsFile;
        GameServer.FilePath = PrefsFile + ".server";
        EngineHost.Output = output;
        // A start is a new process: the statics a game left mid-way (a booster's sweep or pick, a
        // page's animation, a tutorial) start afresh.
        ZXBoosterBroom.busy = ZXBoosterDown.busy = ZXBoosterFire.busy = ZXBoosterFreezeTime.busy = ZXBoosterNuclearBomb.busy = ZXBoosterSapper.busy = false;
        CPanel.uiAnimation = 0;
        CutScene.IsPlaying = false;
        ControlAssistant.swap = Chip.Swap; // a booster picked and not used holds the swap
        ControlAssistant.slotClick = null;
        PlayerConsole.Boot();
    }

    /// <summary>
    /// The tests' profiles have had their worlds' first visits (the camera tour and the first
    /// level's tutorial) unless their PlayerPrefs name Profile_WorldFirstVisits.
    /// </summary>
    static void SeeFirstVisits(string file)
    {
        JObject prefs = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        if (prefs["Profile_WorldFirstVisits"] != null)
            return;
        prefs["Profile_WorldFirstVisits"] = "{\"1\":1,\"2\":1}";
        File.WriteAllText(file, prefs.ToString());
    }

    /// <summary>
    /// A start whose saved PlayerPrefs are the JSON given.
    /// </summary>
    public static GameRun WithPrefs(string json)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, json);
        return new GameRun(file);
    }

    /// <summary>
    /// Runs the commands; gives what they and the game printed.
    /// </summary>
    public string Do(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        PlayerConsole console = new PlayerConsole(output);
        foreach (string command in commands)
            console.Execute(command);
        return output.ToString();
    }

    /// <summary>
    /// Runs frames until done holds (at most 15 s of game time), for what random falling chips may
    /// hold back; gives what the game printed.
    /// </summary>
    public string WaitUntil(Func<bool> done)
    {
        string log = "";
        for (int i = 0; i < 60 && !done(); i++)
            log += Do("wait 0.25");
        return log;
    }

    /// <summary>
    /// Saves as the game does on quit; a new GameRun on the same file is the next start.
    /// </summary>
    public void Quit()
    {
        EngineHost.Quit();
    }
}
