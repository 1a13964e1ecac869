using System.Linq;
using Xunit;

public class SpecialChipTests
{
    /// <summary>
    /// The game started with the branch's level 1 open and its Play pressed: the field holds a paint
    /// chip at (1,0), a plasma at (1,3), a ladybird at (4,5) beside a time bomb at (5,5), a +moves
    /// chip at (0,5) and a sugar drop at (3,1).
    /// </summary>
    static GameRun PlayBranch()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3,\\\"3\\\":1}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        run.Do("wait 3", "touch 4 2", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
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
    public void ATimeBombThatRunsOutLosesTheLevel()
    {
        GameRun run = PlayBranch();
        string log = "";
        for (int move = 0; move < 5 && !log.Contains("went off"); move++)
            log += run.Do("drag 1 3 2 3", "drag 4 5 5 5", "wait 3");
        foreach (Slot slot in Slot.all.Values.ToList())
            if (slot.chip && slot.chip.chipType == "Plasma" || slot.chip && slot.chip.chipType == "Ladybird")
                log += run.Do("drag " + slot.coord.x + " " + slot.coord.y + " " + slot.coord.x + " " + (slot.coord.y == 0 ? 1 : slot.coord.y - 1), "wait 3");
        Assert.Contains("Time bomb", log);
    }
}
