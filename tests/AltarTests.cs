/*
 * Runs world 2's altar characters through scripted play and checks the results. WorldTwo writes a
 * prefs file that puts the player on map 2 with the chosen altar states, coins and lives. Each
 * test then passes GameRun.Do a list of click, touch, wait, prefs and tree commands and searches
 * the text it returns. Some tests also read live objects such as LevelMap.main or the popups found
 * in the scene. Saved states are compared with casts of AltarState, and a few tests put back
 * statics they changed before they return.
 */
using Xunit;

public class AltarTests
{
    /// <summary>
    /// Path prefix of the map instance under the level list, used to reach the altar buildings and
    /// the portal's stone in tree dumps.
    /// </summary>
    const string Map = "Game/UI/LevelList/Map2(Clone)/";

    /// <summary>
    /// World 2 with levels 6 and 7 passed (8 too with allPassed), the altars in the states given
    /// (Trader, Fairy, Hermit, Portal) and the coins and lives given; with sevenPassed off, level 7
    /// is not passed.
    /// </summary>
    internal static GameRun WorldTwo(string states, int coins, int lives = 1, int openTo = 8, bool allPassed = false, bool sevenPassed = true)
    {
        // The prefs are JSON whose Profile_* values are JSON strings, so inner quotes are written
        // as \" (C# "\\\""). Level 6 is always passed, level 7 only with sevenPassed and level 8
        // only with allPassed.
        string levels = "{\\\"6\\\":{\\\"Stage\\\":1}" + (sevenPassed ? ",\\\"7\\\":{\\\"Stage\\\":1}" : "") + (allPassed ? ",\\\"8\\\":{\\\"Stage\\\":1}" : "") + "}";
        string[] names = { "Trader", "Fairy", "Hermit", "Portal" };
        // states must hold at least four comma-separated values, one per name in order, or
        // values[i] throws IndexOutOfRangeException; for example "1,0,0,0" gives Trader State 1
        // and Fairy, Hermit and Portal State 0.
        string[] values = states.Split(',');
        string buildings = "";
        for (int i = 0; i < names.Length; i++)
            buildings += (i > 0 ? "," : "") + "\\\"" + names[i] + "\\\":{\\\"State\\\":" + values[i] + "}";
        // World 1 is saved with State 3 and world 2 with State 1. CurrentLevel and OpenLevel both
        // take openTo. Inventory holds the coins as "seed" and the lives as "life", and
        // Profile_GameCompleted follows allPassed.
        return GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":" + openTo + "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":" + openTo + "}\", \"Profile_LevelsInfo\": \"" + levels + "\", " +
            "\"Profile_Inventory\": \"[{},{\\\"seed\\\":" + coins + ",\\\"life\\\":" + lives + "}]\", \"Profile_GameCompleted\": " + (allPassed ? 1 : 0) + ", " +
            "\"Profile_BuildingsInfo\": \"{\\\"2\\\":{" + buildings + "}}\"}");
    }

    [Fact]
    public void AfterItsLevelTheCharacterAppearsAndAClickOpensItsPopup()
    {
        GameRun run = WorldTwo("0,0,0,0", 150);
        // The map is left and entered again through the world selector, so the altar check runs on
        // entry; the saved buildings are then dumped to see the Trader raised to Show.
        string appeared = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 4", "prefs Profile_BuildingsInfo");
        Assert.Contains("\"Trader\":{\"State\":" + (int)AltarState.Show, appeared);
        // Input must be enabled again once the map switch and the character's appearance are done,
        // or the touch below would do nothing.
        Assert.True(ZXInteraction.IsEnabled);

        // The touch at (1,-3) reaches the character whose trading popup is read; the popup offers
        // 2 lives for 100 coins, the prices the next test pays.
        string popup = run.Do("touch 1 -3", "wait 3", "tree Game/UI/AltarTrading");
        Assert.Contains("TitleText [TextMeshProUGUI] \"Trader\"", popup);
        // Carriage returns are stripped so the two-line match holds whatever line ending the tree
        // dump uses.
        Assert.Contains("Life [FlyerTarget]\n        Count [TextMeshProUGUI] \"2\"", popup.Replace("\r", ""));
        Assert.Contains("Seed [FlyerTarget]\n        Count [TextMeshProUGUI] \"100\"", popup.Replace("\r", ""));
    }

    [Fact]
    public void ACharacterWithNothingToOfferYetTellsItInItsCloud()
    {
        // The Trader is at State 1 and level 7 is neither passed nor beyond the open level, so
        // touching the character gives a cloud naming level 7 instead of the trading popup.
        GameRun run = WorldTwo("1,0,0,0", 150, openTo: 7, sevenPassed: false);
        string cloud = run.Do("wait 2", "touch 1 -3", "wait 0.5", "tree Game/DialogCloudSmallRight", "tree Game/UI/AltarTrading");
        Assert.Contains("Text [TextMeshProUGUI] \"Bring me the thing from level 7\"", cloud);
        Assert.Contains("not active: Game/UI/AltarTrading", cloud);
    }

    [Fact]
    public void TradingPaysTheItemsGivesTheRewardsAndTheCharacterLeaves()
    {
        // With 250 coins the trade can be paid: 250 − 100 = 150 coins, and 1 + 2 = 3 lives, as the
        // asserts below read from prefs and the counters.
        GameRun run = WorldTwo("2,2,2,6", 250);
        string traded = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 2", "touch 1 -3", "wait 3",
            "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5", "prefs Profile_BuildingsInfo", "prefs Profile_Inventory", "prefs SavedAchiev", "tree Game/UI/LevelListUI");
        Assert.Contains("\"Trader\":{\"State\":" + (int)AltarState.TutorialComplete, traded);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":150,\"life\":3}]", traded);
        Assert.Contains("Lives [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"3\"", traded);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"150\"", traded);
        // Trading also counts toward the world-2 achievement for helping the characters; its saved
        // entry must show CurrState 1.
        Assert.Contains("{\"Id\":\"WorldSecondary_SecHelpAllCharacters__2\",\"CurrState\":1,", traded);
        // The saved state is TutorialComplete but the live Building holds HideObject, so the
        // character is gone from the map while its record stays done.
        Assert.Equal((int)AltarState.HideObject, LevelMap.main.mapBuildings.Find(x => x.name == "Trader").State);
    }

    [Fact]
    public void TradingWithTooFewItemsShowsAHintAndPaysNothing()
    {
        // 50 coins is below the 100-coin price, so Buy brings up NotEnoughResources and clicking
        // that shows the cloud hint.
        GameRun run = WorldTwo("2,2,2,6", 50);
        string hint = run.Do("wait 2", "touch 1 -3", "wait 3", "click Game/UI/AltarTrading/CharactersConverted/Buy",
            "click Game/UI/AltarTrading/CharactersConverted/NotEnoughResources", "wait 0.5", "tree Game/DialogCloudVeryBigRight", "prefs Profile_Inventory");
        Assert.Contains("Text [TextMeshProUGUI] \"Bring me more\"", hint);
        // Inventory and Trader state are unchanged, so a failed trade pays nothing and keeps the
        // character at Show.
        Assert.Contains("Profile_Inventory = [{},{\"seed\":50,\"life\":1}]", hint);
        Assert.Equal((int)AltarState.Show, LevelMap.main.mapBuildings.Find(x => x.name == "Trader").State);
    }

    [Fact]
    public void TakingTheGiftAddsItMarksTheCharacterDoneAndOpensItsLevels()
    {
        // The Fairy's gift at (3,-3) costs nothing: from 0 coins the claim leaves 50. It also
        // raises the open level from openTo 7 to 8.
        GameRun run = WorldTwo("2,2,2,6", 0, openTo: 7);
        string gift = run.Do("wait 2", "touch 3 -3", "wait 3", "click Game/UI/AltarPresent/CharactersPresents/Claim", "wait 8",
            "prefs Profile_BuildingsInfo", "prefs Profile_Inventory", "prefs Profile_OpenLevel", "tree Game/UI/LevelListUI/Coins");
        Assert.Contains("\"Fairy\":{\"State\":" + (int)AltarState.TutorialComplete, gift);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":50,\"life\":1}]", gift);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"50\"", gift);
        Assert.Contains("Profile_OpenLevel = {\"0\":8}", gift);
    }

    [Fact]
    public void AcceptingTheQuestMarksItBoughtAndOffersItsLevel()
    {
        GameRun run = WorldTwo("2,2,2,6", 0);
        // The quest popup is dumped before Accept, so the "200" count read below comes from the
        // offer, not from the later play-level popup.
        string quest = run.Do("wait 2", "touch 5 -3", "wait 3", "tree Game/UI/AltarQuest", "click Game/UI/AltarQuest/CharactersQuest/Accept", "wait 3",
            "prefs Profile_BuildingsInfo", "tree Game/UI/AltarPlayLevel");
        Assert.Contains("Count [TextMeshProUGUI] \"200\"", quest);
        // Accept saves the Hermit as WindowUnlock and opens the AltarPlayLevel popup in place of
        // the quest.
        Assert.Contains("\"Hermit\":{\"State\":" + (int)AltarState.WindowUnlock, quest);
        Assert.Contains("CharactersLevels [AltarPlayLevelPopup]", quest);
    }

    [Fact]
    public void PayingOpensTheChestAndOkFliesItsRewardsIn()
    {
        // At Hermit state 5 the touch opens the chest. Buy takes 200 of the 250 coins at once,
        // leaving 50, before any reward arrives.
        GameRun run = WorldTwo("2,2,5,6", 250);
        string paid = run.Do("wait 2", "touch 5 -3", "wait 3", "click Game/UI/AltarChest/CharactersChest/Buy", "wait 1");
        Assert.Equal(50, ProfileAssistant.main.local_profile["seed"]);
        // The chest animator's OpenChest flag shows that paying starts the opening animation while
        // the popup stays up.
        Assert.True(UnityEngine.Object.FindObjectOfType<AltarChestPopup>().transform.Find("Chest").GetComponent<UnityEngine.Animator>().GetBool("OpenChest"));

        string opened = run.Do("click Game/UI/AltarChest/CharactersChest/OK", "wait 3", "prefs Profile_Inventory", "prefs Profile_BuildingsInfo");
        // OK flies the rewards in: 50 + 300 = 350 coins, after which the Hermit is saved as done.
        Assert.Contains("Profile_Inventory = [{},{\"seed\":350,\"life\":1}]", opened);
        Assert.Contains("\"Hermit\":{\"State\":" + (int)AltarState.TutorialComplete, opened);
    }

    [Fact]
    public void WinningTheQuestsLevelMovesTheHermitOnToItsChestWhichPaysTheRewardOnce()
    {
        GameRun run = WorldTwo("2,2,2,6", 250, lives: 3);
        // The profile flag is cleared before the level starts from the map.
        ProfileAssistant.main.local_profile.LevelTutorialShowing = false;
        string accepted = run.Do("wait 2", "touch 5 -3", "wait 3", "click Game/UI/AltarQuest/CharactersQuest/Accept", "wait 3", "prefs Profile_Inventory",
            "click Game/UI/AltarPlayLevel/CharactersLevels/Start", "wait 1", "send Game YouWinHack", "wait 2", "click Game/UI/WinAward/OK", "wait 6",
            "prefs Profile_BuildingsInfo", "tree " + Map + "Hermit");
        // Accepting the quest takes nothing, so the inventory still reads 250 coins and 3 lives
        // between Accept and Start.
        Assert.Contains("Profile_Inventory = [{},{\"seed\":250,\"life\":3}]", accepted);
        // YouWinHack wins the Hermit's level; returning to the map saves CanObtainReward with
        // Completed set, and a HermitChest instance appears under the building.
        Assert.Contains("\"Hermit\":{\"State\":" + (int)AltarState.CanObtainReward + ",\"UpgradeLevel\":0,\"Completed\":true}", accepted);
        Assert.Contains("HermitChest(Clone)", accepted);

        // The level's trailers may have brought gems and mana: the coins and lives are read alone.
        run.Do("touch 5 -3", "wait 3", "click Game/UI/AltarChest/CharactersChest/Buy", "wait 1", "click Game/UI/AltarChest/CharactersChest/OK", "wait 4");
        // Same chest arithmetic as above, 250 − 200 + 300 = 350, and the 3 lives are untouched, so
        // the reward is paid once across the win and the chest.
        Assert.Equal(350, ProfileAssistant.main.local_profile["seed"]);
        Assert.Equal(3, ProfileAssistant.main.local_profile["life"]);
    }

    [Fact]
    public void TheHermitsChestAsTheWorldsLastPartClosesBeforeTheGameFinishPopupOpens()
    {
        // All four altars are past their quests and level 8 is passed, so opening the Hermit's
        // chest finishes the world; 230 − 200 leaves 30 coins.
        GameRun run = WorldTwo("6,6,5,6", 230, allPassed: true);
        // The game-finish popup must stay closed while the chest is still open.
        Assert.Contains("not active: Game/UI/GameFinish", run.Do("wait 2", "touch 5 -3", "wait 3", "click Game/UI/AltarChest/CharactersChest/Buy", "wait 1", "tree Game/UI/GameFinish"));

        // OK closes the chest and credits 300 (30 + 300 = 330). Only then does GameFinish open,
        // offering 1000.
        string opened = run.Do("click Game/UI/AltarChest/CharactersChest/OK", "wait 3", "tree Game/UI/AltarChest", "tree Game/UI/LevelListUI/Coins", "tree Game/UI/GameFinish");
        Assert.Contains("not active: Game/UI/AltarChest", opened);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"330\"", opened);
        Assert.Contains("Count [TextMeshProUGUI] \"1000\"", opened);

        // Claiming adds the 1000: 330 + 1000 = 1330.
        string claimed = run.Do("click Game/UI/GameFinish/Claim", "wait 7", "tree Game/UI/LevelListUI/Coins");
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"1330\"", claimed);
    }

    [Fact]
    public void ShortOfCoinsTheChestOpensBuyCoins()
    {
        // 120 coins against the chest's 200 price: Buy opens win_BuyCoins with a shortfall of 200
        // − 120 = 80, and the coins stay at 120.
        GameRun run = WorldTwo("2,2,5,6", 120);
        string buy = run.Do("wait 2", "touch 5 -3", "wait 3", "click Game/UI/AltarChest/CharactersChest/Buy", "wait 1", "tree Game/UI/win_BuyCoins/YouNeed");
        Assert.Contains("YouNeed [TextMeshProUGUI, GoldEnoughCounter] \"80\"", buy);
        Assert.Equal(120, ProfileAssistant.main.local_profile["seed"]);
        // GoldEnoughCounter.Price is static, so it is set back to 0 to keep the 80 from reaching
        // later tests in the same process.
        GoldEnoughCounter.Price = 0;
    }

    [Fact]
    public void WithLivesTheCharactersLevelStartsAsAnAltarLevel()
    {
        // At Hermit state 3 the touch opens the play-level popup directly, and Start loads level 8
        // as an Altar level tied to the Hermit building.
        GameRun run = WorldTwo("2,2,3,6", 0);
        run.Do("wait 2", "touch 5 -3", "wait 3", "click Game/UI/AltarPlayLevel/CharactersLevels/Start", "wait 0.5");
        Assert.Equal(8, LevelProfile.main.level);
        Assert.Equal(LevelMapType.Altar, LevelProfile.main.LevelType);
        Assert.Equal("Hermit", LevelProfile.main.AltarBuildingName);
        CutScene.IsPlaying = false; // level 8's tutorial has begun: its static would outlive this game
    }

    [Fact]
    public void WithoutLivesTheNotEnoughLivesPageOpens()
    {
        // With 0 lives the touch opens the no-lives page instead of the play-level popup, which
        // stays inactive.
        GameRun run = WorldTwo("2,2,3,6", 0, lives: 0);
        string page = run.Do("wait 2", "touch 5 -3", "wait 3", "tree Game/UI/NotEnoughLifes", "tree Game/UI/AltarPlayLevel");
        Assert.Contains("Title [TextMeshProUGUI, LocalizedText] \"No lives left\"", page);
        Assert.Contains("not active: Game/UI/AltarPlayLevel", page);
    }

    [Fact]
    public void TheTeleportStoneFliesToItsTargetAndLightsItsStage()
    {
        // Every altar is at state 6 and the game is completed, so the portal shows its own visual
        // and its Stone1 is not yet active.
        GameRun run = WorldTwo("6,6,6,6", 0, allPassed: true);
        Assert.Contains("not active: " + Map + "Portal/Stone1", run.Do("wait 2", "tree " + Map + "Portal/Stone1"));
        Assert.Contains("PortalVisual(Clone)", run.Do("tree " + Map + "Portal")); // no chest: its own visual at the end

        // The GameFinish popup is made visible by a direct message; claiming sends the stone to
        // the portal, where Stone1 must then be active, and a cloud announces it.
        string flown = run.Do("send Game/UI/GameFinish SetVisible true", "click Game/UI/GameFinish/Claim", "wait 7", "tree " + Map + "Portal/Stone1", "tree Game/DialogCloudSmallRight");
        Assert.Contains("Stone1\n", flown.Replace("\r", ""));
        Assert.Contains("Text [TextMeshProUGUI] \"A stone has come home\"", flown);
        // Six seconds later no stone is left directly under the map, so the flying copy does not
        // remain once it lands.
        Assert.Contains("not found: " + Map + "Stone1", run.Do("wait 6", "tree " + Map + "Stone1"));
    }

    [Fact]
    public void AGiftWithMoreRewardsThanAContainerHoldsFillsTheNextContainer()
    {
        GameRun run = WorldTwo("2,2,2,6", 0, openTo: 7);
        run.Do("wait 2", "touch 3 -3", "wait 3");
        AltarPresentPopup popup = UnityEngine.Object.FindObjectOfType<AltarPresentPopup>();
        // A second awards container holding at most 3 items is added under the popup, for the
        // overflow to land in.
        ItemUIContainer second = new UnityEngine.GameObject("Awards2").AddComponent<ItemUIContainer>();
        second.Key = "awards";
        second.ItemsMax = 3;
        second.transform.SetParent(popup.transform);
        Building fairy = LevelMap.main.mapBuildings.Find(x => x.name == "Fairy");
        // Four copies of the Fairy's first reward exceed one container; after SetBuilding fills
        // again, 3 go to the popup's own container, found before Awards2 because Awards2 was
        // parented last, and 1 goes to the new one.
        fairy.RewardItems = new[] { fairy.RewardItems[0], fairy.RewardItems[0], fairy.RewardItems[0], fairy.RewardItems[0] };
        popup.SetBuilding((AltarBuilding)fairy);
        run.Do("wait 0.1");
        Assert.Equal(3, popup.GetComponentInChildren<ItemUIContainer>().transform.childCount);
        Assert.Equal(1, second.transform.childCount);
    }
}
