using Xunit;

public class RewardTests
{
    const string Map = "Game/UI/LevelList/Map1(Clone)/";

    /// <summary>
    /// Levels up to the one given passed, the next one current and open, the Mill built.
    /// </summary>
    static GameRun PassedUpTo(int level)
    {
        string passed = level == 1 ? "{\\\"1\\\":{\\\"Stage\\\":1}}" : "{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}}";
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"" + passed + "\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + (level + 1) +
            "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":" + (level + 1) + "}\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}");
        run.Do("wait 3");
        return run;
    }

    static void Win(int level)
    {
        Level.LoadLevel(level, false);
        SessionAssistant.main.YouWinHack();
    }

    [Fact]
    public void TheWinPopupShowsTheCollectedRewardsAndOKFliesTheItemToItsBuilding()
    {
        GameRun run = PassedUpTo(2);
        Assert.Contains("BridgeRewardMap(Clone)", run.Do("tree " + Map + "Level3"));
        Win(3);
        string popup = run.Do("wait 0.5", "tree Game/UI/WinAward").Replace("\r", "");
        Assert.Contains("Coins\n        Image [Image] <goldStage1>\n        Count [TextMeshProUGUI] \"101\"", popup);
        Assert.Contains("QuestContainer\n          BridgeRewardUI(Clone) [UIToMapFlyer, RewardAnimator]", popup);
        Assert.Contains("Mana\n        Count [TextMeshProUGUI] \"3\"\n      Gem\n        Count [TextMeshProUGUI] \"1\"\n  OK", popup);
        Assert.Equal(BuildingState.Visible, (BuildingState)ProfileAssistant.main.local_profile.buildings["Bridge"].State);

        Assert.Contains("BridgeRewardUI(Clone)", run.Do("click Game/UI/WinAward/OK", "wait 0.5", "tree Game/UI"));
        string after = run.Do("wait 5", "tree Game/UI", "tree " + Map + "Bridge", "prefs Profile_Inventory");
        Assert.DoesNotContain("BridgeRewardUI", after);
        Assert.Contains("SignImage", after);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":101,\"mana\":3,\"gem\":1}]", after);
        Assert.Equal(BuildingState.CanPurchase, (BuildingState)ProfileAssistant.main.local_profile.buildings["Bridge"].State);
        Assert.Equal(7f, LevelMap.main.mapCamera.transform.position.x, 1);
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.RewardLevelCommonWindow));
        Assert.True(ZXInteraction.IsEnabled);
    }

    [Fact]
    public void ALevelThatGivesABoosterShowsItAndTheProfileHoldsIt()
    {
        GameRun run = PassedUpTo(1);
        Win(2);
        string booster = run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "tree Game/UI/WinAwardBooster");
        Assert.Contains("Icon [Image] <rocket>", booster);
        Assert.Contains("Text [TextMeshProUGUI] \"2\"", booster);
        Assert.Contains("DescriptionText [TextMeshProUGUI] \"The rocket clears a whole row\"", booster);

        string closed = run.Do("click Game/UI/WinAwardBooster/OK", "wait 1", "tree Game/UI/WinAwardBooster", "prefs Profile_Inventory");
        Assert.Contains("not active: Game/UI/WinAwardBooster", closed);
        Assert.Contains("Profile_Inventory = [{},{\"rocket\":2,\"seed\":120,\"wood\":5}]", closed);
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.RewardLevelBoosterWindow));
    }

    [Fact]
    public void TheAlchemistsBottleMultipliesTheCoinsOnceByTheStage()
    {
        GameRun run = PassedUpTo(1);
        GameVariant.main.AlchemistWinAward = true;
        Win(2);
        Assert.Contains("Count [TextMeshProUGUI, CounterIncrementer] \"120\"", run.Do("tree Game/UI/AlchemistWinAward"));

        string rolled = run.Do("send Game/UI/AlchemistWinAward OrientationChanged true", "wait 2", "tree Game/UI/AlchemistWinAward/Items");
        Assert.Contains("Count [TextMeshProUGUI, CounterIncrementer] \"180\"", rolled);
        Assert.DoesNotContain("(Clone)", rolled);
        Assert.Contains("\"seed\":180", run.Do("click Game/UI/AlchemistWinAward/OK", "wait 1", "prefs Profile_Inventory"));
    }

    [Fact]
    public void ASecondWinGivesNoBoosterAndALevelWithNothingOnlyRechecksTheBuildings()
    {
        GameRun run = PassedUpTo(1);
        Win(2);
        run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "click Game/UI/WinAwardBooster/OK", "wait 1");
        Win(2);
        string again = run.Do("wait 0.5", "click Game/UI/WinAward/OK", "wait 1", "tree Game/UI", "prefs Profile_Inventory");
        Assert.DoesNotContain("WinAwardBooster [", again);
        Assert.Contains("{\"rocket\":2,\"seed\":240,\"wood\":10}", again);

        Win(1);
        string empty = run.Do("wait 0.5", "tree Game/UI/WinAward").Replace("\r", "");
        Assert.DoesNotContain("Coins", empty);
        Assert.DoesNotContain("Resources", empty);
        run.Do("click Game/UI/WinAward/OK", "wait 1");
        Assert.Equal(MapEventNames.None, MapEventAssistant.main.CurrentEvent);
    }
}
