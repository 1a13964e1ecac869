using System.Linq;
using Xunit;

public class SpecialChipTests
{
    /// <summary>
    /// The game started with the branch's level open and its Play pressed. Level 1 holds a paint
    /// chip at (1,0), a plasma at (1,3), a ladybird at (4,5) beside a time bomb at (5,5), a +moves
    /// chip at (0,5) and a sugar drop at (3,1); level 2 a red +moves chip at (0,0) and a sugar drop
    /// at (5,1); level 3 a time bomb at (0,5) that no line reaches and one at (3,1), and in its
    /// columns 0 and 1 (purple and orange chips that no new chip matches) a paint chip at (0,0) beside
    /// a line bomb at (1,0), two paint chips at (0,3) and (0,4) and a plasma at (1,3). The inventory
    /// given (JSON fields) is added to the lives; prefs are more fields of the PlayerPrefs.
    /// </summary>
    internal static GameRun PlayBranch(int level = 1, string inventory = "", string prefs = "")
    {
        GameRun run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3,\\\"3\\\":" + level + "}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3" + inventory + "}]\"}");
        run.Do("wait 3", "touch 4 " + 2 * level, "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    [Fact]
    public void APaintChipInALineRepaintsTheMostCommonOtherColourIntoItsOwn()
    {
        GameRun run = PlayBranch();
        Assert.Contains("PaintRed [Chip", run.Do("tree Game/Slots/Slot_1_0"));
        string log = run.Do("drag 2 1 2 0");
        // One colour is gone once repainted, until new chips come in.
        bool colourGone = false;
        for (int step = 0; step < 20 && !colourGone; step++)
        {
            log += run.Do("wait 0.05");
            colourGone = new[] { 1, 2, 3 }.Any(id => Slot.all.Values.Count(x => x.chip && x.chip.id == id && !x.chip.destroying) == 0);
        }
        Assert.Contains("PaintRed plays PaintEatDestroy", log);
        Assert.True(colourGone);
    }

    [Fact]
    public void ALineOfFourMakesALadybirdThatFliesToAGoalAndCrushesIt()
    {
        GameRun run = PlayBranch();
        string log = run.Do("drag 2 1 2 0", "wait 5");
        Assert.Contains("Ladybird TargetReal.fieldObj =", log);
        Assert.Contains("LadybirdRed plays Destroying", log);
    }

    [Fact]
    public void SwappingAPlasmaSetsABombInItsCellAndALineToTheEdge()
    {
        GameRun run = PlayBranch();
        run.Do("drag 1 3 2 3", "wait 0.05");
        Assert.Equal(19, SessionAssistant.main.movesCount);
        run.Do("wait 1");
        Assert.True(Slot.all.Values.Count(x => x.chip && x.chip.chipType.EndsWith("LineBomb")) >= 2);
    }

    [Fact]
    public void ALadybirdSwappedWithATimeBombSendsThreeBirdsThatPlantTimeBombs()
    {
        GameRun run = PlayBranch();
        string log = run.Do("drag 4 5 5 5", "wait 4");
        Assert.Equal(3, log.Split('\n').Count(x => x.Contains("Ladybird AddColorPowerup type=TimeBomb color=1")));
    }

    [Fact]
    public void ATimeBombThatRunsOutLosesALifeAndBringsTheMapBack()
    {
        GameRun run = PlayBranch(3);
        string log = "";
        for (int move = 0; move < 20 && !log.Contains("the time bomb went off"); move++)
        {
            FieldObjectTests.Settle(run); // a drag counts only on a settled field
            SessionAssistant.Move next = SessionAssistant.main.FindMoves().FirstOrDefault(x => x.from.x >= 2 && x.to.x >= 2);
            log += next == null ? run.Do("wait 1") : run.Do("drag " + next.from.x + " " + next.from.y + " " + next.to.x + " " + next.to.y, "wait 2");
        }
        Assert.Contains("Time bomb (0, 5): 0 moves left", log);
        Assert.Contains("Level 3003 lost", log);
        Assert.Contains("{\"life\":2}", run.Do("prefs Profile_Inventory"));
        Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage());
    }

    [Fact]
    public void ATimeLevelLostToItsTimeBombWhileFrozenStartsAgainWithItsBombsFullAndItsClockRunning()
    {
        GameRun run = PlayBranch(3, ",\\\"freezeTime\\\":1,\\\"exchange\\\":5", "\"DominantGameplay\": 1, ");
        run.Do("click Game/UI/Field/Boosters/freezeTime", "wait 0.1");
        // Each exchange of the red chips at (2,5) and (4,4) counts as a move and makes no line.
        string log = "";
        for (int move = 0; move < 5; move++)
            log += run.Do("click Game/UI/Field/Boosters/exchange", "wait 0.5", "touch 2 5", "wait 0.2", "touch 4 4", "wait 2");
        Assert.Contains("Level 3003 lost", log);
        run.Do("touch 4 6", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        Assert.All(SessionAssistant.main.FindTimeBombs(), bomb => Assert.Equal(bomb.StartTimerVal, bomb.CurrTimerVal));
        float timeLeft = SessionAssistant.main.timeLeft;
        run.Do("wait 2");
        Assert.True(SessionAssistant.main.timeLeft < timeLeft);
    }

    [Fact]
    public void ATimeBombALineTakesInTimeIsRemovedAndThePlayGoesOn()
    {
        GameRun run = PlayBranch(3);
        string log = run.Do("drag 4 1 4 0", "wait 2");
        Assert.Contains("Time bomb (3, 1): 4 moves left", log);
        Assert.Single(Slot.all.Values, x => x.chip && x.chip.logic is TimeBomb);
        Assert.True(SessionAssistant.main.isPlaying);
    }

    [Fact]
    public void ADestroyedPlusMovesChipFliesToTheMovesCounterAndAddsItsMoves()
    {
        GameRun run = PlayBranch(2);
        Assert.Contains("ReduceLimitChipRed [Chip", run.Do("tree Game/Slots/Slot_0_0"));
        run.Do("drag 1 1 1 0", "wait 2");
        Assert.Equal(0, SessionAssistant.main.CanStopGameCounter);
        Assert.Equal(20 - 1 + 5, SessionAssistant.main.movesCount);
        FieldObjectTests.Settle(run); // the next swap is picked from the field the falling chips left
        SessionAssistant.Move next = SessionAssistant.main.FindMoves().FirstOrDefault();
        if (next != null) // unless they took the sugar drop down and won the level
            Assert.Contains("23 moves left", run.Do("drag " + next.from.x + " " + next.from.y + " " + next.to.x + " " + next.to.y));
    }

    [Fact]
    public void ASugarDropThatReachesTheBottomLeavesTheFieldAndMeetsTheSugarGoal()
    {
        // The fields of earlier tests are left undestroyed when the engine starts again.
        SugarChip.live_count = 0;
        GameRun run = PlayBranch(2);
        Assert.Equal(1, SugarChip.live_count);
        string log = run.Do("drag 3 1 3 0", "wait 1") + run.WaitUntil(SessionAssistant.main.LevelIsOver);
        Assert.Contains("Sugar drop (5, 0) leaves the field", log);
        Assert.Equal(0, SugarChip.live_count);
        Assert.Contains("Level 3002 won", log);
    }

    [Fact]
    public void TheRocketNeitherTakesNorCrushesTheSugarDropThatCountsOnlyLeavingFromTheBottom()
    {
        SugarChip.live_count = 0;
        GameRun run = PlayBranch(2, ",\\\"rocket\\\":1");
        Chip sugar = Slot.GetSlot(new int2(5, 1)).chip;
        Assert.Equal("Sugar", sugar.chipType);
        run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 5 1", "wait 1.5");
        Assert.Equal(1, ProfileAssistant.main.local_profile["rocket"]);
        string log = run.Do("touch 5 4", "wait 4");
        Assert.Contains("Booster used: rocket", log);
        Assert.Contains("Sugar drop (5, 0) leaves the field", log);
        Assert.Contains("Level 3002 won", log);
    }

    [Fact]
    public void APaintAtTheCentreOfALineOfFourGoesOffBesideTheLadybirdMadeForIt()
    {
        GameRun run = PlayBranch();
        // A second red paint at (2,0) lines up with the one at (1,0) and the red chips at (0,0) and (3,0).
        FieldAssistant.main.AddColorPowerup(new int2(2, 0), "Paint", 0);
        string log = run.Do("wait 0.05");
        Assert.DoesNotContain("Exception", log);
        Assert.Equal("Ladybird", Slot.GetSlot(new int2(3, 0)).chip.chipType);
        log += run.Do("wait 3");
        Assert.DoesNotContain("Exception", log);
        Assert.Contains("PaintRed plays PaintEatDestroy", log);
    }

    [Fact]
    public void APaintChipSwappedWithALineBombTurnsBothColoursIntoLineBombsThatGoOff()
    {
        GameRun run = PlayBranch(3);
        run.Do("drag 0 0 1 0", "wait 0.8");
        var bombs = Slot.all.Values.Where(x => x.chip && x.chip.chipType.EndsWith("LineBomb") && x.chip.id >= 4).Select(x => x.chip).ToList();
        Assert.True(bombs.Count >= 8);
        run.Do("wait 3");
        Assert.DoesNotContain(Slot.all.Values, x => x.chip && (bombs.Contains(x.chip) || x.chip.id >= 4));
    }

    [Fact]
    public void TwoPaintChipsSwappedRepaintTheBoardInOneColourAndCrushIt()
    {
        GameRun run = PlayBranch(3);
        run.Do("drag 0 3 0 4");
        // The board turns orange drop by drop.
        var repainted = new System.Collections.Generic.List<Chip>();
        for (int step = 0; step < 40 && repainted.Count < 30; step++)
        {
            run.Do("wait 0.05");
            repainted = Slot.all.Values.Where(x => x.chip && x.chip.IsColored() && x.chip.id == 5).Select(x => x.chip).ToList();
        }
        Assert.True(repainted.Count >= 30);
        run.Do("wait 3");
        Assert.DoesNotContain(Slot.all.Values, x => x.chip && repainted.Contains(x.chip));
    }

    [Fact]
    public void APlasmaDestroyedOnItsOwnSetsItsBombsUpwardAndGoes()
    {
        GameRun run = PlayBranch(3, ",\\\"rocket\\\":1");
        string log = run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 1 2");
        bool bombSet = false; // random falling chips may line up with a bomb and set it off later
        for (int i = 0; i < 40; i++, bombSet |= Slot.all.Values.Any(x => x.chip && x.chip.chipType == "HLineBomb"))
            log += run.Do("wait 0.1");
        Assert.Contains("Plasma plays Hide", log);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlasmaChip>());
        Assert.True(bombSet);
    }

    [Fact]
    public void ADestroyedLadybirdCrushesTheChipUnderASugarDropThatIsAGoal()
    {
        GameRun run = PlayBranch(1, ",\\\"rocket\\\":1");
        string log = run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 4 3", "wait 6");
        Assert.Contains("Ladybird TargetReal.fieldObj =SimpleChip coord = (3, 0)", log);
        Assert.Contains("Sugar drop (3, 0) leaves the field", log);
    }
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ABirdsTargetSlotFallsAgainOnceItsChipGoesFirstOrTheBirdsAreCleared(bool clearBirds)
    {
        GameRun run = PlayBranch();
        run.Do("drag 4 5 5 5");
        for (int i = 0; i < 40 && Ladybird.TargetStack.Count == 0; i++)
            run.Do("wait 0.05");
        if (clearBirds)
            Ladybird.DestroyBirdsInAir();
        else // a line takes the bird's chip before it lands: the bird takes another
            ((AChipBase)Ladybird.TargetStack[0].fieldObj).chip.DestroyChip();
        run.Do("wait 4");
        Assert.All(Slot.all.Values, x => Assert.True(x.slotGravity.enabled));
    }
}
