/*
 * Tests each in-level booster, mostly as a tap or drag on the field, and checks what it did and
 * what it took from the profile. Play writes prefs with the inventory given and opens the level by
 * touching it on the level list. The tests capture chips or blocks before using a booster and
 * check them after, for example that each is null or destroying. Several tests also check that
 * ControlAssistant.swap is Chip.Swap again after use, so the booster's input does not outlive it.
 */
using System.Linq;
using Xunit;

public class BoosterTests
{
    /// <summary>
    /// The game started with the inventory given (as JSON fields), the level's Play pressed: level
    /// level of world 0, or level 1 of the branch (touched at 4 2), whose field holds a time bomb at
    /// (5,5).
    /// </summary>
    static GameRun Play(string inventory, int level = 1, string prefs = "", string touch = null)
    {
        // World 0 is open to level 3 and the branch to 3, with its current level at 1; the
        // inventory fields follow "life":3, so each must begin with a comma.
        GameRun run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + level + ",\\\"3\\\":1}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3" + inventory + "}]\"}");
        // Without a touch given, level n is picked at x = (n − 1) * 2 on row 0; the branch's level
        // 1 needs touch 4 2.
        run.Do("wait 3", touch ?? "touch " + (level - 1) * 2 + " 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    [Fact]
    public void TheRocketTappedOnAChipClearsItsColumnAndIsTakenFromTheProfile()
    {
        GameRun run = Play(",\\\"rocket\\\":2");
        Assert.Contains("Count [TextMeshProUGUI, ItemCounter] \"2\"", run.Do("tree Game/UI/Field/Boosters/rocket"));
        // Column 2's chips and column 4's are taken before the rocket, so the check covers the
        // chips that were there at the tap.
        var column = Slot.all.Values.Where(x => x.coord.x == 2).Select(x => x.chip).ToList();
        var others = Slot.all.Values.Where(x => x.coord.x == 4).Select(x => x.chip).ToList();
        string log = run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 2 2", "wait 2");
        Assert.Contains("Booster used: rocket", log);
        Assert.All(column, chip => Assert.True(chip == null || chip.destroying));
        // At least one chip of another column survives, so the rocket clears its column and not
        // the whole field.
        Assert.Contains(others, chip => chip != null && !chip.destroying);
        Assert.Equal(1, ProfileAssistant.main.local_profile["rocket"]);
        Assert.Contains("\"1\"", run.Do("tree Game/UI/Field/Boosters/rocket"));
        Assert.Equal(ControlAssistant.swap, (System.Action<Chip, Side>)Chip.Swap);
    }

    [Fact]
    public void ABoosterWithACountOfZeroDoesNotStart()
    {
        GameRun run = Play("");
        var column = Slot.all.Values.Where(x => x.coord.x == 2).Select(x => x.chip).ToList();
        // With no rocket in the inventory the booster logs a refusal and the column stays whole.
        Assert.Contains("No booster rocket", run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 2 2", "wait 2"));
        Assert.All(column, chip => Assert.True(chip != null && !chip.destroying));
        Assert.Equal(0, ProfileAssistant.main.local_profile["rocket"]);
    }

    [Fact]
    public void ABoosterPickedAndNotUsedIsDroppedWhenTheLevelEnds()
    {
        GameRun run = Play(",\\\"rocket\\\":1", 3);
        run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5");
        SessionAssistant.main.movesCount = 0;
        // A booster chosen and not used must not stay armed: after the loss, level 3 is started
        // again and the same drag is a plain swap.
        Assert.Contains("Level 3 lost", run.Do("wait 1", "click Game/UI/NoMoreMoves/Back", "wait 3", "touch 4 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1"));
        Assert.Contains("Swap (2, 2)-(3, 2): 0 moves left", run.Do("drag 2 2 3 2"));
        Assert.Equal(1, ProfileAssistant.main.local_profile["rocket"]);
    }

    [Fact]
    public void TheNuclearBombDestroysTheTimeBombsAtOnce()
    {
        GameRun run = Play(",\\\"nuclearBomb\\\":1", touch: "touch 4 2");
        Assert.Single(SessionAssistant.main.FindTimeBombs(), x => !x.chip.destroying);
        run.Do("click Game/UI/Field/Boosters/nuclearBomb", "wait 1");
        Assert.DoesNotContain(SessionAssistant.main.FindTimeBombs(), x => !x.chip.destroying);
        Assert.Equal(0, ProfileAssistant.main.local_profile["nuclearBomb"]);
    }

    [Fact]
    public void TheFreezeStopsTheLevelsTimerForItsTime()
    {
        // DominantGameplay 1 turns level 3 into a timed level, as the limitation check confirms.
        GameRun run = Play(",\\\"freezeTime\\\":1", 3, "\"DominantGameplay\": 1, ");
        Assert.Equal(Limitation.Time, LevelProfile.main.realLimitation);
        run.Do("click Game/UI/Field/Boosters/freezeTime", "wait 0.1");
        float timeLeft = SessionAssistant.main.timeLeft;
        run.Do("wait 10");
        // The timer must read the same after 10 seconds of freeze; 56 more seconds let it run out
        // and open the out-of-moves page.
        Assert.Equal(timeLeft, SessionAssistant.main.timeLeft);
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        Assert.Equal(0, ProfileAssistant.main.local_profile["freezeTime"]);
        Assert.Contains("Out of moves", run.Do("wait 56", "tree Game/UI/NoMoreMoves"));
    }

    [Fact]
    public void TheSapperGivesEveryTimeBombFiveMoreMoves()
    {
        GameRun run = Play(",\\\"sapper\\\":1", touch: "touch 4 2");
        TimeBomb bomb = SessionAssistant.main.FindTimeBombs().Single();
        int moves = bomb.CurrTimerVal;
        run.Do("click Game/UI/Field/Boosters/sapper", "wait 0.5");
        // The sapper adds 5 to the bomb's current timer, whatever it was, and leaves its slot
        // unfrozen.
        Assert.Equal(moves + 5, bomb.CurrTimerVal);
        Assert.False(bomb.chip.slot.Freezed);
        Assert.Equal(0, ProfileAssistant.main.local_profile["sapper"]);
    }

    [Fact]
    public void TheLineBoosterDraggedOnAChipMakesItALineBombOfTheDragsDirection()
    {
        GameRun run = Play(",\\\"addLine\\\":2");
        // The drag's direction picks the bomb: the horizontal drag (2,2)→(3,2) gives HLineBomb,
        // and the vertical drag (4,4)→(4,5) gives VLineBomb.
        string log = run.Do("click Game/UI/Field/Boosters/addLine", "wait 0.5", "drag 2 2 3 2", "wait 0.5");
        Assert.Contains("Booster used: addLine", log);
        Assert.Equal("HLineBomb", Slot.GetSlot(new int2(2, 2)).chip.chipType);
        run.Do("click Game/UI/Field/Boosters/addLine", "wait 0.5", "drag 4 4 4 5", "wait 0.5");
        Assert.Equal("VLineBomb", Slot.GetSlot(new int2(4, 4)).chip.chipType);
        Assert.Equal(0, ProfileAssistant.main.local_profile["addLine"]);
        Assert.Equal(ControlAssistant.swap, (System.Action<Chip, Side>)Chip.Swap);
    }

    [Fact]
    public void LineBombsSetOffByALineOrTheRocketClearTheirColumnOrRowHittingItsBlocks()
    {
        // Level 4: level 1's field with a block of two levels at (1,0) and a branch at (3,0). The
        // bomb made at (2,2) is swapped into the lines of (3,2); (3,1) and (3,5) are in none.
        GameRun run = Play(",\\\"addLine\\\":1", 4);
        Chip low = Slot.GetSlot(new int2(3, 1)).chip, top = Slot.GetSlot(new int2(3, 5)).chip;
        string log = run.Do("click Game/UI/Field/Boosters/addLine", "wait 0.5", "drag 2 2 2 3", "wait 0.5", "drag 2 2 3 2", "wait 0.3");
        Assert.Contains("VLineBomb (3, 2) goes off", log);
        Assert.True((low == null || low.destroying) && (top == null || top.destroying));

        // A row bomb made at (4,0) goes off in the rocket's column.
        run = Play(",\\\"addLine\\\":1,\\\"rocket\\\":1", 4);
        // Chips at x = 0, 2 and 5 on row 0 are all in the row bomb's line, and none is at the
        // block or branch cells.
        var row = new[] { 0, 2, 5 }.Select(x => Slot.GetSlot(new int2(x, 0)).chip).ToList();
        IBlock block = Slot.GetSlot(new int2(1, 0)).block;
        int score = SessionAssistant.main.score;
        log = run.Do("click Game/UI/Field/Boosters/addLine", "wait 0.5", "drag 4 0 5 0", "wait 0.5", "click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 4 3", "wait 1.2");
        Assert.Contains("HLineBomb (4, 0) goes off", log);
        Assert.All(row, chip => Assert.True(chip == null || chip.destroying));
        // The two-level block at (1,0) either goes, is going, or has lost a level.
        Assert.True(block == null || block.destroying || block.Level < 2);
        Assert.Contains("Block Hide, slot (3, 0)", log);
        // Score must rise, so chips and blocks hit by the bombs score points.
        Assert.True(SessionAssistant.main.score > score);
    }

    [Fact]
    public void TheBroomHitsEveryBlockOnceAndTheFireDestroysThemOutright()
    {
        GameRun run = Play(",\\\"broom\\\":1,\\\"fire\\\":1", 4);
        string log = run.Do("click Game/UI/Field/Boosters/broom", "wait 0.5", "touch 2 2", "wait 2");
        Assert.Contains("Booster used: broom", log);
        // The broom takes one level from each block: the block at (1,0) drops from 2 to 1, and the
        // one at (3,0) is hidden.
        Assert.Equal(1, Slot.GetSlot(new int2(1, 0)).block.Level);
        Assert.Contains("Block Hide, slot (3, 0)", log);
        log = run.Do("click Game/UI/Field/Boosters/fire", "wait 0.5", "touch 2 2", "wait 2");
        Assert.Contains("Block Hide, slot (1, 0)", log);
        // The fire removes the remaining block at (1,0) outright.
        Assert.False(Slot.GetSlot(new int2(1, 0)).block);
        Assert.Equal(0, ProfileAssistant.main.local_profile["broom"]);
        Assert.Equal(0, ProfileAssistant.main.local_profile["fire"]);
    }

    [Fact]
    public void TheColorWhizzbangClearsEveryChipOfTheTappedColour()
    {
        GameRun run = Play(",\\\"colorWhizzbang\\\":1");
        // Chips of id 0 are the colour the touch at (2,2) is expected to hit; other ids must
        // partly survive.
        var reds = Slot.all.Values.Where(x => x.chip.id == 0).Select(x => x.chip).ToList();
        var others = Slot.all.Values.Where(x => x.chip.id != 0).Select(x => x.chip).ToList();
        string log = run.Do("click Game/UI/Field/Boosters/colorWhizzbang", "wait 0.5", "touch 2 2", "wait 3");
        Assert.Contains("Booster used: colorWhizzbang", log);
        Assert.All(reds, chip => Assert.True(chip == null || chip.destroying));
        Assert.Contains(others, chip => chip != null && !chip.destroying);
        Assert.Equal(0, ProfileAssistant.main.local_profile["colorWhizzbang"]);
    }

    [Fact]
    public void TheDownBoosterCrushesTheChipsUnderTheSugarSoItDrops()
    {
        // SugarChip.live_count is static and is zeroed so it counts only this level's sugar, which
        // must be exactly 1.
        SugarChip.live_count = 0;
        GameRun run = Play(",\\\"down\\\":1", touch: "touch 4 2");
        Assert.Equal(1, SugarChip.live_count);
        string log = run.Do("click Game/UI/Field/Boosters/down", "wait 0.5", "touch 2 2", "wait 4");
        Assert.Contains("Booster used: down", log);
        Assert.Contains("Sugar drop (3, 0) leaves the field", log);
        Assert.Equal(0, ProfileAssistant.main.local_profile["down"]);
    }

    [Fact]
    public void TheExchangeSwapsTwoChipsAnywhereAndCountsAsAMove()
    {
        GameRun run = Play(",\\\"exchange\\\":1");
        Chip first = Slot.GetSlot(new int2(1, 1)).chip, second = Slot.GetSlot(new int2(4, 4)).chip;
        int moves = SessionAssistant.main.movesCount;
        string log = run.Do("click Game/UI/Field/Boosters/exchange", "wait 0.5", "touch 1 1", "wait 0.2", "touch 4 4", "wait 2");
        Assert.Contains("Booster used: exchange", log);
        Assert.Equal(first, Slot.GetSlot(new int2(4, 4)).chip);
        Assert.Equal(second, Slot.GetSlot(new int2(1, 1)).chip);
        // The exchange counts as a move, so moves drop by one.
        Assert.Equal(moves - 1, SessionAssistant.main.movesCount);
        Assert.Equal(0, ProfileAssistant.main.local_profile["exchange"]);
        Assert.Equal(ControlAssistant.swap, (System.Action<Chip, Side>)Chip.Swap);
    }

    [Fact]
    public void TheVolcanoThrowsFireballsOnTheTappedChipAndOthers()
    {
        GameRun run = Play(",\\\"volcano\\\":1");
        var chips = Slot.all.Values.Select(x => x.chip).ToList();
        Chip tapped = Slot.GetSlot(new int2(2, 2)).chip;
        string log = run.Do("click Game/UI/Field/Boosters/volcano", "wait 0.5", "touch 2 2", "wait 2");
        Assert.Contains("Booster used: volcano", log);
        Assert.True(tapped == null || tapped.destroying);
        // Besides the tapped chip, at least 5 chips in all must be gone or going.
        Assert.True(chips.Count(chip => chip == null || chip.destroying) >= 5);
        Assert.Equal(0, ProfileAssistant.main.local_profile["volcano"]);
    }

    [Fact]
    public void ABoosterWithNothingToDoOrAFreeOneIsNotTakenFromTheProfile()
    {
        GameRun run = Play(",\\\"broom\\\":1");
        // On level 1 the broom has no block to hit, so it is refused and the count stays 1.
        Assert.Contains("Booster broom has nothing to do", run.Do("click Game/UI/Field/Boosters/broom", "wait 0.5", "touch 2 2", "wait 1"));
        Assert.Equal(1, ProfileAssistant.main.local_profile["broom"]);
        // freeBoosters is static, so volcano is removed in the finally block to keep later tests
        // from seeing it as free.
        BoosterList.freeBoosters.Add("volcano");
        try
        {
            Assert.Contains("Booster used: volcano", run.Do("click Game/UI/Field/Boosters/volcano", "wait 0.5", "touch 2 2", "wait 2"));
            // The profile held no volcano, yet as a free booster it runs and its count stays 0.
            Assert.Equal(0, ProfileAssistant.main.local_profile["volcano"]);
        }
        finally
        {
            BoosterList.freeBoosters.Remove("volcano");
        }
    }
    [Fact]
    public void TheNuclearBombWithNoTimeBombIsNotTakenFromTheProfile()
    {
        // The branch's level 2 holds a +moves chip and a sugar drop, and no time bomb.
        GameRun run = SpecialChipTests.PlayBranch(2, ",\\\"nuclearBomb\\\":1");
        Assert.Contains("Booster nuclearBomb has nothing to do", run.Do("click Game/UI/Field/Boosters/nuclearBomb", "wait 1"));
        Assert.Equal(1, ProfileAssistant.main.local_profile["nuclearBomb"]);
    }

    [Fact]
    public void TheVolcanoWhoseSelectorFindsNoChipThrowsOnTheTappedOne()
    {
        GameRun run = Play(",\\\"volcano\\\":1");
        Chip tapped = Slot.GetSlot(new int2(2, 2)).chip;
        run.Do("click Game/UI/Field/Boosters/volcano", "wait 0.5");
        // The volcano's target selector is set to find no chip after the volcano is armed and
        // before the tap.
        UnityEngine.Object.FindObjectOfType<ZXBoosterVolcano>().GetComponent<TargetSelectorBase>().TargetCount = 0;
        Assert.Contains("Booster used: volcano", run.Do("touch 2 2", "wait 2"));
        Assert.True(tapped == null || tapped.destroying);
        // With no other targets the fireball still hits the tapped chip, and the critical
        // operation ends.
        Assert.False(SessionAssistant.main.CriticalOperation);
        Assert.Equal(0, ProfileAssistant.main.local_profile["volcano"]);
    }
}
