/*
 * Checks the boosters picked in a level's popup before play starts. Each test builds a profile
 * with Open, clicks booster buttons under the popup, presses Play, and then reads the log, the
 * field's slot tree and the saved inventory. A booster's count drops only once the level starts.
 * Open calls SUBoosterButton.Reset first, because the bag of picked names is held on the type and
 * not on one run.
 */
using System.Linq;
using Xunit;

public class StartBoosterTests
{
    const string Popup = "Game/UI/LevelSelectedPopUp/";

    /// <summary>
    /// The game started with the inventory given (as JSON fields) and the popup of the level open:
    /// level of world 1's main road, or level 1 of the branch (touched at 4 2), whose field holds a
    /// time bomb.
    /// </summary>
    static GameRun Open(string inventory, int level = 1, string prefs = "", string touch = null)
    {
        // Resets the type-level picks before the new run, so the exact bag compared in the second
        // test holds only what that test clicked.
        SUBoosterButton.Reset();
        // The inventory text is spliced after "life":3, so it must begin with a comma;
        // ",\"suLightning\":2" gives {"life":3,"suLightning":2}. The level sets the current level
        // of road 0, and the branch stays at its level 1.
        GameRun run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":4,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + level + ",\\\"3\\\":1}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3" + inventory + "}]\"}");
        // Level buttons sit two units apart on the row y = 0, so level 1 is touched at 0 0 and
        // level 4 at 6 0; a given touch replaces this, as the branch's "touch 4 2" does.
        run.Do("wait 3", touch ?? "touch " + (level - 1) * 2 + " 0", "wait 2");
        return run;
    }

    [Fact]
    public void ABoosterPickedInThePopupFliesOntoTheFieldAtTheStartAndIsTakenFromTheProfile()
    {
        GameRun run = Open(",\\\"suLightning\\\":2");
        Assert.Contains("Chosen", run.Do("click " + Popup + "Boosters/BoosterLightning", "tree " + Popup + "Boosters/BoosterLightning"));
        // The slot tree is read 1.1 s after Play, once the booster has landed; a bomb that goes
        // off at once is why both bomb kinds are only checked to appear.
        string log = run.Do("click " + Popup + "Play", "wait 1.1", "tree Game/Slots");
        Assert.Contains("Start-level booster used: SUBoosterLightning", log);
        // A bomb that lands at once may have gone off already.
        Assert.Contains("HLineBomb", log);
        Assert.Contains("VLineBomb", log);
        // The profile held 2, so one use at the start leaves 1.
        Assert.Equal(1, ProfileAssistant.main.local_profile["suLightning"]);
        run.Do("wait 2");
        Assert.True(SessionAssistant.main.interaction);
    }

    [Fact]
    public void ABoosterIsTakenOnlyWhenTheLevelStartsAndOneWithACountOfZeroCantBePicked()
    {
        GameRun run = Open(",\\\"suLadybird\\\":1");
        // Ladybird has a count of 1 and can be picked, while Bombs has none in the inventory. The
        // prefs read right after the clicks still hold 1, because nothing is taken before the
        // start.
        string picked = run.Do("click " + Popup + "Boosters/BoosterLadybird", "click " + Popup + "Boosters/BoosterBombs", "tree " + Popup + "Boosters", "prefs Profile_Inventory");
        Assert.Contains("suLadybird\":1", picked);
        Assert.Equal(new[] { "suLadybird" }, SUBoosterButton.bag);

        // Going back and opening level 1 again at 0 0 shows no choice kept from before.
        Assert.DoesNotContain("Chosen", run.Do("click " + Popup + "Back", "wait 1", "touch 0 0", "wait 2", "tree " + Popup + "Boosters"));
        Assert.DoesNotContain("Start-level booster used", run.Do("click " + Popup + "Play", "wait 3"));
        Assert.Equal(1, ProfileAssistant.main.local_profile["suLadybird"]);
    }

    [Fact]
    public void TheTutorialLevelGivesItsBoosterFreeOnceNotTwiceAndThreeOnItsFirstWin()
    {
        GameRun run = Open("", 4);
        string shown = run.Do("tree " + Popup + "Boosters/BoosterLightning", "tree Game/UI/MapTutorial");
        // Carriage returns are stripped so the check holds with either line ending; the count "1"
        // must be followed directly by the Free line.
        Assert.Contains("Count [TextMeshProUGUI] \"1\"\n  Free", shown.Replace("\r", ""));
        Assert.Contains("this one is free", shown);
        Assert.Contains("Play the level", run.Do("click " + Popup + "Boosters/BoosterLightning", "wait 1", "tree Game/UI/MapTutorial"));

        // Reopening level 4 at 6 0 shows no tutorial, and the free booster now sits in the saved
        // inventory.
        string again = run.Do("click " + Popup + "Back", "wait 1", "touch 6 0", "wait 2", "tree Game/UI/MapTutorial", "prefs Profile_Inventory");
        Assert.DoesNotContain("TutorialWindow", again);
        Assert.Contains("\"suLightning\":1", again);
        run.Quit();
        // A fresh run from the same prefs file must still show 1, so the free gift is not granted
        // a second time.
        run = new GameRun(run.PrefsFile);
        run.Do("wait 3", "touch 6 0", "wait 2");
        Assert.Equal(1, ProfileAssistant.main.local_profile["suLightning"]);

        // PassLevelHack wins level 4 from the map; the award of 3 brings the count from 1 to 4.
        run.Do("click " + Popup + "Back", "wait 1", "send Game/UI/LevelList/Map1(Clone)/Level4 PassLevelHack", "wait 3", "click Game/UI/WinAward/OK", "wait 6");
        Assert.Equal(4, ProfileAssistant.main.local_profile["suLightning"]);
        Assert.Contains("Text [TextMeshProUGUI] \"3\"", run.Do("tree Game/UI/WinAwardBooster"));
    }

    [Fact]
    public void TheNuclearBombTakesTheTimeBombsOffTheField()
    {
        GameRun run = Open(",\\\"suNuclearBomb\\\":1", touch: "touch 4 2");
        run.Do("click " + Popup + "Boosters/BoosterNuclearBomb", "click " + Popup + "Play", "wait 1");
        Assert.Single(SessionAssistant.main.FindTimeBombs(), x => !x.chip.destroying);
        run.Do("wait 4");
        Assert.DoesNotContain(SessionAssistant.main.FindTimeBombs(), x => !x.chip.destroying);
        Assert.Equal(0, ProfileAssistant.main.local_profile["suNuclearBomb"]);
    }

    [Fact]
    public void TheFreezeStopsTheTimerAndAWonLevelStillBringsTheMapBack()
    {
        GameRun run = Open(",\\\"suFreezeTime\\\":1", 2, "\"DominantGameplay\": 1, ");
        run.Do("click " + Popup + "Boosters/BoosterFreezeTime", "click " + Popup + "Play", "wait 3");
        Assert.True(SessionAssistant.main.timeIsFreeze);
        float timeLeft = SessionAssistant.main.timeLeft;
        run.Do("wait 3");
        // Exact equality over 3 s shows the frozen clock did not move at all.
        Assert.Equal(timeLeft, SessionAssistant.main.timeLeft);
        // WaitUntil's log is joined to the drag's so the win message is caught whenever it
        // appears.
        Assert.Contains("Level 2 won", run.Do("drag 2 2 3 2") + run.WaitUntil(SessionAssistant.main.LevelIsOver) + run.Do("wait 1"));
        Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage());
        // The field's slots are all gone once the map is back.
        Assert.Empty(Slot.all);
    }
}
