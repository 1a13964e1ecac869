/*
 * Checks what winning a level gives. Each test brings a run to the map, then wins a level either
 * on the field with the real winning drag or through the session's win cheat. It then follows the
 * win popup, the booster popup and the flight of a reward to its building, and reads the results
 * from the profile, the saved inventory and the map. The helpers differ in setup: PassedUpTo marks
 * earlier levels passed, Win forces the session's collected items, and WinLevelTwoOnTheField plays
 * the field move and waits for the reward event.
 */
using Xunit;

public class RewardTests
{
    const string Map = "Game/UI/LevelList/Map1(Clone)/";

    /// <summary>
    /// Levels up to the one given passed, the next one current and open, the Mill built.
    /// </summary>
    static GameRun PassedUpTo(int level)
    {
        // Only 1 and 2 are handled: level 1 marks only level 1 passed, and any other value marks
        // levels 1 and 2. Current and open are both level + 1, so PassedUpTo(2) makes level 3
        // current.
        string passed = level == 1 ? "{\\\"1\\\":{\\\"Stage\\\":1}}" : "{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}}";
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"" + passed + "\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + (level + 1) +
            "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":" + (level + 1) + "}\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}");
        run.Do("wait 3");
        return run;
    }

    /// <summary>
    /// The cheat wins the level with what the session has collected: the items given.
    /// </summary>
    static void Win(int level, string items = "{}")
    {
        Level.LoadLevel(level, false);
        // The items string maps item ids to counts, such as {"seed": 101}. The default "{}" leaves
        // the session with nothing collected.
        SessionAssistant.main.buildingInventory.inventory = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, int>>(items);
        SessionAssistant.main.YouWinHack();
    }

    /// <summary>
    /// Level 2 (its chips carry wood and coins) played from the map and won on the field by the
    /// drag that makes four lines; the variant's win popup shown.
    /// </summary>
    static GameRun WinLevelTwoOnTheField(bool alchemist = false)
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        // The touch at 2 0 opens level 2's popup. Play loads the level.
        run.Do("wait 3", "touch 2 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        // The variant flag is set after loading and before the winning drag.
        GameVariant.main.AlchemistWinAward = alchemist;
        run.Do("drag 2 2 3 2");
        // Polls every 0.1 second, up to 100 times, until the common reward event is queued. If it
        // never appears, the loop simply ends.
        for (int step = 0; step < 100 && !MapEventAssistant.main.EventExists(MapEventNames.RewardLevelCommonWindow); step++)
            run.Do("wait 0.1");
        return run;
    }

    [Fact]
    public void WinningLevelTwoOnTheFieldOpensLevelThreeOnTheMapAndATapLoadsIt()
    {
        GameRun run = WinLevelTwoOnTheField();
        // Before the popup is closed, level 3 is still locked on the map.
        Assert.Contains("Locked", run.Do("tree " + Map + "Level3"));
        string shown = run.Do("click Game/UI/WinAward/OK", "wait 1", "click Game/UI/WinAwardBooster/OK", "wait 3", "tree " + Map + "Level3");
        Assert.Contains("Unlocked", shown);
        LevelButton level3 = LevelButton.FindLevelButton(0, 3);
        // After both popups close, the player's avatar stands on level 3 and its button takes
        // touches. The touch at 4 0 loads it.
        Assert.True(level3.avatar.currentUser && level3.avatar.gameObject.activeSelf);
        Assert.True(level3.GetComponent<UnityEngine.BoxCollider2D>().enabled);
        Assert.Equal(MapEventNames.None, MapEventAssistant.main.CurrentEvent);
        Assert.Contains("Load level 3, stage 0", run.Do("touch 4 0", "wait 1"));

        Win(2); // won again, not the current level: nothing new opens
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.ShowCurrentLevel));
        Assert.Equal(3, ProfileAssistant.main.local_profile.current_level);
        run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1");
    }

    [Fact]
    public void TheItemsTheTrailersBringToTheTaskPanelShowInTheWinPopupAndOKPaysThem()
    {
        GameRun run = WinLevelTwoOnTheField();
        int seed = SessionAssistant.main.buildingInventory["seed"], wood = SessionAssistant.main.buildingInventory["wood"];
        Assert.True(seed + wood >= 6); // the three green chips' trailers at least, two items each
        string popup = run.Do("tree Game/UI/WinAward").Replace("\r", "");
        // Each row appears only when its count is above zero. The coin row shows the seed count
        // under the goldStage1 image.
        Assert.Equal(seed > 0, popup.Contains("Coins\n        Image [Image] <goldStage1>\n        Count [TextMeshProUGUI] \"" + seed + "\""));
        Assert.Equal(wood > 0, popup.Contains("Wood\n        Count [TextMeshProUGUI] \"" + wood + "\""));

        string paid = run.Do("click Game/UI/WinAward/OK", "wait 1.5", "tree Game/UI/LevelListUI/Coins");
        // OK moves the whole session inventory into the profile, which started with no seed or
        // wood, and leaves the session with zero of both.
        Assert.Equal(seed, ProfileAssistant.main.local_profile["seed"]);
        Assert.Equal(wood, ProfileAssistant.main.local_profile["wood"]);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"" + seed + "\"", paid);
        Assert.Equal(0, SessionAssistant.main.buildingInventory["seed"] + SessionAssistant.main.buildingInventory["wood"]);
    }

    [Fact]
    public void TheWinPopupShowsTheCollectedRewardsAndOKFliesTheItemToItsBuilding()
    {
        GameRun run = PassedUpTo(2);
        // With levels 1 and 2 passed, level 3 carries the bridge reward on the map.
        Assert.Contains("BridgeRewardMap(Clone)", run.Do("tree " + Map + "Level3"));
        Win(3, "{\"seed\": 101, \"mana\": 3, \"gem\": 1}");
        string popup = run.Do("wait 0.5", "tree Game/UI/WinAward").Replace("\r", "");
        Assert.Contains("Coins\n        Image [Image] <goldStage1>\n        Count [TextMeshProUGUI] \"101\"", popup);
        Assert.Contains("QuestContainer\n          BridgeRewardUI(Clone) [UIToMapFlyer, RewardAnimator]", popup);
        Assert.Contains("Mana\n        Count [TextMeshProUGUI] \"3\"\n      Gem\n        Count [TextMeshProUGUI] \"1\"\n  OK", popup);
        // The bridge is only Visible until the reward lands.
        Assert.Equal(BuildingState.Visible, (BuildingState)ProfileAssistant.main.local_profile.buildings["Bridge"].State);

        // Right after OK the flying reward is still in the UI; five seconds later it is gone. The
        // bridge shows its sign and is CanPurchase, and the saved inventory holds exactly 101
        // seed, 3 mana and 1 gem.
        Assert.Contains("BridgeRewardUI(Clone)", run.Do("click Game/UI/WinAward/OK", "wait 0.5", "tree Game/UI"));
        string after = run.Do("wait 5", "tree Game/UI", "tree " + Map + "Bridge", "prefs Profile_Inventory");
        Assert.DoesNotContain("BridgeRewardUI", after);
        Assert.Contains("SignImage", after);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":101,\"mana\":3,\"gem\":1}]", after);
        Assert.Equal(BuildingState.CanPurchase, (BuildingState)ProfileAssistant.main.local_profile.buildings["Bridge"].State);
        // The map camera must end near x = 7. Precision 1 rounds both values to one decimal place
        // before comparing.
        Assert.Equal(7f, LevelMap.main.mapCamera.transform.position.x, 1);
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.RewardLevelCommonWindow));
        Assert.True(ZXInteraction.IsEnabled);
    }

    [Fact]
    public void ALevelThatGivesABoosterShowsItAndTheProfileHoldsIt()
    {
        GameRun run = PassedUpTo(1);
        Win(2);
        // Level 2 is won for the first time here, so closing the win popup opens the booster popup
        // with 2 rockets.
        string booster = run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "tree Game/UI/WinAwardBooster");
        Assert.Contains("Icon [Image] <rocket>", booster);
        Assert.Contains("Text [TextMeshProUGUI] \"2\"", booster);
        Assert.Contains("DescriptionText [TextMeshProUGUI] \"The rocket clears a whole row\"", booster);

        string closed = run.Do("click Game/UI/WinAwardBooster/OK", "wait 1", "tree Game/UI/WinAwardBooster", "prefs Profile_Inventory");
        Assert.Contains("not active: Game/UI/WinAwardBooster", closed);
        Assert.Contains("Profile_Inventory = [{},{\"rocket\":2}]", closed);
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.RewardLevelBoosterWindow));
    }

    [Fact]
    public void InTheAlchemistVariantTheBottleMultipliesTheCollectedCoinsOnceByTheStage()
    {
        GameRun run = WinLevelTwoOnTheField(true);
        const string Count = "Count [TextMeshProUGUI, CounterIncrementer] \"";
        string shown = run.Do("tree Game/UI/AlchemistWinAward/Items/GoldAndObject/Coins/Count");
        // The count is read before the animation, as the text between the label prefix and the
        // next quote. The cast truncates, so 7 collected becomes (int)10.5 = 10.
        int collected = int.Parse(shown.Substring(shown.IndexOf(Count) + Count.Length).Split('"')[0]);
        int multiplied = (int)(collected * 1.5f);
        Assert.Contains(Count + multiplied + "\"", run.Do("wait 2", "tree Game/UI/AlchemistWinAward"));

        // Redrawing after an orientation change must keep the already multiplied figure, not
        // multiply it again (10, not 15 for 7), and must leave no cloned leftovers.
        string again = run.Do("send Game/UI/AlchemistWinAward OrientationChanged true", "wait 2", "tree Game/UI/AlchemistWinAward/Items");
        Assert.Contains(Count + multiplied + "\"", again);
        Assert.DoesNotContain("(Clone)", again);
        run.Do("click Game/UI/AlchemistWinAward/OK", "wait 1");
        Assert.Equal(multiplied, ProfileAssistant.main.local_profile["seed"]);
    }

    [Fact]
    public void ASecondWinGivesNoBoosterAndALevelWithNothingOnlyRechecksTheBuildings()
    {
        GameRun run = PassedUpTo(1);
        Win(2);
        run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "click Game/UI/WinAwardBooster/OK", "wait 1");
        // The second win of level 2 shows no booster popup, and the rockets stay at 2.
        Win(2);
        string again = run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "tree Game/UI", "prefs Profile_Inventory");
        Assert.DoesNotContain("WinAwardBooster [", again);
        Assert.Contains("{\"rocket\":2}", again);

        // Winning level 1 with no items shows no coin or resource rows. After OK the event queue
        // is idle.
        Win(1);
        string empty = run.Do("wait 0.5", "tree Game/UI/WinAward").Replace("\r", "");
        Assert.DoesNotContain("Coins", empty);
        Assert.DoesNotContain("Resources", empty);
        run.Do("click Game/UI/WinAward/OK", "wait 1");
        Assert.Equal(MapEventNames.None, MapEventAssistant.main.CurrentEvent);
    }
}
