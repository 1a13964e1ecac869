// Starts the game as the player does and drives it with the player's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameRun
{
    public const int Seed = 1;
    public readonly string PrefsFile;
    readonly StringWriter output = new StringWriter();

    public GameRun(string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
        SeeFirstVisits(PrefsFile);
        PlayerPrefs.FilePath = PrefsFile;
        GameServer.FilePath = PrefsFile + ".server";
        EngineHost.Output = output;
        ResetStatics();
        UnityEngine.Random.InitState(Seed); // each run of a test plays the same field
        PlayerConsole.Boot();
    }

    /// <summary>
    /// The game's statics as a new process holds them, taken before the first start: each field's
    /// value, with the entries of a dictionary or list and a copy of a cloneable container.
    /// </summary>
    static readonly List<(FieldInfo field, object value, ArrayList items)> initialStatics = TakeStatics();

    static List<(FieldInfo field, object value, ArrayList items)> TakeStatics()
    {
        var statics = new List<(FieldInfo, object, ArrayList)>();
        foreach (Type type in typeof(GameStart).Assembly.GetTypes().Where(type => !type.ContainsGenericParameters))
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(field => !field.IsLiteral))
            {
                object value = field.GetValue(null);
                ArrayList items = null;
                if (value is IDictionary dictionary)
                {
                    items = new ArrayList();
                    foreach (DictionaryEntry entry in dictionary)
                        items.Add(entry);
                }
                else if (value is IList list && !list.IsFixedSize)
                    items = new ArrayList(list);
                else if (value is ICloneable container && !(value is Array) && !(value is string))
                    value = container.Clone();
                statics.Add((field, value, items));
            }
        return statics;
    }

    /// <summary>
    /// A start is a new process: the game's statics that a game left mid-way (a booster's sweep or
    /// pick, a page's animation, a tutorial, the map's interaction blocks, the listeners of its
    /// objects) start afresh.
    /// </summary>
    static void ResetStatics()
    {
        foreach ((FieldInfo field, object value, ArrayList items) in initialStatics)
        {
            if (value is IDictionary dictionary && items != null)
            {
                dictionary.Clear();
                foreach (DictionaryEntry entry in items)
                    dictionary.Add(entry.Key, entry.Value);
            }
            else if (value is IList list && items != null)
            {
                list.Clear();
                foreach (object item in items)
                    list.Add(item);
            }
            if (!field.IsInitOnly)
                field.SetValue(null, items == null && value is ICloneable container && !(value is Array) && !(value is string) ? container.Clone() : value);
        }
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
