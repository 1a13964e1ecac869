/*
 * Checks start-up and saving: the scene root's assistants, the level list with its map and HUD
 * counters, and how Profile_ keys written to the prefs file are read back on the next start,
 * including empty values that must fall back to defaults without errors.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void StartShowsAssistantsPagesAndHudCounters()
    {
        // A bare tree command dumps the whole scene from the Game root. A fresh profile shows 0
        // coins and 0 lives.
        string tree = new GameRun().Do("tree");

        Assert.Contains("Game [ProjectParameters, GameVariant, BerryStoreAssistant, ProfileAssistant, UIAssistant, AudioAssistant, LocalizationAssistant", tree);
        Assert.Contains("    LevelList [CPanel, LevelList]\n      Map1(Clone) [LevelMap", tree.Replace("\r", ""));
        Assert.Contains("      Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"0\"", tree);
        Assert.Contains("      Lives [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"0\"", tree);
    }

    [Fact]
    public void ProgressIsSavedAndReadBackOnTheNextStart()
    {
        GameRun first = new GameRun();
        Assert.Contains("Profile_Inventory = ", first.Do("prefs"));
        first.Quit();

        // The prefs file is a JSON object after Quit. Setting the inventory to 250 seed and 4
        // lives must show up on the Coins and Lives counters of the next start.
        JObject prefs = JObject.Parse(File.ReadAllText(first.PrefsFile));
        prefs["Profile_Inventory"] = "[{},{\"seed\":250,\"life\":4}]";
        File.WriteAllText(first.PrefsFile, prefs.ToString());

        string tree = new GameRun(first.PrefsFile).Do("tree Game/UI/LevelListUI");
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"250\"", tree);
        Assert.Contains("Lives [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"4\"", tree);
    }

    [Fact]
    public void MissingOrEmptyKeysStartFromDefaults()
    {
        // Empty strings behave like missing keys: the current level becomes {"0":1}, the current
        // map 1, and coins 0.
        GameRun run = GameRun.WithPrefs("{\"Profile_CurrentLevel\": \"\", \"Profile_LastSave\": \"\", \"Profile_Inventory\": \"\", \"Profile_Worlds\": \"\"}");
        string output = run.Do("tree Game/UI/LevelListUI", "prefs Profile_CurrentLevel", "prefs Profile_CurrentMap");

        Assert.DoesNotContain("Error", output);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"0\"", output);
        Assert.Contains("Profile_CurrentLevel = {\"0\":1}", output);
        Assert.Contains("Profile_CurrentMap = 1", output);
    }
}
