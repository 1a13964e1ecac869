/*
 * Tests the in-level slot machine, its saved cooldown, coin-bought spins and its rewards, and the
 * time-bomb popup that the sapper answers. Play starts a level from prefs with the inventory
 * given, and Cooldown writes a saved next-play time that many minutes ahead. Spins are not played
 * out: Outcome reads the SlotState integer the spin gave the machine's Animator and sends the
 * matching animation event so the reward runs. ExplodeTheTimeBomb sets up the branch level's time
 * bomb to go off on the next move.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BanditTests
{
    const string Machine = "Game/UI/Bandit/Machine";

    /// <summary>
    /// The game started with the inventory given (as JSON fields) and the prefs given, and the Play
    /// of level 1 pressed, or of the branch's level 3 (touched at 4 6), whose time bomb at (0,5) no
    /// line reaches.
    /// </summary>
    static GameRun Play(string inventory, string prefs = "", string touch = "touch 0 0")
    {
        // World 0 and branch 3 are both open to level 3, and the current levels are 1 and 3, so
        // touch 0 0 picks level 1 and touch 4 6 the branch's level 3.
        GameRun run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":1,\\\"3\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3" + inventory + "}]\"}");
        run.Do("wait 3", touch, "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    /// <summary>
    /// A cooldown running for the minutes given, as the profile saves it.
    /// </summary>
    static string Cooldown(double minutes)
    {
        // The "o" round-trip format matches what the profile writes. A positive count of minutes
        // leaves the machine on cooldown when the game starts.
        return "\"Profile_BanditInfo\": \"{\\\"NextPlayTime\\\":\\\"" + DateTime.Now.AddMinutes(minutes).ToString("o") + "\\\"}\", ";
    }

    /// <summary>
    /// The outcome the spin gave the machine's animator (SlotState), and the animation event its
    /// reel calls at the end.
    /// </summary>
    static int Outcome(GameRun run)
    {
        int state = EngineHost.Find(Machine).GetComponent<Animator>().GetInteger("SlotState");
        string[] events = { "WinLife", "WinBirds", "WinLighting", "WinBombs", "WinMoves", "WinGold" };
        // States 111 to 116 map in order onto the six reward events, for example 116 → events[5] =
        // "WinGold"; any other value sends ShowLose.
        run.Do("send " + Machine + " " + (state >= 111 && state <= 116 ? events[state - 111] : "ShowLose"), "wait 2");
        return state;
    }

    [Fact]
    public void ASpinGivesItsWeightedOutcomeAndStartsTheThirtyMinuteCooldownSaved()
    {
        // Starting with 100 coins, the gold outcome 116 brings them to 200, so that outcome pays
        // 100.
        GameRun run = Play(",\\\"seed\\\":100");
        run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Spin", "wait 0.5");
        Assert.Equal(116, Outcome(run));
        string shown = run.Do("tree Game/UI/Bandit/Coins", "prefs Profile_BanditInfo", "tree " + Machine + "/TimerLabel");
        Assert.Contains("\"200\"", shown);
        Assert.Equal(200, ProfileAssistant.main.local_profile["seed"]);
        // After 2.5 s of waits the 30-minute timer reads 29:5x, and the saved NextPlayTime lies
        // 29.9 to 30 minutes ahead.
        Assert.Contains("\"29:5", shown);
        DateTime next = ProfileAssistant.main.local_profile.bandit.NextPlayTime;
        Assert.InRange((next - DateTime.Now).TotalMinutes, 29.9, 30);
        // The saved prefs hold NextPlayTime to the second, so its formatted prefix must appear in
        // the dump.
        Assert.Contains(next.ToString("yyyy-MM-ddTHH:mm:ss"), shown);
    }

    [Fact]
    public void TheSavedCooldownHoldsAfterARestart()
    {
        GameRun run = Play(",\\\"seed\\\":10", Cooldown(20));
        // A 20-minute cooldown is in the prefs, so Spin does nothing: no UseBandit is logged and
        // the label reads 19:5x.
        string log = run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Spin", "wait 1.5", "tree " + Machine + "/TimerLabel");
        Assert.DoesNotContain("UseBandit", log);
        Assert.Contains("\"19:5", log);
    }

    [Fact]
    public void DuringTheCooldownSeventyFiveCoinsBuyASpinAtOnce()
    {
        GameRun run = Play(",\\\"seed\\\":100", Cooldown(20));
        // Buy skips the cooldown for 75 coins, 100 − 75 = 25, saved at once, and starts a fresh
        // 30-minute cooldown.
        string log = run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Buy", "wait 2");
        Assert.Contains("UseBandit", log);
        Assert.Equal(25, ProfileAssistant.main.local_profile["seed"]);
        Assert.Contains("\"seed\":25", run.Do("prefs Profile_Inventory"));
        Assert.Equal(116, Outcome(run));
        Assert.InRange((ProfileAssistant.main.local_profile.bandit.NextPlayTime - DateTime.Now).TotalMinutes, 29.9, 30);
    }

    [Fact]
    public void WithTooFewCoinsBuyOpensBuyCoinsAndNothingIsPaid()
    {
        GameRun run = Play(",\\\"seed\\\":50", Cooldown(20));
        string log = run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Buy", "wait 2", "tree Game/UI/win_BuyCoins/YouNeed");
        Assert.Equal("win_BuyCoins", UIAssistant.main.GetCurrentPage());
        // With 50 coins the 75-coin spin is short by 75 − 50 = 25, so the buy-coins page opens and
        // nothing is paid.
        Assert.Contains("YouNeed [TextMeshProUGUI, GoldEnoughCounter] \"25\"", log);
        Assert.DoesNotContain("UseBandit", log);
        Assert.Equal(50, ProfileAssistant.main.local_profile["seed"]);
    }

    [Fact]
    public void TheMovesLifeAndBoosterOutcomesGiveTheirRewards()
    {
        // The LifeLimit of 5 leaves room above the 3 starting lives, so the life outcome can raise
        // them to 4.
        GameRun run = Play(",\\\"seed\\\":1000", "\"Profile_LifeLimit\": 5, ");
        run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Spin", "send " + Machine + " WinMoves", "wait 2");
        // The moves outcome sets the level's moves to 25, and play goes on in the field.
        Assert.Equal(25, SessionAssistant.main.movesCount);
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        Assert.True(SessionAssistant.main.isPlaying);

        run.Do("click Game/UI/Field/Bandit", "click " + Machine + "/Buy", "wait 2", "send " + Machine + " WinLife", "wait 0.5");
        // The life outcome first shows the lives page, then returns to the machine with the life
        // added.
        Assert.Equal("LifesIconUI", UIAssistant.main.GetCurrentPage());
        run.Do("wait 1.5");
        Assert.Equal(4, ProfileAssistant.main.local_profile["life"]);
        Assert.Equal("Bandit", UIAssistant.main.GetCurrentPage());

        string log = run.Do("click " + Machine + "/Buy", "wait 2", "send " + Machine + " WinBombs", "wait 2");
        Assert.Contains("Plasma plays Move", log); // the bomb drops on a random chip and goes off (in the top row it finds nothing above)
        // Spin was free, and the two spins after it were bought at 75 each: 1000 − 150 = 850.
        Assert.Equal(1000 - 75 * 2, ProfileAssistant.main.local_profile["seed"]);
    }

    /// <summary>
    /// The branch's level 3 with its time bomb at (0,5) one move from going off, and a move that
    /// leaves it alone; gives the log.
    /// </summary>
    static string ExplodeTheTimeBomb(GameRun run)
    {
        // Only the bomb in column 0 is set to one move left, and the move is chosen with both ends
        // at x ≥ 1 so the swap cannot touch it.
        SessionAssistant.main.FindTimeBombs().Single(x => x.chip.slot.coord.x == 0).CurrTimerVal = 1;
        SessionAssistant.Move next = SessionAssistant.main.FindMoves().First(x => x.from.x >= 1 && x.to.x >= 1);
        return run.Do("drag " + next.from.x + " " + next.from.y + " " + next.to.x + " " + next.to.y, "wait 1");
    }

    [Fact]
    public void AfterATimeBombWentOffTheSapperAddsItsSectorsAndTheLevelGoesOn()
    {
        // The branch level is reached at touch 4 6 with one sapper in the inventory.
        GameRun run = Play(",\\\"sapper\\\":1", touch: "touch 4 6");
        string log = ExplodeTheTimeBomb(run);
        Assert.Contains("AddEvent <<< TimeBombPopup", log);
        Assert.Equal("TimeBombPopup", UIAssistant.main.GetCurrentPage());
        Assert.Contains("Count [TextMeshProUGUI, ItemCounter] \"1\"", run.Do("tree Game/UI/TimeBombPopup/Sapper"));
        // The bomb that went off is the one whose timer has reached 0 or below.
        TimeBomb bomb = SessionAssistant.main.FindTimeBombs().Single(x => x.CurrTimerVal <= 0);

        log = run.Do("click Game/UI/TimeBombPopup/Sapper", "wait 1");
        // The sapper resets that bomb to 5 moves, uses the one sapper and closes the popup, and
        // the level keeps playing.
        Assert.Equal(5, bomb.CurrTimerVal);
        Assert.Equal(0, ProfileAssistant.main.local_profile["sapper"]);
        Assert.Contains("RemoveEvent <<< TimeBombPopup", log);
        Assert.DoesNotContain("lost", log);
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        Assert.True(SessionAssistant.main.isPlaying);
        Assert.False(SessionAssistant.main.finishGameActivated);
        // Chips fall after the last move, so the field must settle before a new swap is looked up.
        FieldObjectTests.Settle(run); // the next swap is picked from the field the falling chips left
        SessionAssistant.Move move = SessionAssistant.main.FindMoves().First(x => x.from.x >= 1 && x.to.x >= 1);
        // One move after the sapper, the bomb counts down from 5 to 4.
        Assert.Contains("Time bomb (0, 5): 4 moves left", run.Do("drag " + move.from.x + " " + move.from.y + " " + move.to.x + " " + move.to.y, "wait 1"));
    }

    [Fact]
    public void TheTimeBombPopupLeftWithoutTheSapperLosesTheLevel()
    {
        GameRun run = Play(",\\\"sapper\\\":1", touch: "touch 4 6");
        ExplodeTheTimeBomb(run);
        // Leaving the popup by Back loses the level: a life goes (3 → 2), the unused sapper stays
        // at 1, and the popup's event is removed.
        string log = run.Do("click Game/UI/TimeBombPopup/Back", "wait 1");
        Assert.Contains("Level 3003 lost", log);
        Assert.Equal(2, ProfileAssistant.main.local_profile["life"]);
        Assert.Equal(1, ProfileAssistant.main.local_profile["sapper"]);
        Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage());
        Assert.False(MapEventAssistant.main.EventExists(MapEventNames.TimeBombPopup));
    }
}
