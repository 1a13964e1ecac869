/*
 * End-to-end xUnit tests of map buildings, the bonus gift, mine upgrades, quests and hint clouds.
 * Each test starts a GameRun, either blank or seeded through WithPrefs with a JSON object of
 * profile entries whose values are themselves escaped JSON strings. It then passes Do a sequence
 * of commands such as wait, touch, click, send, key, tree and prefs. Do returns their text output,
 * and the assertions search it for substrings: hierarchy lines giving a name, its bracketed
 * components and a quoted text or angle-bracketed sprite, or prefs lines of the form key = value.
 * A few tests call live objects such as LevelMap.main or DialogCloudAssistant.main directly, and
 * only after a wait in Do.
 */
using Xunit;

public class BuildingTests
{
    /// <summary>
    /// Scene path of the Mill on the first map; a tree dump of it includes the sign sprite that
    /// shows whether it can be bought.
    /// </summary>
    const string Mill = "Game/UI/LevelList/Map1(Clone)/Mill";

    /// <summary>
    /// Builds prefs where level 1 is passed at stage 1 and the inventory's second entry holds the
    /// given seed count, which the HUD's Coins counter reads out; 50 gives Profile_Inventory
    /// [{},{"seed":50}].
    /// </summary>
    static string LevelOnePassedWithCoins(int coins)
    {
        return "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":" + coins + "}]\"}";
    }

    [Fact]
    public void ABuildingNotOpenYetTellsTheLevelsStillNeeded()
    {
        GameRun run = new GameRun();
        // With no saved profile, touching the Mill's point (3, -2) opens the small right cloud,
        // which is dumped after half a second.
        string cloud = run.Do("wait 2", "touch 3 -2", "wait 0.5", "tree Game/DialogCloudSmallRight");

        Assert.Contains("OpenLevelsBuilding OnClick", cloud);
        Assert.Contains("Text [TextMeshProUGUI] \"Pass level 1 to open it\"", cloud);
    }

    [Fact]
    public void APassedLevelMakesTheBuildingBuyableWithASignForThePlayersCoins()
    {
        GameRun run = GameRun.WithPrefs(LevelOnePassedWithCoins(50));
        // With 50 coins the sign is red, yet the Mill is saved as CanPurchase, so passing level 1
        // is enough to make it buyable.
        string map = run.Do("wait 3", "tree " + Mill, "prefs Profile_BuildingsInfo");
        Assert.Contains("SignImage [SpriteRenderer] <SignRed>", map);
        Assert.Contains("\"Mill\":{\"State\":" + (int)BuildingState.CanPurchase, map);

        // Pressing Buy without enough coins must not charge anything: the HUD still reads 50.
        string tooPoor = run.Do("touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 1", "tree Game/UI/LevelListUI/Coins");
        Assert.Contains("\"50\"", tooPoor);
    }

    [Fact]
    public void BuyingABuildingPaysAndOpensItsLevels()
    {
        // With 150 coins the sign is green.
        GameRun run = GameRun.WithPrefs(LevelOnePassedWithCoins(150));
        Assert.Contains("SignImage [SpriteRenderer] <SignGreen>", run.Do("wait 3", "tree " + Mill));

        // The two waits give the purchase six seconds in all before the prefs and HUD are read.
        string bought = run.Do("touch 3 -2", "wait 1", "tree Game/UI/BuyBuilding", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 2",
            "wait 4", "prefs Profile_BuildingsInfo", "prefs Profile_OpenLevel", "prefs Profile_CurrentLevel", "tree Game/UI/LevelListUI/Coins",
            "prefs Profile_Inventory", "tree Game/UI/LevelList");
        Assert.Contains("TitleText [TextMeshProUGUI] \"Mill\"", bought);
        Assert.Contains("\"Mill\":{\"State\":" + (int)BuildingState.Active, bought);
        Assert.Contains("Profile_OpenLevel = {\"0\":3,\"3\":3}", bought);
        Assert.Contains("Profile_CurrentLevel = {\"0\":2}", bought);
        // Worked numbers: 150 coins less the 100 charged leaves 50, and the inventory gains 2
        // vouchers next to the seed.
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"50\"", bought);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":50,\"voucher\":2}]", bought);
        // The first map is still loaded, and input is enabled again once the purchase is over.
        Assert.Contains("Map1(Clone) [LevelMap", bought);
        Assert.True(ZXInteraction.IsEnabled);
    }

    /// <summary>
    /// Shared start: levels 1 and 2 passed, 120 seed and 2 lives, and in world 1 the Mill and the
    /// Sawmill at State 3, the Sawmill at UpgradeLevel 1 and the Chest at State 1. Because it is
    /// const, both tests that use it start from the same values.
    /// </summary>
    const string GiftAndMineReady = "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}}\", " +
        "\"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":120,\\\"life\\\":2}]\", " +
        "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Chest\\\":{\\\"State\\\":1},\\\"Sawmill\\\":{\\\"State\\\":3,\\\"UpgradeLevel\\\":1}}}\"}";

    [Fact]
    public void ClaimingTheBonusGiftAddsItOnceAndMarksItDone()
    {
        GameRun run = GameRun.WithPrefs(GiftAndMineReady);
        // Touching (1, 2) opens the gift popup, whose icon shows that it gives lives.
        Assert.Contains("Icon [Image] <life>", run.Do("wait 3", "touch 1 2", "wait 2", "tree Game/UI/win_Getting_Bonus"));

        // Claiming raises the lives from 2 to 3 and saves the Chest as Done.
        string claimed = run.Do("click Game/UI/win_Getting_Bonus/Claim", "wait 1", "tree Game/UI/LevelListUI/Lives", "prefs Profile_BuildingsInfo");
        Assert.Contains("Lives [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"3\"", claimed);
        Assert.Contains("\"Chest\":{\"State\":" + (int)BonusBuilding.BonusState.Done, claimed);
    }

    [Fact]
    public void UpgradingAMineRaisesItsLevelOrAsksForTheMissingCoinsWhichTheHudDoesNotAskAgain()
    {
        GameRun run = GameRun.WithPrefs(GiftAndMineReady);
        // Touching (5, 3) opens the upgrade popup for the mine at upgrade level 1, showing a
        // target count of 10 and a price of 100.
        string popup = run.Do("wait 3", "touch 5 3", "wait 1", "tree Game/UI/UpgradeMine");
        Assert.Contains("CountToLabel [TextMeshProUGUI] \"10\"", popup);
        Assert.Contains("PriceLabel [TextMeshProUGUI] \"100\"", popup);

        // Worked numbers: 120 coins less the 100 price leaves 20, and the Sawmill's UpgradeLevel
        // goes from 1 to 2.
        string upgraded = run.Do("click Game/UI/UpgradeMine/Upgrade", "wait 1", "tree Game/UI/LevelListUI/Coins", "prefs Profile_BuildingsInfo");
        Assert.Contains("\"20\"", upgraded);
        Assert.Contains("\"Sawmill\":{\"State\":3,\"UpgradeLevel\":2", upgraded);

        // With only 20 coins, a second upgrade is refused and opens BuyCoins, which shows a
        // shortfall of 230 in YouNeed.
        string shortOfCoins = run.Do("touch 5 3", "wait 1", "click Game/UI/UpgradeMine/Upgrade", "wait 1", "tree Game/UI/win_BuyCoins/YouNeed");
        Assert.Contains("YouNeed [TextMeshProUGUI, GoldEnoughCounter] \"230\"", shortOfCoins);
        // The HUD's BuyCoins asks for no shortfall left over from the refused upgrade.
        string fromHud = run.Do("click Game/UI/win_BuyCoins/Back", "wait 1", "click Game/UI/UpgradeMine/Back", "wait 1", "click Game/UI/LevelListUI/BuyCoins", "wait 1", "tree Game/UI/win_BuyCoins/YouNeed");
        Assert.Contains("YouNeed [TextMeshProUGUI, GoldEnoughCounter] \"0\"", fromHud);
    }

    [Fact]
    public void ACompletedQuestCompletesItsBuildingAndOpensItsLevels()
    {
        // No LevelsInfo is given, so OldTree's saved Completed flag is what drives the change;
        // levels are open up to 3.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"OldTree\\\":{\\\"Completed\\\":true}}}\"}");
        run.Do("wait 2");
        // Called directly after the map has had two seconds to load; the four seconds that follow
        // let the new states and levels be saved.
        LevelMap.main.CheckStateForAllBuildings();
        string done = run.Do("wait 4", "prefs Profile_BuildingsInfo", "prefs Profile_OpenLevel", "prefs Profile_CurrentLevel");

        Assert.Contains("\"OldTree\":{\"State\":" + (int)BuildingState.InProgress, done);
        Assert.Contains("\"Woodsman\":{\"State\":" + (int)AltarState.TutorialComplete, done);
        // Completing the quest opens level 4 and moves the current level there from 3.
        Assert.Contains("Profile_OpenLevel = {\"0\":4}", done);
        Assert.Contains("Profile_CurrentLevel = {\"0\":4}", done);
    }

    [Fact]
    public void WinningTheWoodsmansLevelFliesTheOldTreesItemToItWhichCompletesTheQuestAndWorldOne()
    {
        // Levels 1 to 5 and 3001 to 3003 are passed, the current level is 5, levels are open up to
        // 6, and OldTree is at State 5; with this profile, Level2's map node carries the reward
        // marker.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", \"Profile_OpenLevel\": \"{\\\"0\\\":6}\", " +
            "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1},\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1},\\\"5\\\":{\\\"Stage\\\":1}," +
            "\\\"3001\\\":{\\\"Stage\\\":1},\\\"3002\\\":{\\\"Stage\\\":1},\\\"3003\\\":{\\\"Stage\\\":1}}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Bridge\\\":{\\\"State\\\":3},\\\"AirStation\\\":{\\\"State\\\":3},\\\"OldTree\\\":{\\\"State\\\":5}}}\"}");
        Assert.Contains("OldTreeRewardMap(Clone)", run.Do("wait 3", "tree Game/UI/LevelList/Map1(Clone)/Level2"));

        // Touching (2, 0) and then sending YouWinHack to Game brings up the win award, which must
        // hold the Old Tree's reward UI; six seconds after OK, the quest state and
        // Profile_GameCompleted are read.
        string done = run.Do("touch 2 0", "wait 2", "send Game YouWinHack", "wait 0.5", "tree Game/UI/WinAward", "click Game/UI/WinAward/OK", "wait 6",
            "prefs Profile_BuildingsInfo", "prefs Profile_GameCompleted");
        Assert.Contains("OldTreeRewardUI(Clone)", done);
        Assert.Contains("\"OldTree\":{\"State\":" + (int)BuildingState.InProgress, done);
        Assert.Contains("\"Woodsman\":{\"State\":" + (int)AltarState.TutorialComplete, done);
        Assert.Contains("Profile_GameCompleted = 1", done);
    }

    [Fact]
    public void AHintCloudShowsItsPagesInTurnATapSkipsAndItClosesAtTheEnd()
    {
        GameRun run = new GameRun();
        run.Do("wait 0.1");
        // Two pages, "one" then "two"; GetDialog builds the cloud and ShowDialog starts it,
        // without any map input.
        DialogCloud cloud = DialogCloudAssistant.main.GetDialog(DialogCloudDirection.SmallRight,
            new System.Collections.Generic.List<DialogCloudInfo> { new DialogCloudInfo { Message = "one" }, new DialogCloudInfo { Message = "two" } });
        cloud.ShowDialog();

        Assert.Contains("Text [TextMeshProUGUI] \"one\"", run.Do("wait 0.2", "tree Game/DialogCloudSmallRight"));
        // The Escape key moves on to the second page; two seconds later the last page has ended
        // and tree reports the cloud as not found.
        Assert.Contains("Text [TextMeshProUGUI] \"two\"", run.Do("key Escape", "wait 0.2", "tree Game/DialogCloudSmallRight"));
        Assert.Contains("not found: Game/DialogCloudSmallRight", run.Do("wait 2", "tree Game/DialogCloudSmallRight"));
    }

    [Fact]
    public void BuyingTheAirStationSetsFirstTravellingAndShowsItsAward()
    {
        // Only level 5 is passed, levels are open up to 5, and there are 250 seed and no saved
        // buildings; the AirStation is touched at (9, 2).
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", " +
            "\"Profile_LevelsInfo\": \"{\\\"5\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":250}]\"}");
        string bought = run.Do("wait 4", "touch 9 2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 4", "tree Game/UI/Award_AirStation",
            "prefs Profile_FirstTraveling", "prefs Profile_BuildingsInfo");
        // Buying opens the AirStation award panel, sets Profile_FirstTraveling to 1 and saves the
        // AirStation as Purchased, while the Mill test above expects Active after its purchase.
        Assert.Contains("Award_AirStation [CPanel]", bought);
        Assert.Contains("Profile_FirstTraveling = 1", bought);
        Assert.Contains("\"AirStation\":{\"State\":" + (int)BuildingState.Purchased, bought);

        // Closing the award leaves a badge of 1 on Collections, and touching the station again
        // opens map selection with a Map2 card.
        Assert.Contains("Badge [TextMeshProUGUI] \"1\"", run.Do("click Game/UI/Award_AirStation/Back", "wait 2", "tree Game/UI/LevelListUI/Collections"));
        Assert.Contains("Map2 [Button, ButtonSound, SelectMapCard]", run.Do("touch 9 2", "wait 1", "tree Game/UI/SelectMap"));
    }

    [Fact]
    public void AnImmediateHideOfACloudFinishesIt()
    {
        GameRun run = new GameRun();
        run.Do("wait 0.1");
        // With an empty page list, an immediate show followed by an immediate hide must still
        // remove the cloud within 0.1 s.
        DialogCloud cloud = DialogCloudAssistant.main.GetDialog(DialogCloudDirection.SmallRight, new System.Collections.Generic.List<DialogCloudInfo>());
        cloud.SetVisible(true, true);
        cloud.SetVisible(false, true);
        Assert.Contains("not found: Game/DialogCloudSmallRight", run.Do("wait 0.1", "tree Game/DialogCloudSmallRight"));
    }
}
