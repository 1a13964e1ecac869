/*
 * Exercises the UI pages by feeding GameRun.Do text commands (clicks, keys, waits, sends) and
 * searching the text that its tree and prefs commands return. Settings are shown to persist by
 * quitting one run and starting a second run on its PrefsFile. Two tests set static fields
 * directly (CPanel.uiAnimation, GoldEnoughCounter.Price) and put them back to 0 before they end,
 * so a value left behind would carry into other tests.
 */
using Xunit;

public class UIPagesTests
{
    /// <summary>
    /// Prefix joined to a child name to address settings controls, so "click " + Settings + "Sound"
    /// targets Game/UI/Settings/Sound.
    /// </summary>
    const string Settings = "Game/UI/Settings/";

    [Fact]
    public void SettingsChangesShowAndAreKeptOnTheNextStart()
    {
        GameRun first = new GameRun();
        // The clicks come first and the tree command comes last, so the returned dump shows the
        // page after every toggle has been clicked once.
        string tree = first.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "SystemCursorToggle", "click " + Settings + "NotificationsToggle",
            "click " + Settings + "RelaxModeToggle", "click " + Settings + "LevelTutorShowToggle", "click " + Settings + "Sound", "tree Game/UI/Settings");
        Assert.Contains("Icon [Image, MuteIcon] <SoundOff>", tree);
        // The first run quits before the second run is built, so the second run starts from the
        // prefs file the first one left.
        first.Quit();

        // A fresh run on the same PrefsFile must show the four toggle states and the mute icon
        // that the first run left.
        string kept = new GameRun(first.PrefsFile).Do("click Game/UI/LevelListUI/Settings", "tree Game/UI/Settings");
        Assert.Contains("SystemCursorToggle [Toggle, ToggleSound] on", kept);
        Assert.Contains("NotificationsToggle [Toggle, ToggleSound] off", kept);
        Assert.Contains("RelaxModeToggle [Toggle, ToggleSound] on", kept);
        Assert.Contains("LevelTutorShowToggle [Toggle, ToggleSound] off", kept);
        Assert.Contains("Icon [Image, MuteIcon] <SoundOff>", kept);
    }

    [Fact]
    public void PickingAGameModeSetsAndSavesIt()
    {
        GameRun run = new GameRun();
        // The prefs commands print key = value lines between the clicks, so each printed value is
        // the state right after the click before it.
        string output = run.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "ChangeGameplayModeButton", "prefs ChangeGameModePopupShowed",
            "click Game/UI/ChangeGameMode/Time", "prefs DominantGameplay", "click Game/UI/ChangeGameMode/Relax", "prefs Profile_RelaxMode", "prefs DominantGameplay");

        Assert.Contains("ChangeGameModePopupShowed = 1", output);
        // With carriage returns stripped, the trailing newline makes sure the line reads exactly 1
        // and is not the start of a longer number.
        Assert.Contains("DominantGameplay = 1\n", output.Replace("\r", ""));
        Assert.Contains("Profile_RelaxMode = 1", output);
        // DominantGameplay is printed last, so the trimmed output must end with it: picking Relax
        // still leaves it at 1.
        Assert.EndsWith("DominantGameplay = 1", output.Trim());
    }

    [Fact]
    public void PickingALanguageRefillsTheLabels()
    {
        GameRun run = new GameRun();
        // The dropdown is opened first so that its Dropdown List exists before Item 1 is clicked.
        string output = run.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "LanguageDropdown",
            "click " + Settings + "LanguageDropdown/Dropdown List/Item 1: Russian", "tree " + Settings + "Title");

        // The title must now come from the Russian text, which shows that the LocalizedText labels
        // were filled again.
        Assert.Contains("Title [TextMeshProUGUI, LocalizedText] \"Настройки\"", output);
    }

    [Fact]
    public void BackKeyClosesTheTopPageUnlessLocked()
    {
        GameRun run = new GameRun();
        run.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "ChangeGameplayModeButton");

        // While uiAnimation is 1, Escape must leave ChangeGameMode open; setting it back to 0 lets
        // the next Escape act.
        CPanel.uiAnimation = 1;
        Assert.Contains("ChangeGameMode [CPanel", run.Do("key Escape", "tree Game/UI"));
        CPanel.uiAnimation = 0;

        string tree = run.Do("key Escape", "tree Game/UI");
        Assert.DoesNotContain("ChangeGameMode [CPanel", tree);
        // Each Escape closes only the top page: first ChangeGameMode, leaving Settings, then
        // Settings, leaving LevelList. The two leading spaces pin each page one level under
        // Game/UI in the dump.
        Assert.Contains("  Settings [CPanel", tree);
        Assert.Contains("  LevelList [CPanel", run.Do("key Escape", "tree Game/UI"));
    }

    [Fact]
    public void UnseenHelpPagesShowInTurnAndClosingMarksThemSeen()
    {
        GameRun run = new GameRun();
        Assert.Contains("  HelpMatch [CPanel", run.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "Help", "tree Game/UI"));
        // Closing HelpMatch brings up the next unseen page, HelpBoosters, after a short wait.
        Assert.Contains("  HelpBoosters [CPanel", run.Do("click Game/UI/HelpMatch/Close", "wait 0.1", "tree Game/UI"));
        // Closing HelpBoosters without DontShowAgain records only HelpMatch, with a count of 1.
        Assert.Contains("Profile_HelpRunDict = {\"HelpMatch\":1}", run.Do("click Game/UI/HelpBoosters/Close", "prefs Profile_HelpRunDict"));

        // Opening Help again skips HelpMatch, because it is already recorded.
        string again = run.Do("click " + Settings + "Help", "tree Game/UI");
        Assert.DoesNotContain("HelpMatch [CPanel", again);
        // DontShowAgain before Close adds HelpBoosters to the dict next to HelpMatch.
        Assert.Contains("Profile_HelpRunDict = {\"HelpMatch\":1,\"HelpBoosters\":1}",
            run.Do("click Game/UI/HelpBoosters/DontShowAgain", "click Game/UI/HelpBoosters/Close", "prefs Profile_HelpRunDict"));
    }

    [Fact]
    public void TurningOffLevelTutorialsAsksFirst()
    {
        GameRun run = new GameRun();
        // The prefs line shows that opening the question alone leaves Profile_LevelTutorShowing at
        // 1.
        string output = run.Do("click Game/UI/LevelListUI/Settings", "click " + Settings + "TurnOffLevelTutorials", "tree Game/UI/CutSceneTurnOffConfirmation", "prefs Profile_LevelTutorShowing");

        Assert.Contains("Question [TextMeshProUGUI, LocalizedText] \"Turn off level tutorials?\"", output);
        Assert.Contains("Profile_LevelTutorShowing = 1", output);
    }

    [Fact]
    public void BuyCoinsOffersThePacksClosestToTheShortfallAndBillingDoesNotPay()
    {
        // The inventory holds 50 seed, so against a price of 250 the page reports 250 - 50 = 200
        // still needed.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":50}]\"}");
        // Price is static, so it is reset to 0 at the end of the test.
        GoldEnoughCounter.Price = 250;
        UIAssistant.main.ShowPage("win_BuyCoins", false, true); // as a page short of 250 coins opens it

        string page = run.Do("tree Game/UI/win_BuyCoins");
        Assert.Contains("YouNeed [TextMeshProUGUI, GoldEnoughCounter] \"200\"", page);
        // For a 200 shortfall, gold_100 and gold_300 are offered and gold_800 is not.
        Assert.Contains("gold_100 [", page);
        Assert.Contains("gold_300 [", page);
        Assert.DoesNotContain("gold_800 [", page);

        string bought = run.Do("click Game/UI/win_BuyCoins/gold_300", "tree Game/UI/LevelListUI/Coins");
        // The purchase is logged as unpaid and the Coins counter still reads 50, so nothing was
        // credited.
        Assert.Contains("Purchase of gold_300: unpaid", bought);
        Assert.Contains("\"50\"", bought);
        GoldEnoughCounter.Price = 0;
    }

    [Fact]
    public void CounterRollsToItsNewValue()
    {
        GameRun run = new GameRun();
        // Right after SetValue the counter must not yet read 150; after a 1.5 second wait it must.
        Assert.DoesNotContain("\"150\"", run.Do("send Game/UI/LevelListUI/Coins SetValue 150", "tree Game/UI/LevelListUI/Coins"));
        Assert.Contains("\"150\"", run.Do("wait 1.5", "tree Game/UI/LevelListUI/Coins"));
    }
}
