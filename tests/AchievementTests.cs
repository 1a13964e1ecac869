/*
 * Drives whole game runs through GameRun's text scripts to check achievements: game events raise
 * counters that are saved under SavedAchiev and survive a restart, badges count what can be taken,
 * the page's two tabs switch and clear their badges, and cups and world cups pay their coins once.
 * Each test starts from prefs JSON written to a temp file, or from a default run. It steps the
 * game with waits, clicks, touches and sent messages, then matches the text of the tree dumps and
 * prefs reads that Do returns. Some checks read or set state directly through singletons such as
 * AchievAssistant.main, ProfileAssistant.main and SessionAssistant.main.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests
{
    const string Page = "Game/UI/Achievements";
    /// <summary>
    /// Instantiated cells are matched by the "(Clone)" suffix that Unity's Instantiate adds to
    /// their names.
    /// </summary>
    const string CommonCell = Page + "/Common/Cells/AchievementCell(Clone)";
    const string WorldCell = Page + "/World/Cells/WorldAchievementCell(Clone)";

    /// <summary>
    /// Writes the prefs JSON to a new temp file and starts a run on it. The path stays on the run
    /// as PrefsFile, so a later run can reopen what this one saved.
    /// </summary>
    static GameRun StartWith(string prefs)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, prefs);
        return new GameRun(file);
    }

    /// <summary>
    /// Each prefs value is itself a JSON string, so its quotes are escaped twice; here
    /// Profile_LevelsInfo holds level 1 at Stage 1.
    /// </summary>
    const string LevelOnePassed = "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\"}";

    /// <summary>
    /// Every level of world 1 passed, the other buildings done, the Bridge to buy and 300 coins.
    /// </summary>
    const string BridgeLeft = "{\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", " +
        "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1},\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1},\\\"5\\\":{\\\"Stage\\\":1},\\\"3001\\\":{\\\"Stage\\\":1},\\\"3002\\\":{\\\"Stage\\\":1},\\\"3003\\\":{\\\"Stage\\\":1}}\", " +
        "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"OldTree\\\":{\\\"State\\\":6},\\\"Woodsman\\\":{\\\"State\\\":6},\\\"AirStation\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":300}]\"}";

    /// <summary>
    /// Opens world selection and picks Map1, then returns the prefs read of SavedAchiev; callers
    /// that only need the navigation ignore the result.
    /// </summary>
    static string OpenWorldOne(GameRun run)
    {
        return run.Do("wait 3", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map1", "wait 2", "prefs SavedAchiev");
    }

    [Fact]
    public void GameEventsRaiseTheCountersWhichAreSavedAndCountedOnTheBadge()
    {
        // BridgeLeft already has one world cup reached, so opening world 1 shows a badge of 1.
        GameRun first = StartWith(BridgeLeft);
        OpenWorldOne(first);
        Assert.Contains("Count [TextMeshProUGUI] \"1\"", first.Do("tree Game/UI/LevelListUI/NewAchievements"));

        // The touch at 7, -2 picks the Bridge. Buying it completes world 1's buildings and its
        // map, which raises both counters to 1 and the badge to 2.
        string bought = first.Do("touch 7 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 5", "prefs SavedAchiev", "tree Game/UI/LevelListUI/NewAchievements");
        Assert.Contains("{\"Id\":\"WorldSecondary_SecBuildAllBuildings__1\",\"CurrState\":1,", bought);
        Assert.Contains("{\"Id\":\"Local_PassMap_1_\",\"CurrState\":1,", bought);
        Assert.Contains("Count [TextMeshProUGUI] \"2\"", bought);
        first.Quit();

        // A new run on the same prefs file after Quit: the badge of 2 and the saved counter can
        // only come from what the first run stored.
        GameRun second = new GameRun(first.PrefsFile);
        Assert.Contains("Count [TextMeshProUGUI] \"2\"", second.Do("wait 1", "tree Game/UI/LevelListUI/NewAchievements"));
        Assert.Contains("{\"Id\":\"WorldSecondary_SecBuildAllBuildings__1\",\"CurrState\":1,", OpenWorldOne(second));
    }

    [Fact]
    public void OpeningThePageBuildsBothTabsSwitchesThemAndClearsTheirBadges()
    {
        GameRun run = new GameRun();
        OpenWorldOne(run);
        // Both tab counters are activated before the page is shown, so each has a value that
        // showing the page can then change.
        string opened = run.Do("send " + Page + "/Tabs/CommonTab ActivateCounter", "send " + Page + "/Tabs/WorldTab ActivateCounter",
            "send " + Page + " SetVisible true", "tree " + Page, "prefs WorldNotificationCounters");
        // Splitting on a label and subtracting one counts its matches; for example, 10 matches
        // give 11 pieces.
        Assert.Equal(10, opened.Split("AchievementCell(Clone) [AchieveCommonTypeCell]").Length - 1);
        Assert.Equal(7, opened.Split("WorldAchievementCell(Clone) [Button, AchievMapTypeCell]").Length - 1);
        // A default game has built none of world 1's three buildings.
        Assert.Contains("Text [TextMeshProUGUI] \"Build every building  0 / 3\"", opened);
        // Showing the page opens the common tab, which clears its counter to -1, while the world
        // tab's counter stays at 1 until that tab is picked.
        Assert.Contains("\"AchievementsCommon\":{\"value\":-1}", opened);
        Assert.Contains("\"AchievementsMap\":{\"value\":1}", opened);

        // Picking the world tab turns the common tab off, clears the map counter to -1 and sets
        // currentPage to 1.
        string switched = run.Do("click " + Page + "/Tabs/WorldTab", "tree " + Page + "/Tabs", "prefs WorldNotificationCounters");
        Assert.Contains("CommonTab [Toggle, ToggleSound, WorldNotificationCounter, WorldNotificationCounterChanger] off", switched);
        Assert.Contains("WorldTab [Toggle, ToggleSound, WorldNotificationCounter, WorldNotificationCounterChanger] on", switched);
        Assert.Contains("\"AchievementsMap\":{\"value\":-1}", switched);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<AchievPageCommonParams>().currentPage);
    }

    [Fact]
    public void ClaimingAReachedCupPaysItsCoinsOnceAndShowsTheNextCup()
    {
        GameRun run = StartWith(LevelOnePassed);
        // With level 1 passed, the first cup reads 1 / 1 and offers 50 coins.
        string before = run.Do("wait 2", "send " + Page + " SetVisible true", "tree " + CommonCell);
        Assert.Contains("Text [TextMeshProUGUI] \"1 / 1\"", before);
        Assert.Contains("Reward [TextMeshProUGUI] \"50\"", before);

        run.Do("click " + CommonCell + "/Claim");
        // Right after a claim, the popup's close button is locked while the reward is paid out.
        Assert.False(AchievAssistant.main.popUpCloseBtnLocal.interactable);
        // The second click after the wait must not pay again. The inventory holds 50 coins, not
        // 100, the first tier is marked taken, and the cell moves on to the next cup at 0 / 2 for
        // 100 coins.
        string claimed = run.Do("wait 3", "click " + CommonCell + "/Claim", "tree " + CommonCell, "prefs Profile_Inventory", "prefs SavedAchiev", "tree " + Page + "/Coins");
        Assert.Contains("Profile_Inventory = [{},{\"seed\":50}]", claimed);
        Assert.Contains("{\"Id\":\"Local_PassDifferentLevels__\",\"CurrState\":null,\"IsRewardToken\":[true,false,false]}", claimed);
        Assert.Contains("Description [TextMeshProUGUI] \"Pass 2 different levels\"", claimed);
        Assert.Contains("Text [TextMeshProUGUI] \"0 / 2\"", claimed);
        Assert.Contains("Reward [TextMeshProUGUI] \"100\"", claimed);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"50\"", claimed);
        Assert.True(AchievAssistant.main.popUpCloseBtnLocal.interactable);
    }

    [Fact]
    public void ACupNotReachedCannotBeClaimed()
    {
        GameRun run = new GameRun();
        string shown = run.Do("wait 2", "send " + Page + " SetVisible true", "click " + CommonCell + "/Claim", "wait 1", "prefs SavedAchiev");
        // With no level passed the cup is at 0, so the click pays nothing.
        Assert.Equal(0, ProfileAssistant.main.RealLocalProfile["seed"]);
        // No tier token is set anywhere in the SavedAchiev read.
        Assert.DoesNotContain("true", shown);
    }

    [Fact]
    public void TheStartCreatesAndChecksTheShownWorldsAchievements()
    {
        GameRun run = StartWith(BridgeLeft);
        // The start alone, without opening the page, creates and checks world 1's achievements.
        string saved = run.Do("wait 3", "prefs SavedAchiev");
        Assert.Contains("WorldSecondary_SecAllLevels1Time__1", saved);
        Assert.Contains("WorldSecondary_SecBuildAllBuildings__1", saved);
        // With all 8 of world 1's levels passed, the pass-once cup has 3 to take while the
        // pass-twice cup has none.
        Assert.Equal(3, AchievAssistant.main.achievementDict["WorldSecondary_SecAllLevels1Time__1"].NeedTakeCup);
        Assert.Equal(0, AchievAssistant.main.achievementDict["WorldSecondary_SecAllLevels2Time__1"].NeedTakeCup);
        // A counter that has nothing yet is still saved, with a null CurrState.
        Assert.Contains("{\"Id\":\"WorldSecondary_SecHelpAllCharacters__1\",\"CurrState\":null,", saved);
        Assert.Equal(1, AchievAssistant.main.worldToShow);
        Assert.True(AchievAssistant.main.isNewWorldAchievs);

        Level.LoadLevel(5, false); // a win counts the world's cups again
        SessionAssistant.main.YouWinHack();
        run.Do("wait 1");
        // The recount after the win leaves the new-world flag set.
        Assert.True(AchievAssistant.main.isNewWorldAchievs);
    }

    [Fact]
    public void AServerRequirementOfAnUnknownKindIsSkippedAndAWorldCupPaysOneTierAClick()
    {
        // The server list holds one requirement of an unknown type, 99, and one world-1 cup with
        // aims 1, 1, 1. Its saved state of 3 has reached all three aims.
        GameRun run = StartWith("{\"Profile_UserID\": \"\", \"AchievRequirementsFromServer\": \"[{\\\"type\\\":99},{\\\"globalType\\\":2,\\\"map\\\":\\\"1\\\"," +
            "\\\"stringID\\\":\\\"WorldSecondary_UseBandit__1\\\",\\\"description\\\":\\\"achiev_bandit_description\\\",\\\"aimArray\\\":[1,1,1]}]\", " +
            "\"SavedAchiev\": \"[{\\\"Id\\\":\\\"WorldSecondary_UseBandit__1\\\",\\\"CurrState\\\":3}]\"}");
        run.Do("wait 2");
        // Reloads the achievements using the requirements stored in prefs; the type 99 entry must
        // not stop the bandit cup from loading.
        AchievAssistant.main.LoadFromDeviceAfterServerResponce();
        run.Do("wait 1", "send " + Page + " SetVisible true", "click " + Page + "/Tabs/WorldTab");
        // Single throws unless exactly one world cell's text starts with "Spin", so the cup must
        // appear exactly once.
        GameObject cup = Object.FindObjectsOfType<AchievMapTypeCell>().Single(x => x.stemText.text.StartsWith("Spin")).gameObject;
        // Two clicks, each followed by a wait for the payment, take the coins from none to 200.
        EngineHost.Click(cup);
        run.Do("wait 3");
        EngineHost.Click(cup);
        run.Do("wait 3");
        Assert.Equal(200, ProfileAssistant.main.RealLocalProfile["seed"]);
    }

    [Fact]
    public void FlyersWithNoTargetShownStillPayAndEnd()
    {
        GameRun run = new GameRun();
        bool done = false;
        // No source or target objects are given, yet the flyer must still add its 2 gems and call
        // its end action within the wait.
        FlyerHelper.LaunchHangingFromTemplate(new IconFlyerData { key = "gem", inventoryName = "gem", itemCount = 2 }, null, null, () => done = true);
        run.Do("wait 3");
        Assert.True(done);
        Assert.Equal(2, ProfileAssistant.main.RealLocalProfile["gem"]);
    }

    [Fact]
    public void AReachedWorldCupPaysTheWorldRewardOnce()
    {
        GameRun run = StartWith(BridgeLeft);
        OpenWorldOne(run);
        // Claims the world cup twice, with a wait after each click.
        string claimed = run.Do("send " + Page + " SetVisible true", "click " + Page + "/Tabs/WorldTab", "tree " + WorldCell,
            "click " + WorldCell, "wait 3", "click " + WorldCell, "wait 3", "tree " + WorldCell, "prefs Profile_Inventory");
        // The tree dump puts children on indented lines below their parent; removing carriage
        // returns lets "\n" match on any platform.
        Assert.Contains("Text [TextMeshProUGUI] \"Pass every level  8 / 8\"\n  Opened", claimed.Replace("\r", ""));
        Assert.Contains("RewardIcon\n  Completed", claimed.Replace("\r", ""));
        // BridgeLeft starts with 300 coins, so 400 means the world reward of 100 was paid once
        // despite the second click.
        Assert.Contains("Profile_Inventory = [{},{\"seed\":400}]", claimed);
    }

    static int State(string id)
    {
        // currState is an object and is converted to an int here; an unknown id throws.
        return System.Convert.ToInt32(AchievAssistant.main.achievementDict[id].currState);
    }

    [Fact]
    public void AWonLevelCountsAtOnceWithWhatItCollected()
    {
        // Current level 2, level 3 open and the Mill built; no cup is reached yet, so the badge
        // starts hidden.
        GameRun run = StartWith("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}");
        Assert.Contains("not active: Game/UI/LevelListUI/NewAchievements", run.Do("wait 3", "tree Game/UI/LevelListUI/NewAchievements"));
        Level.LoadLevel(2, false);
        // Wood set before the win is what the collect-resources counter records: wood 5, mana 0,
        // gem 0.
        SessionAssistant.main.buildingInventory["wood"] = 5;
        SessionAssistant.main.YouWinHack();
        // One wait after the win is enough for the counters to show in the save.
        string won = run.Do("wait 1", "tree Game/UI/LevelListUI/NewAchievements", "prefs SavedAchiev");
        Assert.Contains("Count [TextMeshProUGUI] \"1\"", won);
        Assert.Contains("{\"Id\":\"Local_PassDifferentLevels__\",\"CurrState\":1,", won);
        Assert.Contains("{\"Id\":\"Local_PassOneLevel__\",\"CurrState\":1,", won);
        Assert.Contains("{\"Id\":\"Local_CollectResources__\",\"CurrState\":{\"wood\":5,\"mana\":0,\"gem\":0},", won);
        Assert.Contains("{\"Id\":\"WorldSecondary_SecAllLevels1Time__1\",\"CurrState\":1,", won);
    }

    [Fact]
    public void BoostersTheLightningAndDestroyedBlocksCount()
    {
        // Three lives, one broom and level 4 open.
        GameRun run = StartWith("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":4}\", \"Profile_OpenLevel\": \"{\\\"0\\\":4}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3,\\\"broom\\\":1}]\"}");
        // The touch at 6, 0 picks level 4, and the lightning booster is chosen before Play.
        string log = run.Do("wait 3", "touch 6 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Boosters/BoosterLightning", "click Game/UI/LevelSelectedPopUp/Play");
        Assert.Contains("Level 4 starts", log);
        // The lightning's bombs and what falls may meet the goal, which ends the level before the broom.
        SessionAssistant.main.countOfEachTargetCount = SessionAssistant.main.countOfEachTargetCount.Select(x => x > 0 ? 1000 : x).ToArray();
        log += run.Do("wait 3");
        int calm = 0; // the broom takes its tap once the falling lines have settled a while
        // calm counts consecutive checks where the session can wait and resets to 0 on any other.
        // For example, true, true, false, true, true, true reaches 3 only on the last check.
        log += run.WaitUntil(() => (calm = SessionAssistant.main.CanIWait() ? calm + 1 : 0) >= 3);
        // After a short wait, the broom is applied with the touch at 2, 2.
        log += run.Do("click Game/UI/Field/Boosters/broom", "wait 0.5", "touch 2 2", "wait 2");
        Assert.Contains("Block Hide, slot (3, 0)", log);
        // The lightning and the broom make two booster uses, of which only one is lightning.
        Assert.Equal(2, State("Local_UseBooster__"));
        Assert.Equal(1, State("Local_UseLightning__"));
        // Every "Block Hide" line in the log must be counted exactly once by the destroy counter.
        Assert.Equal(log.Split("Block Hide").Length - 1, State("Local_DestroySlotContent__"));
    }

    [Fact]
    public void BuildingAndHelpingCountInTheWorldShownAtTheStartAndAfterTravelling()
    {
        // Both worlds are open, there are 400 coins to buy with, and building states are given for
        // world 2 only.
        GameRun run = StartWith("{\"Profile_UserID\": \"\", \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":1},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"6\\\":{\\\"Stage\\\":1},\\\"7\\\":{\\\"Stage\\\":1}}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", " +
            "\"Profile_OpenLevel\": \"{\\\"0\\\":2}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":400}]\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"2\\\":{\\\"Trader\\\":{\\\"State\\\":2},\\\"Fairy\\\":{\\\"State\\\":2},\\\"Hermit\\\":{\\\"State\\\":2},\\\"Portal\\\":{\\\"State\\\":6}}}\"}");
        run.Do("wait 3", "touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 5");
        // The purchase made in world 1, the world shown at the start, counts for that world.
        Assert.Equal(1, State("WorldSecondary_SecBuildAllBuildings__1"));

        // After travelling to Map2, the touch at 1, -3 and the altar purchase help a character in
        // world 2.
        string world = run.Do("click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 4", "touch 1 -3", "wait 3",
            "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5", "click Game/UI/LevelListUI/Achievements", "click " + Page + "/Tabs/WorldTab", "tree " + Page + "/World");
        // The world tab now shows world 2's cups, with the help counter at 1 of 4 and no building
        // cup.
        Assert.Contains("Text [TextMeshProUGUI] \"Help every character  1 / 4\"", world);
        Assert.DoesNotContain("Build every building", world);
    }
}
